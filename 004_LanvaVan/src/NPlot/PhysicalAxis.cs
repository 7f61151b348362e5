using System;
using System.Drawing;

namespace LanvaVan.NPlot
{  
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// The PhysicalAxis class is used to model an Axis that has been put in 
    /// a position within the coordinate space of the associated <see cref="Surface2D"/>
    /// that it is used in.
    ///
    /// <p>The PhysicalAxis class maintains a reference to an <see cref="Axis"/> object which contains
    /// the physical information (ie its World/proper world coordinates) about an axis. Although an Axis object can exist
    /// independantly of a <see cref="Surface2D"/>, in order to be drawn onto a Graphics object and associated with
    /// a particular <see cref="Plot"/> it must be placed in a coordinate space as is done by a PhysicalAxis object,
    /// which 'binds' the Axis to the coordinate space of a particular Surface2D object besides anything else.</p>
    ///
    /// <p>You should note that the Axis object maintains a set of properties that determine how it is to be presented
    /// to the world, and the PhysicalAxis class the mapping to a particular set of physical coordinates in device
    /// units to which the associated Axis can be drawn.</p>
    ///
    /// <p>The Surface2D class is used to place a set of physical axes into a coordinate space. Usually
    /// the Surface2D class manages the positioning of PhysicalAxis objects as necessary and you the programmer
    /// would never need to manipulate PhysicalAxis directly. However, it is possible after setting up a Surface object
    /// to change some of its GetLeftPhysicalAxis() type attribues and therefore affect the drawing of the Axis.
    /// </p>
    /// </summary>
    public class PhysicalAxis 
    {
        /// <summary>
        /// This value is a ratio which controls the amount that a user can
        /// zoom in on a plot before they get an error. It is actually set
        /// about 10 times arbitrarilly higher than you really can zoom in.
        /// </summary>
        public const double zoomRangeOverflowRatio = 1e8;

        #region Private Attributes

        private Point _physicalMin;

        private Point _physicalMax;

        private Axis _axis;

        #endregion

        #region Private Constructors

        /// <summary>
        /// Hidden so that instances are built through the constructor that takes the axis and both
        /// ends.
        /// </summary>
        private PhysicalAxis(){}

        #endregion

        #region Public constructors

        /// <summary>
        /// Constructor initializes object from Axis and extents of physical ranges of axis. 
        /// </summary>
        /// <param name="a">
        /// Axis object from which to initialise PhysicalAxis.
        /// </param>
        /// <param name="physicalMin">
        /// Physical min end of the axis.
        /// </param>
        /// <param name="physicalMax">
        /// Physical max end of the axis.
        /// </param>
        public PhysicalAxis(Axis a, Point physicalMin, Point physicalMax)
		{
            this.Axis = a;
            PhysicalMin = physicalMin;
            PhysicalMax = physicalMax;
		}

        #endregion


        #region Public methods

        /// <summary>
        /// Return the bounding box of the physical axis. A graphics object is
        /// created for the constructing the bitmap but it is not drawn.
        /// </summary>
        /// <returns>
        /// The bounding box.
        /// </returns>
        public virtual Rectangle GetBoundingBox()
        {
            // The axis is drawn onto a throwaway 1x1 bitmap only so that Draw reports its bounding
            // box. Nothing reaches the screen.
            Graphics g = Graphics.FromImage(new Bitmap(1,1));
            Rectangle brect;
            Draw(g, out brect);
            return brect;
        }

        /// <summary>
        /// Draws the physical axis onto a Graphics object.
        /// </summary>
        /// <param name="g">
        /// Graphics object onto which the physical axis is to be drawn.
        /// </param>
        /// <param name="boundingBox">
        /// Bounding box occupied by axis.
        /// </param>
        public virtual void Draw(Graphics g, out Rectangle boundingBox)
        {
            // The axis does the drawing. This object only supplies where its two ends sit.
            Axis.Draw(g,PhysicalMin,PhysicalMax,out boundingBox);
        }

        /// <summary>
        /// Maps a world coordinate onto a coordinate in Windows Forms coordinates. Note a <see cref="Graphics"/>
        /// object is not required to do this.
        /// </summary>
        /// <param name="coord">World coordinate to be mapped onto corresponding screen coordinate.</param>
        /// <param name="clip">Whether we should clip to inside of axis range.</param>
        /// <returns>Corresponding point in physical coordinates.</returns>
        public PointF WorldToPhysical(double coord, bool clip)
        {
            // The integer pixel ends are widened to PointF for the axis mapping.
            return this.Axis.WorldToPhysical(coord,(PointF)PhysicalMin,(PointF)PhysicalMax, clip);
        }

        /// <summary>
        /// This method maps device coordinates to world coordinates in the coordinate space 
        /// associated with this axis.
        /// </summary>
        /// <param name="p">
        /// Input point in device coordinates.
        /// </param>
        /// <param name="clip">
        /// Whether to constrain to inside of axis limits.
        /// </param>
        /// <returns>
        /// Double indicating scalar value in world coordinates corresponding to the point given.
        /// </returns>
        public double PhysicalToWorld(Point p, bool clip)
        {
            // With no axis attached this returns NaN instead of throwing, so callers must check
            // the result.
            if (this.Axis == null) return double.NaN;

            return this.Axis.PhysicalToWorld(p,(PointF)PhysicalMin,(PointF)PhysicalMax, clip);
        }

        /// <summary>
        /// Sets the world limits of the axis based on two points specified in physical coordinates.
        /// This is used to implement zoom.
        /// </summary>
        /// <param name="min"> Lowest end of the range in physical coordinates</param>
        /// <param name="max">Higher end of the range in physical coordinates.</param>
        public int SetWorldLimitsFromPhysical(Point min, Point max)
        {
            // Returns 1 when the new range is rejected and the old limits are restored. Otherwise
            // it returns 0, including when no axis is attached.
            if (this.Axis != null)
            {
                // Kept so that a rejected zoom can be undone.
                double oldWorldMin = this.Axis.WorldMin;
                double oldWorldMax = this.Axis.WorldMax;

                if (!this.Axis.Reversed)
                {
                    // Both points must be converted against the current limits. The first result
                    // is held in a local, and neither limit is changed until both conversions are
                    // done.
                    double wMin = this.PhysicalToWorld(min,true);
                    this.Axis.WorldMax = this.PhysicalToWorld(max,true);
                    this.Axis.WorldMin = wMin;
                }
                else // the limit test messes with the axis, need to reset.
                {
                    // On a reversed axis the min pixel corresponds to the world maximum, so the
                    // two results are swapped.
                    double wMin = this.PhysicalToWorld(min,true);
                    this.Axis.WorldMin = this.PhysicalToWorld(max,true);
                    this.Axis.WorldMax = wMin;

                }
                
                // Rejects a range that is too narrow for where it sits, using its centre divided
                // by its length. Example: limits around 1e9 with a length of 1 give about 1e9,
                // which is over the 1e8 limit. A zero length with a non-zero centre gives infinity
                // and is rejected as well.
                if (Math.Abs((this.Axis.WorldMin + this.Axis.WorldMax) / 2 / this.Axis.WorldLength)
                    > zoomRangeOverflowRatio )
                {
                    // Both limits are restored so that the axis is not left half zoomed.
                    this.Axis.WorldMin = oldWorldMin;
                    this.Axis.WorldMax = oldWorldMax;
                    return 1;
                }
            }
            return 0;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Physical minimum of the axis.
        /// </summary>
        public Point PhysicalMin
        {
            set
            {
                _physicalMin = value;
            }
            get
            {
                return _physicalMin;
            }
        }

        /// <summary>
        /// Physical maximum of the axis.
        /// </summary>
        public Point PhysicalMax
        {
            set
            {
                _physicalMax = value;
            }
            get
            {
                return _physicalMax;
            }
        }

        /// <summary>
        /// Accessor for Axis instance used by this PhysicalAxis.
        /// </summary>
        public Axis Axis
        {
            set 
            {
                _axis = value;

            }
            get
            {
                return _axis;
            }
        }

		/// <summary>
		/// Length of axis in pixels.
		/// </summary>
		public int PhysicalLength
		{
			get
			{
				return Utils.Distance(PhysicalMin,PhysicalMax);
			}
		}

		/// <summary>
		/// Length of axis 
		/// </summary>
		public double PixelWorldLength
		{
			get
			{
				// World units per pixel. Example: a world length of 50 over 200 pixels gives 0.25.
				return Axis.WorldLength / PhysicalLength;
			}
		}
        #endregion

    }
}
