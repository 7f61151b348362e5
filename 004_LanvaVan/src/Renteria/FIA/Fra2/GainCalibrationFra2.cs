/*
 * Divides a measured value by a gain calibration factor. Sample copies the channel number, the
 * channel's gain setting and the analyzer's high-frequency path flag, then looks up the factor for
 * that combination. Value uses whatever factor the latest Sample fetched, so Sample must come
 * first.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.Fra2
{
  class GainCalibrationFra2 : Function<double, double>
  {
    private readonly FraCalibration _calibration;
    private int _channel;
    private LanvaVan.Renteria.Fra2.Gain _gain;
    private bool _highFrequencyPath;
    private double _calibrationFactor;

    internal GainCalibrationFra2(RenteriaHardware.FraModuleProperties properties)
    {
      _calibration = new FraCalibration(properties);
    }

    internal void Sample(ImpedanceAnalyzerFra2 fra2, ImpedanceChannelFra2 channel)
    {
      _channel = channel.Channel;
      this.GainFra2 = channel.GainFra2;
      this.HighFrequencyPath = fra2.HighFreqPath;

      this.GetCalibrationFactor();
    }

    public LanvaVan.Renteria.Fra2.Gain GainFra2
    {
      get { return _gain; }
      private set { _gain = value; }
    }

    public bool HighFrequencyPath
    {
      get { return _highFrequencyPath; }
      private set { _highFrequencyPath = value; }
    }

    private void GetCalibrationFactor()
    {
      // The channel number is converted to a short for the lookup; Convert.ToInt16 throws
      // OverflowException for values outside that range.
      this.CalibrationFactor = _calibration.GetGainFactor(System.Convert.ToInt16(this._channel), this.GainFra2, this.HighFrequencyPath);
    }

    public double CalibrationFactor
    {
      get { return _calibrationFactor; }
      private set { _calibrationFactor = value; }
    }

    public override double Value(double x)
    {
      // Example: with a factor of 2, an input of 3.0 returns 1.5.
      return x / this.CalibrationFactor;
    }
  }
}
