/*
 * Sets up a two-pulse differential measurement. The base pulse and the second pulse both start
 * from Start value and step by Step, with the second pulse Pulse value above the base, and a
 * difference pulse is built from the two. Settings reach the pulse objects only through
 * ValueChanged handlers. These are subscribed before the defaults are assigned and again after
 * deserialization. Changing Interval time during a run also refreshes the sampler times.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.PulseMeasurement
{
	[Serializable]
	public class DifferentialPulse : PulseMeasurement, LanvaVan.Utils.Sequencer.Simulation.ISimulatable, Utils.Sequencer.IRealtimeParameterUpdates
	{
		public DifferentialPulse() : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface()) { }

		public DifferentialPulse(HEI ei) : base(ei)
		{
			CommandParameters13.Add(new CommandParameter(@"Pulse value", @"PulseValue", new ParameterObject(0.0), @"V"));
			CommandParameters13.Add(new CommandParameter(@"Pulse time", @"PulseTime", new ParameterObject(0.0), @"S"));
			CommandParameters13.SetParent(this);

			// The first pulse is both the stop pulse and the only signal by default; the second
			// pulse and the difference pulse expose only their current.
			var pulse0 = StopPulse = AddPulse(@"dpvpulse0.{0}");
			var pulse1 = AddPulse(@"dpvpulse1.{0}");
			var diffPulse = AddDiffPulse(@"dpvdiffpulse0.{0}", pulse1, pulse0);
			// This entry is looked up only after the AddPulse calls above, so the line must stay
			// below them.
			CommandParameters13[@"Calcdpvpulse1.SetpointApplied"].ParameterType = ParameterType.None;

			pulse0.DefaultParameterType = ParameterType.Signal;
			pulse1.DefaultParameterType = ParameterType.None;
			pulse1.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);
			diffPulse.DefaultParameterType = ParameterType.None;
			diffPulse.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);

			// Subscribed before the defaults so that each assignment below pushes its value into
			// the pulses.
			SubscribeToParameterChangeEvents();

			IntervalTime = 0.5; // s
			PulseTime = 0.05; // s
			StepValue = 0.005; // V 
			// StartValue is assigned before PulseValue, so the pulse first starts at -1.2 + 0.
			// Once its handler runs, it starts at -1.2 + 0.025 = -1.175.
			StartValue = -1.2; // V 
			StopValue = 0.05; // V 	
			PulseValue = 0.025; // V 

			OnValuesChanged();
		}

		private HVAPulseBase Pulse { get { return (HVAPulseBase)Pulses[1]; } }

		#region parameters
		[Category(@"aPulse measurement")]
		public double PulseValue { get { return (double)CommandParameters13[@"Pulse value"].ValueAsDouble; } set { CommandParameters13[@"Pulse value"].Value = value; } }
		[Category(@"aPulse measurement")]
		public double PulseTime { get { return (double)CommandParameters13[@"Pulse time"].ValueAsDouble; } set { CommandParameters13[@"Pulse time"].Value = value; } }
		#endregion

		private void PulseValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnPulseValueChanged(Convert.ToDouble(e.Value)); }

		/// <summary>
		/// StartValue_ValueChanged applies the same sum, so the pulse stays Pulse value above Start
		/// value whichever of the two changes.
		/// </summary>
		protected virtual void OnPulseValueChanged(double value)
		{ Pulse.StartValue = (StartValue + value); }

		private void PulseTime_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnPulseTimeValueChanged(Convert.ToDouble(e.Value)); }

		protected virtual void OnPulseTimeValueChanged(double value)
		{ Pulse.IntervalTime = value; }

		private void StepValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			// Both pulses step equally, keeping the Pulse value gap constant across the scan.
			BasePulse.Step = (double)StepValue;
			Pulse.Step = (double)StepValue;
		}

		private void IntervalTime_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.IntervalTime = (double)IntervalTime;
			// During a run the new interval is also applied to the sampler times; RequiresHold
			// returns true for this parameter.
			if (CommandState == Utils.Sequencer.CommandState.Running)
			{
				ReflectToNewSamplerTimes();
			}
		}

		private void StartValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.StartValue = (double)StartValue;
			BasePulse.StartValueReference = StartValueReference;
			Pulse.StartValue = (double)StartValue + PulseValue;
			Pulse.StartValueReference = StartValueReference;
		}

		private void SubscribeToParameterChangeEvents()
		{
			CommandParameters13[@"Pulse value"].ValueChanged += PulseValueChanged;
			CommandParameters13[@"Pulse time"].ValueChanged += PulseTime_ValueChanged;
			CommandParameters13[@"Step"].ValueChanged += StepValue_ValueChanged;
			CommandParameters13[@"Interval time"].ValueChanged += IntervalTime_ValueChanged;
			CommandParameters13[@"Start value"].ValueChanged += StartValue_ValueChanged;
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			// Only the handlers are restored here; no parameter is rebuilt.
			SubscribeToParameterChangeEvents();
		}

		public LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
		{
			return new Renteria.Simulation.SimDifferentialPulse(this);
		}

		/// <summary>
		/// Lists the parameters that may change during a run; Start value is excluded. Each entry
		/// is looked up by name as the caller enumerates.
		/// </summary>
		public IEnumerable<ICommandParameter> GetRealtimeParameters()
		{
			yield return CommandParameters13["Stop value"];
			yield return CommandParameters13["Step"];
			yield return CommandParameters13["Pulse value"];
			yield return CommandParameters13["Pulse time"];
			yield return CommandParameters13["Interval time"];
		}

		public bool RequiresHold(ICommandParameter parameter) { return parameter.Name == "Interval time"; }
		public class ParameterNames
		{
			public const string PulseValue = "Pulse value";
			public const string PulseTime = "Pulse time";
		}
	}
}
