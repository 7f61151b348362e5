/*
 * Implements a timed level with an optional monitor. Duration and poll time are cached in fields
 * and mirrored to the embedded ELevelItem while connected. When the monitor is a MonitorAdc164, it
 * holds the sampler, and the point count and sampler segment settings are derived from duration
 * and poll time. Changing the monitor type or the sampler re-spreads the poll time over the ADC
 * samples to decide on autogain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Monitors;

namespace LanvaVan.Renteria.Levels
{
    /// <summary>
    /// A level carrying its own duration, poll time and optional monitor. Only a MonitorAdc164
    /// monitor gives it a sampler.
    /// </summary>
    [Serializable]
    public abstract class LevelItem : LevelBase, IGlobalSamplerSupport, ILocalSamplerSupport
    {
        private double _duration;
        private uint _polltime;
        private MonitorBase _levelMonitor;
        
        /// <summary>
        /// True until SetSampler gives this item its own copy of a sampler.
        /// </summary>
        private bool _isGlobalSampler = true;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelItem" /> class.
        /// </summary>
        public LevelItem(double duration, uint polltime)
        {
            // Both values pass through their setters, so they reach the embedded object too if
            // already connected.
            Duration = duration;
            Polltime_µs = polltime;
        }
        #endregion

        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("Commands");
            propertiesToHide.Add("Sampler");
            propertiesToHide.Add("LevelMonitor");
            propertiesToHide.Add("Enabled");
            propertiesToHide.Add("Duration_µs");
            propertiesToHide.Add("Polltime_µs");
            propertiesToHide.Add("LevelMonitorType");

            base.GetPropertiesToHide(propertiesToHide);
        }

        #region FunctionHandler members

        /// <summary>
        /// The monitor's embedded object is created and attached before the base creates the rest.
        /// </summary>
        protected override void CreateSubComponents (FunctionCallLayer fcl)
        {
            if (LevelMonitor != null)
            {
                LevelMonitor.CreateOrAddRefEmbObject(fcl);
                SetMonitor(LevelMonitor);
            }
            
            base.CreateSubComponents(fcl);
        }

        protected override void ReleaseSubComponents()
        {
            if (LevelMonitor != null)
            {
                LevelMonitor.ReleaseConnection();
            }

            base.ReleaseSubComponents();
        }

        public override void SyncHostToEmbedded()
        {
            // Reassigning the cached fields pushes them into the embedded object now that it
            // exists.
            Duration = _duration;
            Polltime_µs = _polltime;

            if (LevelMonitor != null)
            {
                LevelMonitor.SyncHostToEmbedded();
            }

            base.SyncHostToEmbedded();
        }

        public override void SyncEmbeddedToHost()
        {
            // The Duration _polltime and monitor members are not used in a synchronous context.
            // To be consistent with other FunctionHandlers we call MonitorBase.SyncEmbeddedToHost.
            // This will update these objects in the embedded instance.
            double dummyDuration = Duration;
            // Reading the getters while connected copies the embedded duration and poll time into
            // the cached fields.
            uint dummyPolltime = Polltime_µs;
            if (LevelMonitor != null)
            {
                LevelMonitor.SyncEmbeddedToHost();
            }

            base.SyncEmbeddedToHost();
        }

        #endregion //FunctionHandler members

        #region embedded object helpers

        [Browsable(false)]
        private ELevelItem ELevelItem { get { return EObjectBase as ELevelItem; } }
        #endregion //embedded object helper
        
        #region Properties
        
        /// <summary>
        /// SyncHost- Embedded properties
        /// </summary>
        public override double Duration
        {
            get
            {
                // While connected, the embedded value wins and is cached. Otherwise the last
                // stored value is returned.
                if (IsConnected)
                {
                    _duration = ELevelItem.Duration;
                }
                return _duration;
            }
            set
            {
                _duration = value;
                if(IsConnected)
                {
                    ELevelItem.Duration = _duration;
                }
            }
        }
        
        [DisplayName("Duration (µs)")]
        public ulong Duration_µs
        {
            get
            {
                // Example: 0.25 s gives 250000 µs. Convert.ToUInt64 rounds to the nearest integer
                // and throws OverflowException for negative durations.
                return Convert.ToUInt64(Duration * 1E6);
            }
            set
            {
                Duration = Convert.ToDouble(value) / 1E6 ;
            }
        }

        [DisplayName("Interval time (s)")]
        public double Polltime
        {
            get
            {
                return Convert.ToDouble(Polltime_µs) / 1E6;
            }
            set
            {
                // Example: 0.0015 s becomes 1500 µs. Fractions below 1 µs are rounded away.
                double polltimemu = value * 1E6;
                Polltime_µs = Convert.ToUInt32(polltimemu);
            }
        }

        [DisplayName("Polltime_µs (µs)")]
        public uint Polltime_µs
        {
            get
            {
                // Same rule as Duration: the embedded value is read back while connected.
                if (IsConnected)
                {
                    _polltime = ELevelItem.Polltime_µs;
                }
                return _polltime;
            }
            set
            {
                _polltime = value;
                if (IsConnected)
                {
                    ELevelItem.Polltime_µs = _polltime;
                }
            }
        }


        /// <summary>
        /// Non Syncdata
        /// </summary>
        public MonitorBase LevelMonitor
        {
            get
            {
                return _levelMonitor;
            }
            set
            {
                // While connected, the old monitor's connection is released and the new one's
                // embedded object is created on the same call layer before it is attached.
                if(_levelMonitor != null && IsConnected)
                {
                    _levelMonitor.ReleaseConnection();
                }
                _levelMonitor = value;
                if(_levelMonitor != null && IsConnected)
                {
                    _levelMonitor.CreateOrAddRefEmbObject(ELevelItem.FunctionCallLayer);
                }
                SetMonitor(_levelMonitor);
            }
        }

        /// <summary>
        /// Does nothing when disconnected. A null monitor detaches any embedded monitor.
        /// </summary>
        private void SetMonitor(MonitorBase monitor)
        {
            if(!IsConnected)
            {
                return;
            }
            EMonitorBase embeddedMonitor = null;
            if(monitor != null)
            {
                embeddedMonitor = monitor.EMonitorBase;
            }
            ELevelItem.SetMonitor(embeddedMonitor);
        }

        public MonitorBase.LevelMonitorType LevelMonitorType
        {
            get { 
                // Only a MonitorAdc164 counts as Sample; any other monitor, or none, reports none.
                if(LevelMonitor is MonitorAdc164)
                {
                    return MonitorBase.LevelMonitorType.Sample;
                }
                return MonitorBase.LevelMonitorType.none;
            }
            set {
                // Sample installs a new MonitorAdc164 and any other value removes the monitor.
                // Either way the autogain choice is then re-evaluated.
                if (value == MonitorBase.LevelMonitorType.Sample)
                {
                    LevelMonitor = new MonitorAdc164();
                }
                else
                {
                    LevelMonitor = null;
                }
                ReflectToNewSamplerTimes();
            }
            
        }

        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Sample
        {
            get
            {
                return LevelMonitorType == MonitorBase.LevelMonitorType.Sample;
            }
            set
            {
                if (value)
                {
                    LevelMonitorType = MonitorBase.LevelMonitorType.Sample;
                }
                else
                {
                    LevelMonitorType = MonitorBase.LevelMonitorType.none;
                }
            }
        }

        #region IAdc164Callable Members

        public override int CalculatedNrOfPoints
        {
            get
            {
                // Zero when no MonitorAdc164 is set or the poll time is 0. Example: 500000 µs over
                // 1000 µs gives 500, and integer division drops any remainder.
                if (!(LevelMonitor is MonitorAdc164))
                    return 0; // not possible to calculate
                
                if (Polltime_µs == 0)
                    return 0; 
                return Convert.ToInt32(Duration_µs / Polltime_µs);
            }
        }        
        public HEISampler Sampler
        {
            get
            {
                // Only a MonitorAdc164 holds a sampler; otherwise the getter returns null and the
                // setter ignores the value.
                if (!(LevelMonitor is MonitorAdc164))
                    return null;
                return ((MonitorAdc164)LevelMonitor).Sampler;
            }
            set
            {
                if (!(LevelMonitor is MonitorAdc164))
                    return; 
                ((MonitorAdc164)LevelMonitor).Sampler = value;
                // A non-null sampler is parented to this item.
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        private void ConfigureSegment(SampleSegmentAdc164 segment, bool autoGaining)
        {
            // Each segment uses FixedAutoGain with no time offset. Without autogain every segment
            // item is fixed at Gain_1.
            segment.TimeInMicroseconds = 0;
            segment.SampleTechnique = SampleTechnique.FixedAutoGain;
            segment.AutoGain = autoGaining;

            if (!autoGaining)
            {
                // If autogain is false, the ADCGain must be specified:
                foreach (ISampleSegmentItem ssi in segment.Adc164SegmentItems)
                {
                    ((HSampleSegmentItem)ssi).Gain = ADCGain.Gain_1;
                }
            }
        }

        #endregion

        #endregion // Properties

        #region Sampler settings

        /// <summary>
        /// Sets the sampler.
        /// </summary>
        /// <param name="sampler">The sampler.</param>
        public void SetSampler(HEISampler sampler)
        {
            // Ignored without a MonitorAdc164. Otherwise a clone is stored, so later changes to
            // the passed sampler do not reach this item.
            if (!(LevelMonitor is MonitorAdc164))
                return;
          
            // if sampler != null, clone sampler, else set to null.
            HEISampler newSampler = sampler != null ? sampler.Clone() : null;
            
            Sampler = newSampler;
            IsGlobalSampler = false;

            ReflectToNewSamplerTimes();
        }

        private void ReflectToNewSamplerTimes()
        {
            // Does nothing without a sampler. Autogain is only kept when the time per ADC sample
            // is at least 100.
            if (Sampler == null)
                return;
            
            // Divide time available equal over all ADC samples
            List<HProperty> list = new List<HProperty>(Sampler.CollectProperties());
            
            int numAdc = list.FindAll(delegate(HProperty p) { return p is HRawPropertyAdc164; }).Count;
            int numHardware = list.Count - numAdc;
            // Example: a poll time of 1000 with 2 non-ADC and 3 ADC properties gives (1000 - 60) /
            // 3 = 313, so autogain stays on. A poll time of 200 gives 140 / 3 = 46, so gain is
            // fixed.
            int timeAvailable = Convert.ToInt32(Polltime_µs) - (numHardware * 30);
            if (numAdc != 0)
                timeAvailable /= numAdc;

            bool autoGaining = (timeAvailable < 100 ? false : true);
            foreach (SampleSegmentAdc164 segment in Sampler.SampleSegments.SampleSegmentsAdc164)
            {
                ConfigureSegment(segment, autoGaining);
            }
        }

        /// <summary>
        /// Cleared by SetSampler once the item holds its own sampler copy.
        /// </summary>
        public bool IsGlobalSampler 
        {
            get {
                return _isGlobalSampler;
            }
            set {
                _isGlobalSampler = value;
            }
        }
        #endregion //sampler settings
    }
}
