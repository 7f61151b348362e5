using System.Drawing;
using System;
using System.Drawing.Drawing2D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// <p>An axis representing an absolute square root axis - that is all negative and positive values 
	/// are represented in the positive components of the axis. This Axis is associated with the SquareRootAbsAxis scale.</p>
	/// </summary>
	public class SquareRootAbsAxis : SquareRootAxis
	{

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SquareRootAbsAxis"/> class. 
		/// </summary>
		public SquareRootAbsAxis()
		{
			// Set after the base constructor has run, so every instance is always marked absolute.
			_absolute = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SquareRootAbsAxis"/> class. 
		/// </summary>
		/// <param name="a">
		/// <see cref="SquareRootAbsAxis"/> to use as a template.
		/// </param>
		public SquareRootAbsAxis(Axis a) : base (a)
		{
			// Assigned after the template has been copied, so the result is absolute even when the
			// template axis is not.
			_absolute = true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// This will make a copy of the current object
		/// </summary>
		/// <returns>Object</returns>
		/// <exception cref="Exception">If you forgot to override this method in the derived component!</exception>
		public override object Clone() 
		{
			SquareRootAbsAxis lh = new SquareRootAbsAxis();

			// These types differ only when a subclass inherits this Clone. Throwing keeps that
			// subclass from being copied as a plain SquareRootAbsAxis.
			if ( this.GetType() != lh.GetType() )
			{
				throw new NPlotException("Clone not defined in derived type. Help!");
			}

			DoClone(this,lh);

			return lh;
		}

		/// <summary>
		/// Maps a world coordinate onto a coordinate in Windows Forms coordinates. Note a <see cref="Graphics"/>
		/// object is not required to do this.
		/// </summary>
		/// <param name="coord">World coordinate to be mapped onto corresponding screen coordinate.</param>
		/// <param name="physicalMin">Physical coordinate for lower/left end of axis.</param>
		/// <param name="physicalMax">Physical coordinate for higher/right end of axis.</param>
		/// <param name="clip">Whether we should clip to inside of axis range.</param>
		/// <returns>Corresponding point in physical coordinates.</returns>
		public override PointF WorldToPhysical(double coord, PointF physicalMin, PointF physicalMax, bool clip)
		{
			// The sign is dropped before the square-root mapping, so -9 and 9 land on the same
			// point and the base class only sees non-negative values.
			return base.WorldToPhysical(Math.Abs(coord),physicalMin,physicalMax,clip);
		}

		#endregion
	}
}
