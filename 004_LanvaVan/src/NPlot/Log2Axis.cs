/*
 * Logarithmic axis whose base every constructor sets to 2.
 */
namespace LanvaVan.NPlot
{
	/// <summary>
	/// Logarithmic axis of base 2.
	/// </summary>
	public class Log2Axis : LogAxis
	{
		public Log2Axis()
		{
			Base = 2.0;
		}

		public Log2Axis(Axis a)
			: base(a)
		{
			Base = 2.0;
		}

		public Log2Axis(double worldMin, double worldMax)
			: base(worldMin, worldMax)
		{
			Base = 2.0;
		}

		public override object Clone()
		{
			Log2Axis a = new Log2Axis();
			// A subclass that does not override Clone fails here, since the copy would be a plain
			// Log2Axis.
			if (this.GetType() != a.GetType())
			{
				throw new NPlotException("Clone not defined in derived type. Help!");
			}
			DoClone(this, a);
			return a;
		}
	}
}
