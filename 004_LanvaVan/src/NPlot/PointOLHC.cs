/*
 * Holds one sample as an x position with open, low, high and close values, all plain mutable
 * doubles with no check that low stays below high.
 */
namespace LanvaVan.NPlot
{
	public class PointOLHC
	{
		#region Constructors
	
		/// <summary>
		/// Arguments come in open, low, high, close order, so callers pass low before high.
		/// </summary>
		public PointOLHC( double x, double open, double low, double high, double close )
		{
			_x = x;
			_open = open;
			_close = close;
			_low = low;
			_high = high;
		}
		#endregion

		#region Public Properties
        
		public double X
		{
			get { return _x; } 
			set { _x = value; }
		}

		public double Open
		{
			get { return _open; } 
			set { _open = value; }
		}
		
		public double Close
		{
			get { return _close; } 
			set { _close = value; }
		}

		public double Low
		{
			get { return _low; } 
			set { _low = value; }
		}

		public double High
		{
			get { return _high; } 
			set { _high = value; }
		}

		#endregion

		#region Protected and Private
		
		private double _x;
			
		private double _open;
        
		private double _close;

		private double _low;

		private double _high;
		#endregion
	}
}
