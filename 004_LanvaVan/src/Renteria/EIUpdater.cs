/*
 * Polls an HEI device on the updater's timer. Each pass runs in a fixed order: first the optional
 * multi-segment and noise sampling, then the property monitors that mirror device properties into
 * the simulator, then the calculated properties. Most failures are logged and handled in place: a
 * failing sampler turns sampling off, and a failing monitor or calc property is dropped.
 * USBTimeoutException is always rethrown to the caller. Passes never overlap, because a static
 * counter shared by all instances makes a concurrent call return at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Renteria
{
    public class EIUpdater : UpdaterBase
    {
        /// <summary>
        /// The samplers exist only when the HEI resolves to an instance, and for EISampler only
        /// when that instance also has an instrument; otherwise they stay null and OnUpdate skips
        /// them. Sampling starts disabled, so callers must set UseSampler to true.
        /// </summary>
        public EIUpdater(double pollTime, HEI ei)
            : base(pollTime, true)
        {
            var instance = TheRenteria.FindInstance(ei);
            var instrument = instance != null ? instance.GetInstrument() : null;
            if (instrument != null)
            {
                EISampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, false,
                    instance.LinePeriodTimeInMicroseconds(),
                    instance.LinePeriodTimeInMicroseconds());
            }
            UseSampler = false;
            CalcProperties = new HCalcPropertyCollection();
            PropertyMonitors = new List<PropertyMonitor>();

            // Each monitor pairs a device property with the get/set value name under which it is
            // mirrored. A monitor whose name the device doesn't support is created disabled and
            // does nothing.
            PropertyMonitors.Add(new PropertyMonitor<CurrentRange>(ei, "CurrentRange", "CurrentRange"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "CellOn", "Cell"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "CurrentOverload", "CurrentOverload"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "PotentialOverload", "PotentialOverload"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "TemperatureOverload", "TemperatureOverload"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "ManualCellswitch", "ManualCellswitch"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "Oscillation", "Oscillation"));
            PropertyMonitors.Add(new PropertyMonitor<bool>(ei, "IrCompensation", "IrCompensation"));
            PropertyMonitors.Add(new PropertyMonitor<OperationMode>(ei, "OperationMode", "OperationMode"));
            PropertyMonitors.Add(new PropertyMonitor<Bandwidth>(ei, "Bandwidth", "Bandwidth"));
            PropertyMonitors.Add(new PropertyMonitor<Mode>(ei, "Mode", "Mode"));

            if (instance != null)
            {
                NoiseSampler = new Adc164SamplerSampleSD(1, Convert.ToUInt16(instance.LinePeriodTimeInMicroseconds()));
            }
            NoiseProperties = new List<HRawPropertyAdc164>();
        }

        public List<PropertyMonitor> PropertyMonitors { get; private set; }

        public HCalcPropertyCollection CalcProperties { get; private set; }

        public HEISampler EISampler { get; private set; }

        /// <summary>
        /// This flag gates both the EISampler and noise sampling. OnUpdate clears it after any
        /// sampler error, so sampling stays off until it is set again.
        /// </summary>
        public bool UseSampler { get; set; }

        public Adc164SamplerSampleSD NoiseSampler { get; private set; }

        public event ValueEventHandler<Adc164Sample> NoiseSampled;

        public IList<HRawPropertyAdc164> NoiseProperties { get; private set; }

        protected void OnNoiseSampled(HRawPropertyAdc164 property, Adc164Sample sample)
        {
            if (NoiseSampled != null)
                NoiseSampled(property, new ValueEventArgs<Adc164Sample>(sample));
        }

        /// <summary>
        /// The counter is static, so one pass in progress blocks OnUpdate on every EIUpdater
        /// instance, not just this one.
        /// </summary>
        private static long _updating;
        protected override void OnUpdate()
        {
            try
            {
                // A caller arriving during a running pass returns at once, and the finally block
                // still decrements for it. For example, the first caller makes the count 1 and the
                // second makes it 2, returns and brings it back to 1; the first then finishes at
                // 0.
                if (Interlocked.Increment(ref _updating) > 1)
                {
                    return;
                }
                if (EISampler != null && EISampler.IsConnected && UseSampler)
                {
                    try
                    {
                        EISampler.PrepareAndSample();
                    }
                    catch(USBTimeoutException e)
                    {
                        // A timeout leaves UseSampler unchanged and propagates out of the pass, so
                        // monitors and calc properties are skipped.
                        throw;
                    }
                    catch (Exception e)
                    {
                        EcoTrace.TraceError("Error in  EIUpdater {0}: {1}", "PrepareAndSample", e.Message);
                        UseSampler = false;
                    }
                }
                // UseSampler is read once here. If the EISampler just failed, noise sampling is
                // skipped as well. A failing noise property turns sampling off, but the remaining
                // properties in this loop are still sampled.
                if (NoiseSampler != null && UseSampler)
                {
                    foreach (var hRawPropertyAdc164 in NoiseProperties)
                    {
                        try
                        {
                            var sample = NoiseSampler.Sample(hRawPropertyAdc164);
                            OnNoiseSampled(hRawPropertyAdc164, sample);
                        }
                        catch (Exception e)
                        {
                            EcoTrace.TraceError(e.Message);
                            UseSampler = false;
                        }
                    }
                }

                // Failed monitors are collected and removed only after ForEach finishes, because
                // removing from a List during its ForEach is not allowed.
                var mToRemove = new List<PropertyMonitor>();
                PropertyMonitors.ForEach(monitor =>
                    {
                        try
                        {
                            monitor.Update();
                        }
                        catch(USBTimeoutException e)
                        {
                            throw;                            
                        }
                        catch(Exception e)
                        {
                            EcoTrace.TraceError("Error in  EIUpdater (MonitorProperty) {0}:{1}", monitor.ToString(), e.Message);
                            mToRemove.Add(monitor);
                        }
                    });
                mToRemove.ForEach(m => PropertyMonitors.Remove(m));

                
                var calcPropertiesToRemove = new List<HCalcProperty>();
                foreach (var property in CalcProperties)
                {
                    try
                    {
                        // The value is read only to make the property evaluate. A
                        // NoDataAvailableException keeps the property; any other error removes it.
                        var value = property.Value;
                    }
                    catch (USBTimeoutException e)
                    {
                        throw;
                    }
                    catch (NoDataAvailableException e)
                    {
                        // Ignore this
                    }
                    catch (Exception e)
                    {
                        EcoTrace.TraceError("Error in  EIUpdater (CalcProperty) {0}:{1}", property.Name, e.Message);
                        calcPropertiesToRemove.Add(property);
                    }
                }
                calcPropertiesToRemove.ForEach(p => CalcProperties.Remove(p));
            }
            finally
            {
                Interlocked.Decrement(ref _updating);
            }
        }


        public void Update()
        {
            OnUpdateEx();
        }
    }
}
