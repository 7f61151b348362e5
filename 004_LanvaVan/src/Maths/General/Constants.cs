namespace LanvaVan.Maths.General
{
	/// <summary>
	/// These are const, so their values are copied into every assembly that uses them at build
	/// time. Changing one means rebuilding those assemblies. PlanckConstant2 is in eV s, not J s
	/// like PlanckConstant.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The electron charge
		/// </summary>
		public const double ElementaryCharge = 1.602176487E-19;  // unit C

		/// <summary>
		/// The avogadro constant
		/// </summary>
		public const double NumberOfAvogadro = 6.02214199E+23;  // unit mol-1

		/// <summary>
		/// The faraday constant
		/// </summary>
		/// <remarks>
		/// Note that you should not calculate the value from elementaryCharg and avogadrosNumber
		/// since this value is experimental.
		/// </remarks>
		public const double FaradayConstant = 96485.34;  // unit C mol-1

		/// <summary>
		/// The planck constant h, without reduction
		/// </summary>
		public const double PlanckConstant = 6.626069E-34; // unit J s

		/// <summary>
		/// <para>The planck constant (not h), with reduction</para>
		///
		/// <para>This constant relates the energy and the frequency of a hypothetical photon.</para>
		///
		/// </summary>
		public const double PlanckConstant2 = 6.582119E-16;  // unit eV s

		/// <summary>
		/// <para>The speed of light (in vacuum).</para>
		/// </summary>
		public const double SpeedOfLight = 2.99792458E+8;  // unit m s-1

		/// <summary>
		/// Number of seconds in a year.
		/// </summary>
		public const int SecondsPerYear = 31556926;

		/// <summary>
		/// Zero in the Celsius scale
		/// </summary>
		public const double ZeroCelsiusInKelvin = 273.15;

	}
}
