/*
 * Stores a double-precision rectangle as origin x, y plus width and height; as a struct it is
 * copied on assignment, so setting a property on a copy leaves the original unchanged.
 */
namespace LanvaVan.NPlot
{
	/// <summary>
	/// RectangleD.
	/// </summary>
	public struct RectangleD
	{
		#region Constructors
	
		/// <summary>
		/// Values are stored as given, negative or NaN included.
		/// </summary>
		public RectangleD( double x, double y, double width, double height )
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}
		
		#endregion

		#region Public Properties

		public double Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public double Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		#endregion

		#region Private Attributes

		private double _x;
		private double _y;
		private double _width;
		private double _height;

		#endregion
	}
}
