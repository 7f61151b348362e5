using System;
using LanvaVan.Maths;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// One point of a spectrum: a complex value at a frequency.
	/// </summary>
	[Serializable]
	public class ComplexFreq
	{
		private readonly double _frequency;
		private readonly Complex _complex;

		public ComplexFreq(double frequency, Complex complex)
		{
			_frequency = frequency;
			_complex = complex;
		}

		/// <summary>
		/// A value given as modulus and phase (radians).
		/// </summary>
		public ComplexFreq(double frequency, double modulus, double phase)
			: this(frequency, Complex.FromModulusPhase(modulus, phase))
		{
		}

		public double Frequency
		{
			get { return _frequency; }
		}

		public Complex Complex
		{
			get { return _complex; }
		}

		public override string ToString()
		{
			return string.Format("{0} Hz: {1}", _frequency, _complex);
		}
	}
}
