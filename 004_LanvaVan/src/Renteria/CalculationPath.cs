/*
 * Holds five serializable on/off switches that pick which sampling and spectrum stages run. The
 * expandable converter lets a property grid show them as nested, editable fields.
 */
namespace LanvaVan.Renteria
{
	using System;
	using System.ComponentModel;

	[Serializable]
	[TypeConverter( typeof( ExpandableObjectConverter ) )]
	public class CalculationPath
	{
		private bool _sampleRawAdcDataMinMaxMean;



		/// <summary>
		/// Raw ADC sampling and the complete spectrum default to on; the min/max/mean, FFT and
		/// FFT-of-interest switches default to off.
		/// </summary>
		private bool _sampleRawAdcData = true;
		private bool _sampleAdc_fft;
		private bool _sampleAdc_fft_of_Interest;
		private bool _calculateCompleteSpectrum = true;

		public bool SampleRawAdcDataMinMaxMean
		{
			get { return _sampleRawAdcDataMinMaxMean; }
			set { _sampleRawAdcDataMinMaxMean = value; }
		}

		public bool SampleRawAdcData
		{
			get { return _sampleRawAdcData; }
			set { _sampleRawAdcData = value; }
		}

		public bool SampleRawAdcData_fft
		{
			get { return _sampleAdc_fft; }
			set { _sampleAdc_fft = value; }
		}

		public bool SampleRawAdcData_fft_of_Interest
		{
			get { return _sampleAdc_fft_of_Interest; }
			set { _sampleAdc_fft_of_Interest = value; }
		}

		public bool CalculateCompleteSpectrum
		{
			get { return _calculateCompleteSpectrum; }
			set { _calculateCompleteSpectrum = value; }
		}
	}
}
