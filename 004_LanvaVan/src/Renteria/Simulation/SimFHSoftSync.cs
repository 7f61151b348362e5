/*
 * Validates a soft-sync handler. It gives an error for a negative time limit when the limit is in
 * use, and for a group name already seen in the same simulation. Names are tracked in a
 * List<string> kept in simulatorData under "SimFHSoftSync". The list is created by the first
 * soft-sync validation and shared by every later one.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Synchronization;

namespace LanvaVan.Renteria.Simulation
{
    /// <summary>
    /// Simulation behavior class for <see cref="FHSoftSync"/>
    /// </summary>
    public class SimFHSoftSync : SimFHSimulatorBase
    {
        public SimFHSoftSync(Renteria.Synchronization.FHSoftSync fhSoftSync)
            : base(fhSoftSync)
        {
        }

        private LanvaVan.Renteria.Synchronization.FHSoftSync FHSoftSync
        {
            get
            {
                return this.ExecCommand as LanvaVan.Renteria.Synchronization.FHSoftSync;
            }
        }

        /// <inheritdoc />
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // A negative TimeLimit is ignored when UseTimeLimit is false, and zero always passes.
            if (this.FHSoftSync.UseTimeLimit && this.FHSoftSync.TimeLimit < 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringFHSoftSync_NegativeTimeLimit, this.FHSoftSync));
            }

            List<string> softsyncCheckList;

            if (simulatorData.ContainsKey("SimFHSoftSync"))
            {
                softsyncCheckList = simulatorData["SimFHSoftSync"] as List<string>;
            }
            else
            {
                softsyncCheckList = new List<string>();
                simulatorData.Add("SimFHSoftSync", softsyncCheckList);
            }

            // For group names "A", "B", "A", the third gets the error and "A" stays in the list
            // once.
            if (softsyncCheckList.Contains(this.FHSoftSync.GroupName))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringFHSoftSync_GroupName, this.FHSoftSync));
            }
            else
            {
                softsyncCheckList.Add(this.FHSoftSync.GroupName);
            }

            base.Validate(simulatorData, fix);
        }
    }
}
