/*
 * One analyzer input channel. It holds the DC bias offset, gain and overload state, and offers a
 * gain reset and a gain prediction from an expected BNC voltage and resolution. It also exposes
 * gain limits and the gains at the last overload and underload.
 */
using System.ComponentModel;

namespace LanvaVan.Renteria
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
    public interface ImpedanceChannel
	{
		double DCBiasOffset { get; set; }

		double Gain { get; set; }

		bool Overload_Occured { get; }

		void GainReset();
		double GainPredict(double expectedBncVoltage, double preferedResolution);

		double GainLastOverload{get;set;}
		double GainLastUnderload{get;set;}
		double GainMinimum{get;}
		double GainMaximum{get;}
	}
}
