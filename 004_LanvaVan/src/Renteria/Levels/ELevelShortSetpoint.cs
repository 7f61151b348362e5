/*
 * Builds a short setpoint level that is created through the ADK function group and linked by
 * handle to an HEI and an HEISetpoint. The full constructor first creates the object. It then sets
 * the duration, the poll time and both links in that order, all against the new handle.
 */
using System;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Levels;

namespace LanvaVan.Renteria.Levels
{
    public class ELevelShortSetpoint : ELevelShort
    {
        private const int functionIndex_Create = 1;
        private const int ValueIndex_EI = 51;
        private const int ValueIndex_EISetpoint = 52;

        public ELevelShortSetpoint(int handle, FunctionCallLayer fcl)
            : base(handle, fcl)
        {
        }

        /// <summary>
        /// Both times in microseconds: 100 µs duration, 10 µs poll time.
        /// </summary>
        public ELevelShortSetpoint(HEI ei, HEISetpoint eiSetpoint, FunctionCallLayer fcl)
            : this(100, 10, ei, eiSetpoint, fcl)
        {
        }

        public ELevelShortSetpoint(int duration, uint polltime, HEI ei, HEISetpoint eiSetpoint, FunctionCallLayer fcl)
            : this(0, fcl)
        {
            _handle = CreateEmbeddedObject(FGH.ADK.GroupId, FGH.ADK.FunctionId.CreateLevelShortSetpoint);
            // The int duration is in microseconds, so 100 is stored as 0.0001 s.
            Duration = Convert.ToDouble(duration) * 1e-6;
            Polltime_µs = polltime;
            SetEEI(ei);
            SetEEISetpoint(eiSetpoint);
        }

        #region Methods

        public void SetEEI(HEI ei)
        {
            // A disconnected HEI is skipped silently, which leaves slot 51 unwritten instead of
            // raising an error.
            if(!ei.IsConnected)
            {
                return;
            }
            SetValue(ValueIndex_EI, new EmbValue(ei.Handle));
        }

        public void SetEEISetpoint(HEISetpoint sp)
        {
            // Same rule as SetEEI: a disconnected setpoint leaves slot 52 unchanged.
            if (!sp.IsConnected)
            {
                return;
            }
            SetValue(ValueIndex_EISetpoint, new EmbValue(sp.Handle));
        }

        #endregion

        public override string ToString()
        {
            return ("ELevelShortSetpoint");
        }
    }
}
