/*
 * Simulates and validates a command that reads or writes a list of get/set values on the
 * instrument. OnSimulate applies the values to the instrument simulator before the base simulation
 * runs. Validate checks the values, with optional fixing. It then decides whether a write of
 * FutureSetpointContribution on the interface's static setpoint must come before the values. That
 * entry is added to PreGetSetValues when the command changes the interface mode and nothing else
 * touches that setpoint.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHGetSetValues :  SimFHSimulatorBase
    {
        #region Construction

        public SimFHGetSetValues(FHGetSetValues fhGetSetValues)
            : base(fhGetSetValues)
        {
        }
        #endregion
        #region Properties
        private FHGetSetValues FHGetSetValues
        {
            get
            {
                // Null if the handler given to the constructor is not an FHGetSetValues.
                return ExecCommand as FHGetSetValues;
            }
        }
        #endregion
        #region Methods
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            SimulateGetSetValues(GetInstrumentSimulator(simulatorData), FHGetSetValues.GetSetValues);
            base.OnSimulate(simulatorData);
        }
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // `fix` is passed through so the shared validator may correct values itself rather
            // than only report them.
            SimGetSetValues.Validate(FHGetSetValues.GetSetValues, LanvaVan.Properties.Resource.Properties, simulatorData, ExecCommand, fix);

            if (FHGetSetValues.PreGetSetValues != null)
            {
                // Entries added by an earlier Validate call are removed first, so repeated
                // validation never stacks duplicate FutureSetpointContribution writes.
                FHGetSetValues.PreGetSetValues.RemoveAll(gsv => gsv.Name == "FutureSetpointContribution");
            }

            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            HEI hei = instrumentSimulator.Instrument.ElectrochemicalInterface;
            HEISetpoint offsetSetpoint = hei.HEISetpointControl.SetpointStatic;
            if (offsetSetpoint != null)
            {
                // Reference comparison through object finds the Mode value aimed at this exact
                // interface instance.
                GetSetValueMode gsvModeHei = FHGetSetValues.GetSetValues.FirstOrDefault(gsv => (object)gsv.Target == (object)hei && gsv.Name == "Mode") as GetSetValueMode;
                GetSetValue gsvModeHsp = FHGetSetValues.GetSetValues.FirstOrDefault(gsv => (object)gsv.Target == (object)offsetSetpoint && gsv.Name != "FutureSetpointContribution");
                // The extra write is added only when Mode is being set, no other value targets the
                // static setpoint, and the new mode differs from the one the simulator holds.
                if (gsvModeHei != null && gsvModeHsp == null && !instrumentSimulator.GetSetValue_Check<Mode>(hei, "Mode", gsvModeHei.ValueT))
                {
                    if (FHGetSetValues.PreGetSetValues == null)
                    {
                        FHGetSetValues.PreGetSetValues = new List<GetSetValue>();
                    }
                    GetSetValue gsvFSC = offsetSetpoint.GetGetSetValueDescriptor().CreateGetSetValue("FutureSetpointContribution");
                    // Only a write is queued; no read-back of the contribution is requested.
                    gsvFSC.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
                    FHGetSetValues.PreGetSetValues.Add(gsvFSC);
                }
            }

            // Base validation runs after PreGetSetValues is settled.
            base.Validate(simulatorData, fix);
        }
        #endregion
    }
}
