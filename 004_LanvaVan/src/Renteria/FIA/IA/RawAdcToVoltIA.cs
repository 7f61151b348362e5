using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
	/// <summary>
	/// The converion from 24-bit Adc integer (Ranging from -2^23 to 2^23 - 1) to voltage
	/// </summary>
	public class RawAdcToVoltIA : Function<double, double>
	{
		/// <summary>
		/// Negative factor, so the sign of the raw count is inverted in the voltage.
		/// </summary>
		private const double multiplicationFactor = (-1.220703125E-4);

		internal RawAdcToVoltIA()
		{
		}

		public override double Value(double x)
		{
			return x * RawAdcToVoltIA.multiplicationFactor;
		}
	}
}
