/*
 * Wraps one embedded level item whose settings sit in indexed value slots on the embedded object.
 * Every property reads or writes its slot through GetValue and SetValue, so no value is kept on
 * the managed side. Duration is stored in seconds, and Duration_µs only converts to and from it.
 */
using System;
using System.ComponentModel;

using LanvaVan.Utils;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Monitors;

namespace LanvaVan.Renteria.Levels
{
    public class ELevelItem : ELevelBase
    {
        private const int Index_GetSet_Duration = 1;
        private const int Index_GetSet_Polltime = 2;
        private const int Index_GetSet_Monitor = 3;
        private const int FunctionId_Create = 25;

        public ELevelItem(int handle, FunctionCallLayer fcl)
            :base(handle,fcl)
        {
        }

        public ELevelItem(FunctionCallLayer fcl)
            :this(0, fcl)
        {
            // Creates the embedded item with function id 25 and replaces the handle 0 stored by
            // the chained constructor.
            _handle = CreateEmbeddedObject(FunctionId_Create);
        }

        public ELevelItem(double duration, uint polltime, FunctionCallLayer fcl)
            : this(fcl)
        {
            // These setters run after the handle exists, because they write into the new object's
            // slots.
            Duration = duration;
            Polltime_µs = polltime;
        }


        #region Properties
        [DisplayName("Duration (s)")]
        public double Duration
        {
            get
            {
                return GetValue(Index_GetSet_Duration).dblVal;
            }
            set
            {
                SetValue(Index_GetSet_Duration, new EmbValue(value));
            }
        }

        [DisplayName("Duration (µs)")]
        public int Duration_µs
        {
            get
            {
                // Rounds to the nearest whole microsecond, so 0.00025 s gives 250. Durations
                // beyond int range (about 2147 s) make Convert.ToInt32 throw OverflowException.
                return Convert.ToInt32(Duration * 1e6);
            }
            set
            {
                Duration = Convert.ToDouble(value) / 1e6;
            }
        }

        [DisplayName("Polltime_µs (µs)")]
        public uint Polltime_µs
        {
            get
            {
                return GetValue(Index_GetSet_Polltime).uint32;
            }
            set
            {
                SetValue(Index_GetSet_Polltime, new EmbValue(value));
            }
        }

        #endregion
        
        internal void SetMonitor(EMonitorBase monitor)
        {
            // A null monitor is written as handle 0.
            int monitorHandle = 0;
            if (monitor != null)
            {
                monitorHandle = monitor.Handle;
            }
            SetValue(Index_GetSet_Monitor, new EmbValue(monitorHandle));
        }
    }
}
