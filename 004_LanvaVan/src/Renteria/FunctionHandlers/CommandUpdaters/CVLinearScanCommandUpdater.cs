using System;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers.CommandUpdaters
{
    /// <summary>
    /// Performing updates for the <see cref="CVLinearScan"/> and with derived classes <see cref="CVLinearScanAdcHs"/>
    /// It will determine <see cref="CVLinearScan.StopCrossCounter"/> if available in the subscribedParameters of OnUpdate();
    /// </summary>
    internal class CVLinearScanCommandUpdater : CommandUpdater
    {
        public CVLinearScanCommandUpdater(FunctionHandler fh, double polltime)
            : base(fh, polltime)
        {
        }

        CVLinearScan CVLinearScan
        {
            get
            {
                return _functionHandler as CVLinearScan;
            }
        }

        // We need to reset the StopCrossCounter if the user want to run a
        // LinearScan multiple times using the CommandLoop.
        // Note: This loop will call Reset internaly.
        public override void Reset()
        {
            // Reset only required if the updater has started the updater. 			
            if (_subscribedParameters.Contains(CVLinearScan.ParameterNames.StopCrossCounter))
                CVLinearScan.StopCrossCounter = 0;
            // The base reset runs after the counter is cleared.
            base.Reset();
        }

        protected override void OnUpdate()
        {
            foreach (var chp in _subscribedParameters.CommandParameters<CommandHParameter>())
            {
                chp.UpdateIfSubscribed();
            }

            if (_subscribedParameters.Contains(CVLinearScan.ParameterNames.StopCrossCounter))
            {
                ushort nrOfCrossReq = CVLinearScan.NumberOfStopCrossings;
                ushort nrOfCross = 0;

                // Crossings done equals the crossings requested minus the remaining count read
                // from the monitor, which is vertices or zero crossings depending on the
                // termination mode.
                if (CVLinearScan.HScangen.IsConnected)
                {
                    int nrOfTicksRemaining = 0;
                    if (CVLinearScan.StopOnStartValueOrVertex == Scangen250.TerminationMode.LastVertex)
                    {
                        nrOfTicksRemaining = ((MonitorScangen)CVLinearScan.Monitor).NrVerticesRemaining;
                        // If more remain than were requested, the ushort cast wraps to a large
                        // value, and the check below then skips the update.
                        nrOfCross = (ushort)(nrOfCrossReq - nrOfTicksRemaining);
                    }
                    else
                    {
                        nrOfTicksRemaining = ((MonitorScangen)CVLinearScan.Monitor).NrZeroCrossingsRemaining;
                        nrOfCross = (ushort)(nrOfCrossReq - nrOfTicksRemaining);
                    }
                    // The counter is written only when it changes, which avoids needless change
                    // notifications on each 50 ms poll.
                    if (nrOfCross <= nrOfCrossReq && CVLinearScan.StopCrossCounter != nrOfCross)
                    {
                        CVLinearScan.StopCrossCounter = nrOfCross;
                    }
                }
            }

            // The update event fires on every poll, even when the generator is disconnected.
            FireUpdateEvent(false);
        }
    }
}
