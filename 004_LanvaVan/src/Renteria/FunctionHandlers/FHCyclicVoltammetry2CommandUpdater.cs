/*
 * Adapts command updating for the cyclic voltammetry handler: a reset empties the collected
 * SetpointApplied array before the base reset, and the SetpointApplied parameter gets a calculated
 * host buffer instead of the default one.
 */
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Utils.Sequencer;
using System.Collections.Generic;
using System;

namespace LanvaVan.Renteria.FunctionHandlers
{
    internal class FHCyclicVoltammetry2CommandUpdater : CommandUpdater
    {
        public FHCyclicVoltammetry2CommandUpdater(FunctionHandler fh, double polltime) : base(fh, polltime)
        {
        }

        public override void Reset()
        {
            // The array is cleared only when SetpointApplied is subscribed and is a
            // CommandParameterDataArray.
            if (_subscribedParameters.Contains(SystemSignal.SetpointApplied.ToString()))
            {
                CommandParameterDataArray cp = _subscribedParameters[SystemSignal.SetpointApplied.ToString()] as CommandParameterDataArray;
                if (cp != null)
                {
                    (cp.Value as IList<double>).Clear();
                }
            }
            base.Reset();
        }

        protected override void CreateOnlineReadHostBuffer(CommandParameterDataArray cp)
        {
            // The check adds at most one calculated buffer; other parameters, or a repeat, use the
            // base buffer.
            if (cp == FHCyclicVoltammetry2.CommandParameters13[SystemSignal.SetpointApplied.ToString()] && ! ContainsCalculatedHostBuffer(FHCyclicVoltammetry2.CalculatedSetpointBuffer))
            {
                OnLineReadHostBuffers.Add(new OnLineReadCalculatedHostBuffer(FHCyclicVoltammetry2.CalculatedSetpointBuffer, cp));
            } 
            else base.CreateOnlineReadHostBuffer(cp);
        }

		private FHCyclicVoltammetry2 FHCyclicVoltammetry2
		{
			get { return _functionHandler as FHCyclicVoltammetry2; }
		}
    }
} 
