using System.Drawing;
using System;
using System.Drawing.Drawing2D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// <p>An axis representing an absolute axis - that is all negative and positive values are represented 
	/// in the positive components of the axis. This Axis is associated with the LogAbsAxis scale.</p>
	/// </summary>
	public class LogAbsAxis : LogAxis
	{

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LogAbsAxis"/> class. 
		/// </summary>
		public LogAbsAxis()
		{
			// Set after the base constructor has run, so every instance is always marked absolute.
			_absolute = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogAbsAxis"/> class. 
		/// </summary>
		/// <param name="a">
		/// <see cref="LogAbsAxis"/> to use as a template.
		/// </param>
		public LogAbsAxis(Axis a) : base (a)
		{
			// Assigned after the template has been copied, so the result is absolute even when the
			// template axis is not.
			_absolute = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogAbsAxis"/> class. 
		/// </summary>
		/// <param name="worldMin">Minimum end of axis range.</param>
		/// <param name="worldMax">Maximum end of axis range.</param>
		public LogAbsAxis(double worldMin, double worldMax) : base(worldMin,worldMax)
		{
			// Set after the base constructor stores the range, so this axis is marked absolute
			// like the other constructors.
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
			LogAbsAxis lh = new LogAbsAxis();

			// These types differ only when a subclass inherits this Clone without overriding it.
			// Throwing then stops that subclass being copied as a plain LogAbsAxis and losing its
			// type.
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
		/// <param name="worldCoordinate">World coordinate to be mapped onto corresponding screen coordinate.</param>
		/// <param name="physicalMin">Physical coordinate for lower/left end of axis.</param>
		/// <param name="physicalMax">Physical coordinate for higher/right end of axis.</param>
		/// <param name="clip">Whether we should clip to inside of axis range.</param>
		/// <returns>Corresponding point in physical coordinates.</returns>
		public override PointF WorldToPhysical(double worldCoordinate, PointF physicalMin, PointF physicalMax, bool clip)
		{
			// The sign is dropped before mapping, so -100 and 100 land on the same point and the
			// log mapping only ever sees non-negative values.
			return base.WorldToPhysical(Math.Abs(worldCoordinate),physicalMin,physicalMax,clip);
		}

		public override PointD3D WorldToPhysical3D(double worldCoordinate, PointD3D physicalMin, PointD3D physicalMax, bool clip, bool isX, bool isY, bool isZ)
		{
			// The 3D mapping drops the sign the same way, so 2D and 3D plots place a value
			// identically.
			return base.WorldToPhysical3D(Math.Abs(worldCoordinate), physicalMin, physicalMax, clip, isX, isY, isZ);
		}

		#endregion
	}
}
