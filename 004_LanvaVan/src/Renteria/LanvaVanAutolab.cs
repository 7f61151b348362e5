/*
 * Chooses a current range and a bandwidth for an impedance measurement, and provides a scaling
 * function for values and complex frequency points. FIAAutomaticCurrentRanging is built once from
 * an HEI and the ranging options, and fixes the allowed ranges, the shunt ranges and the error
 * constants in its constructor. Its three Predict methods then either step to the next range or
 * score every allowed range with linearity, noise, bandwidth, common-mode and crosstalk terms and
 * pick the lowest total. FIABandwidthSelector picks a bandwidth for a frequency within a window of
 * allowed bandwidths. FIAHistoryElement is a serializable property bag for recording a ranging
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Maths;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.Options;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Holds no logic: every member is an auto-property with no initializer, so numbers start at 0,
  /// flags at false and references at null. The Category attributes group the properties in a
  /// PropertyGrid-style view, in the groups Calculated, Initial, Measured, MinMax and Reasons.
  /// </summary>
  [Serializable]
  public class FIAHistoryElement
  {
#region Calculated
    [Category("Calculated")]
    public double AmplitudePV
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xPredictedtedBncNoise
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double yPredictedtedBncNoise
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xPredictedtedBncVoltage
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double yPredictedtedBncVoltage
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xPredictedtedBncOffset
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double yPredictedtedBncOffset
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xPredictedtedBiasedOffset
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double yPredictedtedBiasedOffset
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xPredictedtedBncAmplitude
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double yPredictedtedBncAmplitude
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double xSampledMean
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double ySampledMean
    {
      get;
      set;
    }

    [Category("Calculated")]
    public CurrentRange CurrentRange
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double CurrentRangeError
    {
      get;
      set;
    }

    [Category("Calculated")]
    public double PredictedCurrent
    {
      get;
      set;
    }
#endregion

#region Initial
    [Category("Initial")]
    public double InitialPredictedMeasuredValue
    {
      get;
      set;
    }

    /// <summary>
    /// Null until a caller assigns a list, because the auto-property has no initializer.
    /// </summary>
    [Category("Initial")]
    public List<Complex> InitialPredictedTransfer
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialPredictedBncNoise
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialPredictedBncNoise
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialPredictedBncVoltage
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialPredictedBncVoltage
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialPredictedBncOffset
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialPredictedBncOffset
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialPredictedBiasedOffset
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialPredictedBiasedOffset
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialPredictedBncAmplitude
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialPredictedBncAmplitude
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialGain
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialGain
    {
      get;
      set;
    }

    [Category("Initial")]
    public double xInitialDCBias
    {
      get;
      set;
    }

    [Category("Initial")]
    public double yInitialDCBias
    {
      get;
      set;
    }

    [Category("Initial")]
    public bool xInitialPredictedFullOverload
    {
      get;
      set;
    }

    [Category("Initial")]
    public bool yInitialPredictedFullOverload
    {
      get;
      set;
    }

    [Category("Initial")]
    public bool xInitialPredictedOverload
    {
      get;
      set;
    }

    [Category("Initial")]
    public bool yInitialPredictedOverload
    {
      get;
      set;
    }

    [Category("Initial")]
    public double InitialCurrentRangeError
    {
      get;
      set;
    }

    [Category("Initial")]
    public CurrentRange InitialCurrentRange
    {
      get;
      set;
    }

    [Category("Initial")]
    public double InitialPredictedCurrent
    {
      get;
      set;
    }

    [Category("Initial")]
    public Bandwidth InitialBandwidth
    {
      get;
      set;
    }
#endregion

#region Measured
    [Category("Measured")]
    public bool xOverload
    {
      get;
      set;
    }

    [Category("Measured")]
    public bool yOverload
    {
      get;
      set;
    }

    [Category("Measured")]
    public double xResolution
    {
      get;
      set;
    }

    [Category("Measured")]
    public double yResolution
    {
      get;
      set;
    }

    [Category("Measured")]
    public double xAmplitudeMV
    {
      get;
      set;
    }

    [Category("Measured")]
    public double yAmplitudeMV
    {
      get;
      set;
    }

    /// <summary>
    /// Null until assigned, as with InitialPredictedTransfer.
    /// </summary>
    [Category("Measured")]
    public List<Complex> PredictedTransfer
    {
      get;
      set;
    }
#endregion

#region MinMax
    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange xPhysical
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange yPhysical
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange xBnc
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange yBnc
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange xBncCoupled
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange yBncCoupled
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange xBncBiased
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange yBncBiased
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange xAdc
    {
      get;
      set;
    }

    [Category("MinMax")]
    public ImpedanceChannelCalculation.MinMaxRange yAdc
    {
      get;
      set;
    }
#endregion

#region Reasons
    [Category("Reasons")]
    public bool RemeasureOffsetX
    {
      get;
      set;
    }

    [Category("Reasons")]
    public bool RemeasureOffsetY
    {
      get;
      set;
    }

    [Category("Reasons")]
    public bool RemeasureResolutionX
    {
      get;
      set;
    }

    [Category("Reasons")]
    public bool RemeasureResolutionY
    {
      get;
      set;
    }

    [Category("Reasons")]
    public bool RemeasureCurrentRange
    {
      get;
      set;
    }

    [Category("Reasons")]
    public string RemeasureCurrentRangeReason
    {
      get;
      set;
    }

    [Category("Reasons")]
    public bool RemeasureAmplitude
    {
      get;
      set;
    }
#endregion
  }

  /// <summary>
  /// Holds the range lists and error constants that the constructor fixes for one HEI. The Predict
  /// methods only read them, so one instance can score many measurements. Comparisons such as
  /// "higher" and "lower" in this class are on the CurrentRange enum order, and SupportedCR is kept
  /// sorted in that order.
  /// </summary>
  class FIAAutomaticCurrentRanging
  {
    /// <summary>
    /// A range counts as usable only up to this fraction of its bandwidth. With a 1 MHz range
    /// bandwidth, frequencies above 200 kHz get a frequency error of 1.
    /// </summary>
    private static readonly double _fraBandWidthFactor = 0.2;

    /// <summary>
    /// Fills SupportedCR with the signal module's ranges that lie between
    /// options.LowestCurrentRange and options.HighestCurrentRange, inclusive. It then derives
    /// ShuntCR and the crosstalk and common-mode constants from the module type.
    /// </summary>
    public FIAAutomaticCurrentRanging(HEI hei, HOptionAutomaticCurrentRanging options)
    {
      HEI = hei;
      SupportedCR = new List<CurrentRange>();
      // With null options SupportedCR stays empty, which leaves ShuntCR empty too.
      // PredictCurrentRange then only scores the range it is given.
      if (options != null)
      {
        foreach (CurrentRangeProperties crp in HEI.GetSignalModuleProperties().CurrentRangeProperties)
        {
          if (crp.CurrentRange >= options.LowestCurrentRange &&
              crp.CurrentRange <= options.HighestCurrentRange)
          {
            SupportedCR.Add(crp.CurrentRange);
          }
        }
        if (hei.HBooster != null)
        {
          // A booster adds one extra range: CR07_1A for an HStackBooster and CR08_100mA for any
          // other booster. It is added only if it falls inside the option bounds.
          var boosterMultiplier = (hei.HBooster is HStackBooster) ? CurrentRange.CR07_1A :
            CurrentRange.CR08_100mA;
          if (boosterMultiplier >= options.LowestCurrentRange &&
              boosterMultiplier <= options.HighestCurrentRange)
          {
              SupportedCR.Add(boosterMultiplier);
          }
        }
        // The booster range is appended after the loop, so this sort restores ascending enum
        // order. The search loops visit ranges in that order.
        SupportedCR.Sort();
      }
      ShuntCR = new List<CurrentRange>();

        RenteriaModule am = HEI.GetRenteriaModuleProperties().RenteriaModule;
        // Ranges at or beyond the threshold in enum order (CR11_100uA here, CR12_10uA otherwise)
        // get a shunt derived from their multiplier. All other ranges use the fixed
        // TransImpedanceShunt. The dB constants feed the 10^(dB/20) terms of the crosstalk and
        // common-mode errors.
        if (am == RenteriaModule.CBA)
        {
          ShuntCR.AddRange(SupportedCR.FindAll(c => c >= CurrentRange.CR11_100uA));
          TransImpedanceShunt = 10; // Ohm
          CrosstalkDCcomponent = -72.0; // dB
          CrosstalkFrequencyComponent = 10000000.0; // Hz
          CommonmodeDCcomponent = -70.0; // dB
          CommonmodeFrequencyComponent = 1000000.0; // Hz
        }
        else
        {
          ShuntCR.AddRange(SupportedCR.FindAll(c => c >= CurrentRange.CR12_10uA));
          TransImpedanceShunt = 1; // Ohm
          CrosstalkDCcomponent = -180.0; // dB
          CrosstalkFrequencyComponent = 10000000.0; // Hz
          CommonmodeDCcomponent = -70.0; // dB
          CommonmodeFrequencyComponent = 1000000.0; // Hz
        }

        // Analyser crosstalk uses -90 dB with a 100 kHz corner for the module that has the Fra
        // role.
        RenteriaModule fraModule = (TheRenteria.GetInstrument(hei).FindModuleWithRole(ModuleRole.Fra) as HImpedanceAnalyzer).RenteriaModule;
        if (fraModule == RenteriaModule.IA)
        {
          CrosstalkAnalyserDCcomponent = -90.0; // dB
          CrosstalkAnalyserFrequencyComponent = 100000.0; // Hz
        }
        else
        {
          CrosstalkAnalyserDCcomponent = -90.0; // dB
          CrosstalkAnalyserFrequencyComponent = 100000.0; // Hz
        }
      
    }

    [Browsable(false)]
    public static double FraBandWidthFactor
    {
      get
      {
        return _fraBandWidthFactor;
      }
    }

    private double CommonmodeDCcomponent
    {
      get;
    }

    private double CommonmodeFrequencyComponent
    {
      get;
    }

    private double CrosstalkDCcomponent
    {
      get;
    }

    private double CrosstalkFrequencyComponent
    {
      get;
    }

    private double CrosstalkAnalyserDCcomponent
    {
      get;
    }

    private double CrosstalkAnalyserFrequencyComponent
    {
      get;
    }
    
    private HEI HEI
    {
      get;
    }

    private double TransImpedanceShunt
    {
      get;
    }

    private List<CurrentRange> ShuntCR
    {
      get;
    }

    private List<CurrentRange> SupportedCR
    {
      get;
    }
    
    /// <summary>
    /// Returns the linearity factor that CalculateCurrentError divides into the current. Selected
    /// module types override it for one high range each, for example 1.80 for CR06_10A. Every other
    /// module and range falls back to the Linearity value from the range properties.
    /// </summary>
    private double GetLinearityFactor(CurrentRange cr)
    {
      switch (HEI.GetRenteriaModuleProperties().RenteriaModule)
      {
        case RenteriaModule.PGSTAT20:
          if (cr == CurrentRange.CR06_10A)
            return 0.80;
          break;
        case RenteriaModule.PGSTAT30:
          if (cr == CurrentRange.CR06_10A)
            return 0.80;
          break;
        case RenteriaModule.PGSTAT302N:
        case RenteriaModule.PGSTAT302:
        case RenteriaModule.PGSTAT302F:
          if (cr == CurrentRange.CR06_10A)
            return 1.80;
          break;
        case RenteriaModule.PGSTAT128N:
          if (cr == CurrentRange.CR06_10A)
            return 0.70;
          break;
        case RenteriaModule.PGSTAT12:
          if (cr == CurrentRange.CR08_100mA)
            return 2.00;
          break;
        case RenteriaModule.PGSTAT100:
        case RenteriaModule.PGSTAT100N:
          if (cr == CurrentRange.CR08_100mA)
            return 2.00;
          break;
        case RenteriaModule.PGSTAT101:
        case RenteriaModule.M101:
          if (cr == CurrentRange.CR08_100mA)
            return 0.80;
          break;
        case RenteriaModule.PGSTAT204:
        case RenteriaModule.M204:
        case RenteriaModule.RENTERIA_IMP:
          if (cr == CurrentRange.CR08_100mA)
            return 3.80;
          break;
        case RenteriaModule.CBA:
          if (cr == CurrentRange.CR08_100mA)
          {
            return 3.8;
          }
          break;
      }
      return HEI.FindSignalModuleCurrentRangeProperties(cr).Linearity.DblValue;
    }

    /// <summary>
    /// For shunt ranges this is 0.1 divided by the range multiplier, so a multiplier of 1e-4 gives
    /// 1000 Ohm. The result scales the common-mode error.
    /// </summary>
    public double CalculateShunt(CurrentRange cr)
    {
      if (ShuntCR.Contains(cr))
      {
        return 0.1 / (CurrentRangeConverter.ConvertToMultiplier(cr));
      }
      return TransImpedanceShunt;
    }

    /// <summary>
    /// Computes e*r/(1+e*r), where r is the larger amplitude over the smaller and e adds the
    /// analyser and module crosstalk gains. Each gain grows linearly with frequency above its
    /// corner. Example at 0 Hz on CBA: e = 3.16e-5 + 2.51e-4 ≈ 2.83e-4, and with r = 100 the error
    /// is 0.0283/1.0283 ≈ 0.0275. A zero smaller amplitude with a positive larger one makes r
    /// infinite and the error 1.
    /// </summary>
    private double CalculateCrosstalkError(double frequency, double xBncAmplitude, double yBncAmplitude)
    {
      // Calculate crosstalk presence 
      double c = Math.Pow(10, CrosstalkAnalyserDCcomponent / 20.0) * (frequency / CrosstalkAnalyserFrequencyComponent + 1.0);
      double d = Math.Pow(10, CrosstalkDCcomponent / 20.0) * (frequency / CrosstalkFrequencyComponent + 1.0);
      double e = (c + d);
      return Math.Abs((1.0 / (1.0 + e * Math.Max(xBncAmplitude, yBncAmplitude) / Math.Min(xBncAmplitude, yBncAmplitude)) - 1.0));
    }

    /// <summary>
    /// Returns shunt / Z times 10^(-70/20) times (f/1 MHz + 1), with no cap here. Example: a 10 Ohm
    /// shunt, |Z| = 1000 and f = 0 give 0.01 × 3.16e-4 ≈ 3.2e-6. CalculateTotalError caps the sum
    /// later.
    /// </summary>
    private double CalculateCommonmodeError(double frequency, CurrentRange cr, double Z)
    {
      // Calculate common-mode presence 
      double e = Math.Pow(10, CommonmodeDCcomponent / 20.0) * (frequency / CommonmodeFrequencyComponent + 1.0);
      double value = CalculateShunt(cr) / Z * e;
      return value;
    }

    /// <summary>
    /// Gives a step, not a graded value: 0 inside 20% of the range bandwidth and 1 above it. Any
    /// range that is too slow for the highest frequency therefore scores the maximum total error.
    /// </summary>
    private double CalculateFrequencyError(double frequency, CurrentRange cr)
    {
      CurrentRangeProperties crp = HEI.FindSignalModuleCurrentRangeProperties(cr);
      if (frequency > (crp.BandWidth.DblValue * FraBandWidthFactor))
        return 1;
      else return 0;
    }

    /// <summary>
    /// Sums a linearity term and a noise term and caps the sum at 1. The range multiplier cancels
    /// in gvalue, so gl = 0.004·exp(20·(current/(10·mult) − linearity/10)). Example: linearity 1
    /// and a current equal to the multiplier give exactly 0.004; twice the multiplier gives about
    /// 0.030. isHighest drops gl and isLowest drops nh, since no range exists beyond that end to
    /// move to.
    /// </summary>
    private double CalculateCurrentError(double current, double yBncAmplitude, 
      CurrentRange cr, double integrationTime, bool isLowest, bool isHighest)
    {
      double gformula = GetLinearityFactor(cr);

      double crformula = CurrentRangeConverter.ConvertToMultiplier(cr);
      double gvalue = gformula * crformula / (10.0 * crformula);
      double ivalue = current / (10.0 * crformula);

      double gl = 0.0;
      if (!isHighest)
        gl = (0.004 * (Math.Exp(20 * ivalue) / Math.Exp(20 * gvalue)));

      double nh = 0.0;
      if (!isLowest)
      {
        double AdcResolution = 2e-06;
        try
        {
          // Resolution noise falls with the square root of the integration time and with the
          // amplitude. Example: T = 1 s and an amplitude of 0.01 give 2e-6 × 0.707 / 0.01 ≈
          // 1.4e-4.
          nh = (AdcResolution * 0.707 / (Math.Sqrt(integrationTime) * (yBncAmplitude)));
        }
        catch (System.DivideByZeroException)
        {
          nh = 1.0;
        }
      }

      double result = Math.Min(1.0, (gl + nh));
      return result;
    }

    /// <summary>
    /// Root-sum-square capped at 1: errors 0.03 and 0.04 give 0.05, and an empty list gives 0.
    /// </summary>
    private double CalculateTotalError(IList<double> errors)
    {
      double sum = 0.0;
      foreach (double err in errors)
      {
        sum += Math.Pow(err, 2);
      }
      double ret = Math.Min(1.0, Math.Sqrt(sum));
      return ret;
    }
    
    /// <summary>
    /// Considers only supported ranges beyond currentRange in enum order and judges them only by
    /// bandwidth at the highest frequency. The error output is set to 1 and not changed afterwards.
    /// An empty frequency list fails at the frequencies[0] read.
    /// </summary>
    public CurrentRange PredictCurrentRangeOnFrequency(
      IList<double> frequencies, CurrentRange currentRange, ref double error)
    {
      error = 1.0;

      // Find the highest and lowest frequency
      double maxFrequency = frequencies[0];
      double minFrequency = frequencies[0];
      foreach (double frequency in frequencies)
      {
        maxFrequency = Math.Max(maxFrequency, frequency);
        minFrequency = Math.Min(minFrequency, frequency);
      }

      Dictionary<CurrentRange, double> frequencyError = new Dictionary<CurrentRange, double>();

      // Calculate the frequency error
      SupportedCR.ForEach(delegate(CurrentRange cr)
      {
        if (cr > currentRange)
        {
          double fe = CalculateFrequencyError(maxFrequency, cr);
          frequencyError.Add(cr, fe);
        }
      });

      // Search the best range
      CurrentRange bestCurrentRange = currentRange;
      // SupportedCR is ascending, so the first candidate seeds the choice and later ranges replace
      // it only with a strictly lower error. Ties keep the lower enum value. The result is the
      // first range with error 0, else the first candidate, else currentRange when no supported
      // range lies beyond it.
      SupportedCR.ForEach(delegate(CurrentRange cr)
      {
        if (!frequencyError.ContainsKey(bestCurrentRange) && frequencyError.ContainsKey(cr))
        {
          bestCurrentRange = cr;
        }

        if (frequencyError.ContainsKey(bestCurrentRange) &&
            frequencyError.ContainsKey(cr) &&
            frequencyError[cr] < frequencyError[bestCurrentRange])
        {
          bestCurrentRange = cr;
        }

        if (frequencyError.ContainsKey(bestCurrentRange) &&
          frequencyError.ContainsKey(cr) &&
          frequencyError[cr] == frequencyError[bestCurrentRange] &&
          cr < bestCurrentRange)
        {
          bestCurrentRange = cr;
        }
      });

      return bestCurrentRange;
    }

    /// <summary>
    /// Steps to the nearest supported range beyond currentRange in enum order and always reports
    /// error 1. When currentRange is already the last one, it is returned unchanged.
    /// </summary>
    public CurrentRange PredictCurrentRangeOnOverload(CurrentRange currentRange, ref double error)
    {
      var crs = SupportedCR.FindAll(c => c > currentRange);
      CurrentRange res = currentRange;
      error = 1.0;
      if (crs.Count > 0)
      {
        res = Statistics.Min(crs);
      }
      return res;
    }

    /// <summary>
    /// Scores every supported range and returns the one with the lowest total error, with
    /// hysteresis holding the current range. The error output receives the score of the chosen
    /// range computed with both current-error terms. If the chosen range has no score, the caller's
    /// value is left unchanged.
    /// </summary>
    public CurrentRange PredictCurrentRange(
      IList<double> frequencies, Complex modulus, double current, 
      Dictionary<CurrentRange, double> noises,
      double integrationTime, double xBncAmplitude, double yBncAmplitude, 
      bool hysteresisValid, CurrentRange hysteresisCurrentRange, 
      double hysteresisThreshold, CurrentRange currentRange, ref double error)
    {
      // Find the highest and lowest frequency
      double maxFrequency = frequencies[0];
      double minFrequency = frequencies[0];
      foreach (double frequency in frequencies)
      {
        maxFrequency = Math.Max(maxFrequency, frequency);
        minFrequency = Math.Min(minFrequency, frequency);
      }

      // If no current ranges are supported return the current range passed
      if (SupportedCR.Count == 0)
      {
        double noise = 0.0;
        if (noises.ContainsKey(currentRange))
        {
          noise = noises[currentRange];
        }

        // Calculate error
        double currentError_E = CalculateCurrentError(current + noise, yBncAmplitude, currentRange, integrationTime, 
          false, false);
        double frequencyError_E = CalculateFrequencyError(maxFrequency, currentRange);
        double commonmodeError_E = CalculateCommonmodeError(minFrequency, currentRange, modulus.Modulus);
        double crosstalkError_E = CalculateCrosstalkError(minFrequency, xBncAmplitude, yBncAmplitude);
        
        error = CalculateTotalError(new List<double>() 
          { currentError_E, frequencyError_E, commonmodeError_E, crosstalkError_E }); ;

        return currentRange;
      }
      
      Dictionary<CurrentRange, double> realCurrentError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> currentError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> frequencyError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> commonmodeError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> crosstalkError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> realTotalError = new Dictionary<CurrentRange, double>();
      Dictionary<CurrentRange, double> totalError = new Dictionary<CurrentRange, double>();

      // Calculate errors
      SupportedCR.ForEach(delegate(CurrentRange cr)
      {
        // The y amplitude was measured on currentRange, so it is rescaled to the candidate range
        // by the ratio of the multipliers. Example: a multiplier of 1e-3 now and 1e-4 for the
        // candidate gives ratio 10, which multiplies the amplitude and the crosstalk ratio input
        // by ten.
        double ratio = CurrentRangeConverter.ConvertToMultiplier(currentRange) / 
          CurrentRangeConverter.ConvertToMultiplier(cr);

        double noise = 0.0;
        if (noises.ContainsKey(cr))
        {
          noise = noises[cr];
        }

        bool isLowest = SupportedCR.Min() == cr;
        bool isHighest = SupportedCR.Max() == cr;

        // Two current errors are kept. The _E value always includes both terms and feeds
        // realTotalError, which is what gets reported. The _L value drops the term that has no
        // further range at the list ends and feeds totalError, which drives the choice.
        double currentError_E = CalculateCurrentError(current + noise, yBncAmplitude * ratio, cr, integrationTime, 
          false, false);
        double currentError_L = CalculateCurrentError(current + noise, yBncAmplitude * ratio, cr, integrationTime, 
          isLowest, isHighest);
        double frequencyError_E = CalculateFrequencyError(maxFrequency, cr);
        double commonmodeError_E = CalculateCommonmodeError(minFrequency, cr, modulus.Modulus);
        double crosstalkError_E = CalculateCrosstalkError(minFrequency, xBncAmplitude, yBncAmplitude * ratio);

        realCurrentError.Add(cr, currentError_E);
        currentError.Add(cr, currentError_L);
        frequencyError.Add(cr, frequencyError_E);
        commonmodeError.Add(cr, commonmodeError_E);
        crosstalkError.Add(cr, crosstalkError_E);
        realTotalError.Add(cr, CalculateTotalError(new List<double>() { realCurrentError[cr], frequencyError[cr], commonmodeError[cr], crosstalkError[cr] }));
        totalError.Add(cr, CalculateTotalError(new List<double>() { currentError[cr], frequencyError[cr], commonmodeError[cr], crosstalkError[cr] }));
      });

      // Search the best range
      CurrentRange bestCurrentRange = currentRange;
      // If currentRange has no score, the first supported range seeds the search. A lower
      // totalError wins, and ties go to the higher enum value, the opposite tie rule from
      // PredictCurrentRangeOnFrequency.
      SupportedCR.ForEach(delegate(CurrentRange cr)
      {
        if (!totalError.ContainsKey(bestCurrentRange))
        {
          bestCurrentRange = cr;
        }

        if (totalError[cr] < totalError[bestCurrentRange])
        {
          bestCurrentRange = cr;
        }

        if (totalError[cr] == totalError[bestCurrentRange] && cr > bestCurrentRange)
        {
          bestCurrentRange = cr;
        }
      });

      // Apply hysteresis
      if (hysteresisValid &&
          currentRange == hysteresisCurrentRange && bestCurrentRange < currentRange && 
          totalError[currentRange] < 1 && current >= hysteresisThreshold)
      {
        // Keeps currentRange instead of moving to a lower enum value when hysteresis is valid for
        // this range, its own total error is below 1 and the current is at least the threshold.
        // This prevents switching back and forth near a boundary.
        bestCurrentRange = currentRange;
      }

      // Return result
      if (realTotalError.ContainsKey(bestCurrentRange))
      {
        // Reports the score with both current-error terms, not the end-adjusted one used to
        // choose.
        error = realTotalError[bestCurrentRange];
      }
      return bestCurrentRange;
    }
  }

  /// <summary>
  /// Holds a window of allowed bandwidths in enum order, from HighestBandwidth at the low numeric
  /// end to LowestBandwidth at the high end. It picks the first bandwidth in that window whose
  /// frequency limit the measurement fits.
  /// </summary>
  [Serializable]
  public class FIABandwidthSelector
  {
    /// <summary>
    /// _highestBandwidth starts at the enum's default value, while _lowestBandwidth starts at
    /// High_Stability.
    /// </summary>
    private Bandwidth _lowestBandwidth = Bandwidth.High_Stability;
    private Bandwidth _highestBandwidth;

    /// <summary>
    /// High_Stability is limited to 10 kHz for every module. High_Speed is limited to 100 kHz for
    /// the listed modules and to 4 MHz for the rest, including any module not named.
    /// </summary>
    private static void DetermineUpperLimits(HEI hei,
                                             out double HighStabilityUpperLimit,
                                             out double HighSpeedUpperLimit)
    {
      HighStabilityUpperLimit = 10000.0; // 10.0 kHz
      switch (hei.MainModule.RenteriaModule)
      {
        case RenteriaModule.PGSTAT12:
        case RenteriaModule.PGSTAT30:
        case RenteriaModule.PGSTAT100:
        case RenteriaModule.PGSTAT101:
        case RenteriaModule.PGSTAT302:
        case RenteriaModule.PGSTAT302N:
        case RenteriaModule.PGSTAT302F:
          HighSpeedUpperLimit = 100000.0; // 100.0 kHz
          break;
        case RenteriaModule.PGSTAT204:
        case RenteriaModule.M101:
        case RenteriaModule.PGSTAT100N:
        case RenteriaModule.CBA:
        case RenteriaModule.M204:
        case RenteriaModule.RENTERIA_IMP:
          HighSpeedUpperLimit = 100000.0; // 100.0 kHz
          break;
        case RenteriaModule.PGSTAT10:
        case RenteriaModule.PGSTAT20:
        case RenteriaModule.PGSTAT128:
        case RenteriaModule.PGSTAT128N:
        default:
          HighSpeedUpperLimit = 4000000.0; //  4.0 MHz
          break;
      }
    }

    /// <summary>
    /// Tries High_Stability, then High_Speed, then UltraHigh_Speed. Each must lie between
    /// HighestBandwidth and LowestBandwidth in enum order, and the first two must also have a limit
    /// at or above the frequency. Example: 50 kHz on a 100 kHz-limited module skips High_Stability
    /// and picks High_Speed if it is in the window. If nothing fits, LowestBandwidth is returned.
    /// </summary>
    public Bandwidth DetermineBandWidth(double frequency, HEI hei)
    {
      double topHighSpeed, topHighStability;
      DetermineUpperLimits(hei, out topHighStability, out topHighSpeed);
      Bandwidth result = LowestBandwidth;
      if (frequency <= topHighStability && LowestBandwidth >= Bandwidth.High_Stability &&
          HighestBandwidth <= Bandwidth.High_Stability)
      {
        result = Bandwidth.High_Stability;
      }
      else if (frequency <= topHighSpeed && LowestBandwidth >= Bandwidth.High_Speed &&
               HighestBandwidth <= Bandwidth.High_Speed)
      {
        result = Bandwidth.High_Speed;
      }
      else if (LowestBandwidth >= Bandwidth.UltraHigh_Speed &&
               HighestBandwidth <= Bandwidth.UltraHigh_Speed)
      {
        result = Bandwidth.UltraHigh_Speed;
      }

      return result;
    }

    public Bandwidth HighestBandwidth {
      get
      {
        return _highestBandwidth;
      }
      set
      {
        // Clamps so that HighestBandwidth never exceeds LowestBandwidth numerically. A value above
        // the current lowest stores the lowest instead, so when moving both bounds up, set
        // LowestBandwidth first.
        _highestBandwidth = (Bandwidth)Math.Min((int)value, (int)LowestBandwidth);
      }
    }
    
    public Bandwidth LowestBandwidth
    {
      get
      {
        return _lowestBandwidth;
      }
      set
      {
        // The mirror clamp: LowestBandwidth never falls below HighestBandwidth, so when moving
        // both bounds down, set HighestBandwidth first.
        _lowestBandwidth = (Bandwidth)Math.Max((int)value, (int)HighestBandwidth);
      }
    }    
  }

  /// <summary>
  /// Scales values by a constant Factor, with Reverse dividing by it again. Value and Reverse undo
  /// each other for any non-zero factor. A factor of 0 makes Reverse produce infinities or NaN,
  /// following double division.
  /// </summary>
  [Serializable]
  public class FunctionFactor : IFunction<double, double>, IFunction, IFunctionReverse<double, double>, IFunction<ComplexFreq, ComplexFreq>
  {
    private double _factor = 1;

    public FunctionFactor(double factor, bool modulus = false)
    {
      Factor = factor;
      Modulus = modulus;
    }

    public bool Modulus
    {
      get;
      set;
    }

    public double Factor
    {
      get
      {
        return _factor;
      }
      set
      {
        _factor = value;
      }
    }

    public double Value(double x)
    {
      return x * Factor;
    }

    public List<double> Values(IList<double> xList)
    {
      List<double> res = new List<double>();
      foreach (var x in xList)
      {
        res.Add(Value(x));
      }
      return res;
    }

    public List<double> Values(params double[] xParams)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public List<double> Coefficients
    {
      get
      {
        throw new Exception("The method or operation is not implemented.");
      }
      set
      {
        throw new Exception("The method or operation is not implemented.");
      }
    }

    public double Value(params double[] x)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public double Value(IList<double> x)
    {
      throw new Exception("The method or operation is not implemented.");
    }
    
    public string ToString(string format)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Inverse of Value(double): Value(3) with factor 2 gives 6, and Reverse(6) gives 3.
    /// </summary>
    public double Reverse(double x)
    {
      return x / Factor;
    }

    /// <summary>
    /// In Modulus mode the new point is built from the scaled magnitude and the original argument.
    /// Otherwise the whole complex value is multiplied. The frequency is carried over unchanged in
    /// both cases.
    /// </summary>
    public ComplexFreq Value(ComplexFreq x)
    {
      return this.Modulus ? new ComplexFreq(x.Frequency, Factor * x.Complex.Modulus, x.Complex.GetArgument()) :
        new ComplexFreq(x.Frequency, x.Complex * Factor);
    }

    /// <summary>
    /// Undoes Value: divides by the factor, in Modulus mode only the magnitude.
    /// </summary>
    public ComplexFreq Reverse(ComplexFreq x)
    {
      return this.Modulus ? new ComplexFreq(x.Frequency, x.Complex.Modulus / Factor, x.Complex.GetArgument()) :
        new ComplexFreq(x.Frequency, x.Complex / Factor);
    }

    /// <summary>
    /// Maps Value over the list in order into a new list, so an empty input gives an empty result.
    /// </summary>
    public List<ComplexFreq> Values(IList<ComplexFreq> xList)
    {
      List<ComplexFreq> res = new List<ComplexFreq>();
      foreach (var x in xList)
      {
        res.Add(Value(x));
      }
      return res;
    }

    public List<ComplexFreq> Values(params ComplexFreq[] xParams)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public ComplexFreq Value(params ComplexFreq[] x)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public ComplexFreq Value(IList<ComplexFreq> x)
    {
      throw new Exception("The method or operation is not implemented.");
    }
  }
}
