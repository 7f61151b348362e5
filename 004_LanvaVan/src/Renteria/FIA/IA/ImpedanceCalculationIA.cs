/*
 * Builds the IA-specific impedance calculation: one channel calculation per analyzer channel, each
 * sampling only raw ADC data, plus three named calibration calculators. Call-layer binding and
 * release are forwarded to both channel calculations. Sample first has each channel calculation
 * sample its own hardware channel with its own BNC offset, and only then runs the base class's
 * sampling step.
 */
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class ImpedanceCalculationIA : ImpedanceCalculation
  {
    public ImpedanceCalculationIA(ImpedanceAnalyzerIA ia)
    {
      // Only raw ADC sampling is enabled; min/max/mean and both FFT stages stay off for each
      // channel.
      CalculationPath pathCalculationChannelX = new CalculationPath()
      {
       SampleRawAdcData = true, SampleRawAdcDataMinMaxMean = false, SampleRawAdcData_fft = false, SampleRawAdcData_fft_of_Interest = false
      };
      CalculationPath pathCalculationChannelY = new CalculationPath()
      {
       SampleRawAdcData = true, SampleRawAdcDataMinMaxMean = false, SampleRawAdcData_fft = false, SampleRawAdcData_fft_of_Interest = false
      };
      // The casts rely on the analyzer holding ImpedanceChannelIA channels, which
      // ImpedanceAnalyzerIA's constructor creates.
      this.ChannelX = new ImpedanceChannelCalculationIA((ImpedanceChannelIA)ia.ChannelX,pathCalculationChannelX);
      this.ChannelY = new ImpedanceChannelCalculationIA((ImpedanceChannelIA)ia.ChannelY,pathCalculationChannelY);

      CalibrationCalculators.Add("BasicRegion", new BasicRegionCalibration(1000000));
      this.CalibrationCalculators.Add("Llf", new LffCalibration());
      this.CalibrationCalculators.Add("ACcoupling", new AcCouplingCalibration());
    }

    public override void SetFcl(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      ((ImpedanceChannelCalculationIA)this.ChannelX).SetFcl(fcl);
      ((ImpedanceChannelCalculationIA)this.ChannelY).SetFcl(fcl);
    }

    public override void ReleaseFcl()
    {
      ((ImpedanceChannelCalculationIA)this.ChannelX).ReleaseFcl();
      ((ImpedanceChannelCalculationIA)this.ChannelY).ReleaseFcl();
    }

    internal override void Sample(
            ImpedanceAnalyzer ia, 
            ImpedanceCalculation snapshot, 
            double bncOffsetChannelX, 
            double bncOffsetChannelY)
    {
      this.OnSampling((ImpedanceAnalyzerIA)ia, snapshot, bncOffsetChannelX, bncOffsetChannelY);
      base.Sample(ia,snapshot,bncOffsetChannelX,bncOffsetChannelY);
    }
    private void OnSampling(
            ImpedanceAnalyzerIA ia,
            ImpedanceCalculation snapshot,
            double bncOffsetChannelX,
            double bncOffsetChannelY)
    {
      ((ImpedanceChannelCalculationIA)this.ChannelX).Sample(ia,snapshot,(ImpedanceChannelIA)ia.ChannelX,bncOffsetChannelX);
      ((ImpedanceChannelCalculationIA)this.ChannelY).Sample(ia,snapshot,(ImpedanceChannelIA)ia.ChannelY,bncOffsetChannelY);
    }

    /// <summary>
    /// Passes this calculation's applied frequency and wave type to the analyzer's static helper,
    /// so no analyzer instance is needed.
    /// </summary>
    protected override System.Collections.Generic.IList<double> GetFrequenciesOfInterest()
    {
      return LanvaVan.Renteria.FIA.IA.ImpedanceAnalyzerIA.FrequenciesOfInterestStatic(this.FrequencyApplied, this.WaveType);
    }
  }
}
