/*
 * MinMaxInfo holds a minimum, a maximum and their absolute counterparts. MinMaxInfoAxes holds one
 * MinMaxInfo for each of three axes. Only the constructors that take a dummy argument start every
 * value at NaN.
 */
namespace LanvaVan.Graphics
{
	#region MinMaxInfo

	public struct MinMaxInfo
	{
		public double Minimum;
		public double Maximum;
		public double MinimumAbsolute;
		public double MaximumAbsolute;

		/// <summary>
		/// The argument is ignored. A plain new MinMaxInfo() would leave all four fields at 0, not
		/// NaN.
		/// </summary>
		public MinMaxInfo(double dummy)
		{
			this.Minimum = double.NaN;
			this.Maximum = double.NaN;
			this.MinimumAbsolute = double.NaN;
			this.MaximumAbsolute = double.NaN;
		}

		public MinMaxInfo(double minimum, double maximum, double minimumAbsolute, double maximumAbsolute)
		{
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.MinimumAbsolute = minimumAbsolute;
			this.MaximumAbsolute = maximumAbsolute;
		}
	}
	#endregion

	#region MinMaxInfoAxes
	// uit principe 3 assen
	public struct MinMaxInfoAxes
	{
		public MinMaxInfo[] Axes;

		/// <summary>
		/// Only this constructor allocates Axes; a default MinMaxInfoAxes has a null Axes array.
		/// </summary>
		public MinMaxInfoAxes(double dummy)
		{
			Axes = new MinMaxInfo[3];
			for (int i = 0; i < 3; i++)
			{
				Axes[i] = new MinMaxInfo(double.NaN);
			}

		}
	}
	#endregion
}
