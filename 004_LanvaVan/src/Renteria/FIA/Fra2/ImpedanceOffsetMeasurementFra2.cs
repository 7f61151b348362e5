/*
 * Measures the DC offsets on the two inputs of a Fra module by sampling two raw ADC properties for
 * one line period each. The constructor finds both properties in the instrument's raw property
 * table for the given module index, then builds a sampler with one segment per property. The
 * lookups must therefore come before CreateSampler. Sample runs the sampler over the call layer,
 * copies both values to the host, releases the connection and stores the values as the measured X
 * and Y means.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.FIA.Fra2
{
  public class ImpedanceOffsetMeasurementFra2 : ImpedanceOffsetMeasurement
  {
    private LanvaVan.Renteria.Apk.FunctionCallLayer _fcl;
    private LanvaVan.Renteria.HEISampler _sampler;

    public ImpedanceOffsetMeasurementFra2(Instrument instrument, int indexOfFraModule, LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      // The as cast leaves a property null when it is not found or has another type, and
      // CreateSampler then throws.
      this.RawDcOffset1 = (instrument.Signals.RawProperties.SearchProperty(
        ModuleRole.Fra,indexOfFraModule,SystemSignal.FraDCOffset1)) as LanvaVan.Renteria.HRawPropertyAdc164;
      this.RawDcOffset2 = (instrument.Signals.RawProperties.SearchProperty(
        ModuleRole.Fra,indexOfFraModule,SystemSignal.FraDCOffset2)) as LanvaVan.Renteria.HRawPropertyAdc164;
      this.HEISampler = this.CreateSampler(instrument);
      this.FCL = fcl;
    }

    private LanvaVan.Renteria.HEISampler CreateSampler(LanvaVan.Renteria.Instrument instrument)
    {
      if (this.RawDcOffset1 == null || this.RawDcOffset2 == null)
      {
        throw new NullReferenceException("ImpedanceOffsetMeasurementFra2.CreateSamppler, RawDcOffset-property is null");
      }

      TheRenteria myRenteria = TheRenteria.FindInstance(instrument);
      // Without a TheRenteria instance the line frequency is 0 before the cast to LineFrequency.
      int lineFreq = (myRenteria != null) ? (int)myRenteria.LineFrequency : 0;

      LanvaVan.Renteria.HEISampler sampler = new LanvaVan.Renteria.HEISampler();
      
      // Both segments get the same duration, computed from the line frequency by
      // LinePeriodTimeInMicroseconds.
      LanvaVan.Renteria.SampleSegmentAdc164 segment1 =
        new LanvaVan.Renteria.SampleSegmentAdc164(TheRenteria.LinePeriodTimeInMicroseconds((LineFrequency)lineFreq), true);
      segment1.Adc164SegmentItems.Add(this.RawDcOffset1);
      sampler.SampleSegments.Add(segment1);

      LanvaVan.Renteria.SampleSegmentAdc164 segment2 =
        new LanvaVan.Renteria.SampleSegmentAdc164(TheRenteria.LinePeriodTimeInMicroseconds((LineFrequency)lineFreq), true);
      segment2.Adc164SegmentItems.Add(this.RawDcOffset2);
      sampler.SampleSegments.Add(segment2);

      return sampler;

    }

    public LanvaVan.Renteria.Apk.FunctionCallLayer FCL
    {
      get {return _fcl;}
      set {_fcl = value;}
    }

    public LanvaVan.Renteria.HEISampler HEISampler
    {
      get {return _sampler;}
      private set {_sampler = value;}
    }
    
    private LanvaVan.Renteria.HRawPropertyAdc164 RawDcOffset1
    {get; }
    private LanvaVan.Renteria.HRawPropertyAdc164 RawDcOffset2
    {get; }

    public override void Sample()
    {
      // The values are synced to the host before the connection is released; the means are then
      // read from the host-side properties.
      this.HEISampler.CreateOrAddRefEmbObject(true, this.FCL);
      this.HEISampler.PrepareAndSample();
      this.RawDcOffset1.SyncEmbeddedToHost();
      this.RawDcOffset2.SyncEmbeddedToHost();
      this.HEISampler.ReleaseConnection();

      this.SampledMeanX = this.RawDcOffset1.Value; 
      this.SampledMeanY = this.RawDcOffset2.Value;
    }
  }
}
