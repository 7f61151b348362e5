/*
 * Configures a sampled DC measurement on top of PulseMeasurement. The constructor adds a single
 * stop pulse, marks it as a signal, hooks change handlers on the Start value, Step and Interval
 * time parameters, and then sets defaults that flow through those handlers into BasePulse.
 * Deserialization hooks the handlers again. Stop value, Step and Interval time are offered for
 * realtime updates, and only Interval time needs a hold.
 */
using System;
using System.Collections.Generic;
using static LanvaVan.Renteria.FunctionHandlers.CommandParameterDependancy;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Simulation;

using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.PulseMeasurement;

namespace LanvaVan.Renteria.PulseMeasurement
{
    [Serializable]
    public class SampledDC : PulseMeasurement, ISimulatable, IRealtimeParameterUpdates
    {
        public SampledDC() : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
        {
        }

        public SampledDC(HEI ei)
            : base(ei)
        {
            StopPulse = AddPulse("{0}");
            StopPulse.DefaultParameterType = ParameterType.Signal;
            // Subscribing before the defaults below are set means each default assignment reaches
            // BasePulse through its handler.
            SubscribeToParameterEvents();

            // Defaults are a 0.5 interval, start -1.2, stop 0.05 and step 0.005; this class hooks
            // no handler on Stop value, so StopValue does not touch BasePulse here.
            IntervalTime = 0.5;
            StartValue = -1.2;
            StopValue = 0.05;
            StepValue = 0.005;
        }
		private void StartValue_ValueChanged(object sender, LanvaVan.Utils.ValueChangeEventArgs e)
		{
			// The value and its reference are copied together so BasePulse keeps them paired.
			BasePulse.StartValue = StartValue;
			BasePulse.StartValueReference = StartValueReference;
		}
		private void StepValue_ValueChanged(object sender, LanvaVan.Utils.ValueChangeEventArgs e)
		{
			BasePulse.Step = StepValue;
		}
		private void IntervalTime_ValueChanged(object sender, LanvaVan.Utils.ValueChangeEventArgs e)
		{
			BasePulse.IntervalTime = IntervalTime;
		}
		private void SubscribeToParameterEvents()
        {
			CommandParameters13["Start value"].ValueChanged += new LanvaVan.Utils.ValueChangeEventHandler(StartValue_ValueChanged);
			CommandParameters13["Step"].ValueChanged += new LanvaVan.Utils.ValueChangeEventHandler(StepValue_ValueChanged);
			CommandParameters13["Interval time"].ValueChanged += new LanvaVan.Utils.ValueChangeEventHandler(IntervalTime_ValueChanged);
        }

        public override void OnDeserialization(Object sender)
        {
            // The handlers are attached again after the base restores its state, mirroring the
            // constructor.
            base.OnDeserialization(sender);
            SubscribeToParameterEvents();
        }

        #region ISimulatable Members
		public SimulatorBase GetSimulator()
        {
            return new SimSampledDC(this);
        }
        #endregion
		#region IRealtimeParameterUpdates Members
		public IEnumerable<ICommandParameter> GetRealtimeParameters()
		{
			yield return CommandParameters13["Stop value"];
			yield return CommandParameters13["Step"];
			yield return CommandParameters13["Interval time"];
		}

		public bool RequiresHold(ICommandParameter parameter)
		{
			// Stop value and Step changes are applied without a hold.
			return parameter.Name == "Interval time";
		}
		#endregion
	}
}
