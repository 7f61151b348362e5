/*
 * Sets up a three-pulse differential measurement whose settings are command parameters looked up
 * by display name. ValueChanged handlers copy each setting into the pulse objects. The base pulse
 * holds Base value and never steps. Pulses 1 and 2 both start at Start value and step by Step, and
 * pulse 2 sits Pulse 2 value above pulse 1. Two difference pulses are built from pulses 1 and 0
 * and from pulses 2 and 1. The handlers are subscribed before any property is assigned and again
 * after deserialization, so every assignment reaches the pulses.
 */
using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Parameters;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria.PulseMeasurement
{
	[Serializable]
	public class DifferentialNormalPulse : PulseMeasurement, LanvaVan.Utils.Sequencer.Simulation.ISimulatable, Utils.Sequencer.IRealtimeParameterUpdates
	{
		public DifferentialNormalPulse() : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface()) { }

		public DifferentialNormalPulse(HEI ei) : base(ei)
		{
			// Base value is wrapped as a CommandHParameter around an HSetpointParameter so that
			// BaseValueReference can reach its RelativeTo. The other three settings are plain
			// parameters.
			CommandParameters13.Add(new CommandHParameter(@"Base value", @"BaseValue", new LanvaVan.Renteria.Parameters.HSetpointParameter(0.0), @"V"));
			CommandParameters13.Add(new CommandParameter(@"Pulse 1 time", @"Pulse1Time", new ParameterObject(0.0), @"s"));
			CommandParameters13.Add(new CommandParameter(@"Pulse 2 value", @"Pulse2Value", new ParameterObject(0.0), @"V"));
			CommandParameters13.Add(new CommandParameter(@"Pulse 2 time", @"Pulse2Time", new ParameterObject(0.0), @"s"));
			CommandParameters13.SetParent(this);

			var pulse0 = AddPulse(@"dnpvpulse0.{0}");
			var pulse1 = StopPulse = AddPulse(@"dnpvpulse1.{0}");
			var pulse2 = AddPulse(@"dnpvpulse2.{0}");
			var diffpulse0 = AddDiffPulse(@"dnpvdiffpulse0.{0}", pulse1, pulse0);
			var diffpulse1 = AddDiffPulse(@"dnpvdiffpulse1.{0}", pulse2, pulse1);
			// These SetpointApplied entries are first looked up here, after the AddPulse calls, so
			// these lines must stay below them.
			CommandParameters13[@"Calcdnpvpulse0.SetpointApplied"].ParameterType = ParameterType.None;
			CommandParameters13[@"Calcdnpvpulse2.SetpointApplied"].ParameterType = ParameterType.None;

			// Only pulse 1 is a signal by default; pulse 2 and difference pulse 1 expose just the
			// current as a signal.
			pulse0.DefaultParameterType = ParameterType.None;
			pulse1.FormatRename = "dnpvpulse1.{0}";
			pulse1.DefaultParameterType = ParameterType.Signal;
			pulse2.DefaultParameterType = ParameterType.None;
			pulse2.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);
			diffpulse0.DefaultParameterType = ParameterType.None;
			diffpulse1.DefaultParameterType = ParameterType.None;
			diffpulse1.ParameterTypes.Add(SystemSignal.Current.ToString(), ParameterType.Signal);

			// Subscribed before the defaults below, so each assignment runs its handler and pushes
			// the value into the pulses.
			SubscribeToParameterChangeEvents();

			// The base pulse is fixed at zero step; the Step handler updates only pulses 1 and 2.
			pulse0.Step = 0;
			BaseValue = 0;

			IntervalTime = 0.5; // s
			// Start value is set before Pulse 2 value, so pulse 2 first starts at -1.2 + 0. Once
			// the Pulse 2 value handler runs, it starts at -1.2 + 0.025 = -1.175.
			StartValue = -1.2; // V 
			StopValue = 0.05; // V 	
			StepValue = 0.005; // V 
			Pulse1Time = 0.025; // s
			Pulse2Time = 0.025; // s
			Pulse2Value = 0.025; // V 

			OnValuesChanged();
		}

		/// <summary>
		/// Pulses[1].
		/// </summary>
		private HVAPulseBase Pulse1 { get { return (HVAPulseBase)Pulses[1]; } }
		/// <summary>
		/// Pulses[2].
		/// </summary>
		private HVAPulseBase Pulse2 { get { return (HVAPulseBase)Pulses[2]; } }

		#region parameters
		[Category(@"aPulse measurement")]
		public double BaseValue { get { return (double)CommandParameters13[@"Base value"].ValueAsDouble; } set { CommandParameters13[@"Base value"].Value = value; } }
		[Category(@"aPulse measurement")]
		internal SetpointReference BaseValueReference
		{
			// Both accessors cast Base value to CommandHParameter and its HParameter to
			// HSetpointParameter. They throw InvalidCastException if the parameter has another
			// form, which is why OnDeserialization swaps it.
			get { return ((LanvaVan.Renteria.Parameters.HSetpointParameter)((CommandHParameter)CommandParameters13[@"Base value"]).HParameter).RelativeTo; }
			set { ((LanvaVan.Renteria.Parameters.HSetpointParameter)((CommandHParameter)CommandParameters13[@"Base value"]).HParameter).RelativeTo = value; }
		}
		[Category(@"aPulse measurement")]
		public double Pulse1Time { get { return (double)CommandParameters13[@"Pulse 1 time"].ValueAsDouble; } set { CommandParameters13[@"Pulse 1 time"].Value = value; } }
		[Category(@"aPulse measurement")]
		public double Pulse2Value { get { return (double)CommandParameters13[@"Pulse 2 value"].ValueAsDouble; } set { CommandParameters13[@"Pulse 2 value"].Value = value; } }
		[Category(@"aPulse measurement")]
		public double Pulse2Time { get { return (double)CommandParameters13[@"Pulse 2 time"].ValueAsDouble; } set { CommandParameters13[@"Pulse 2 time"].Value = value; } }
		#endregion

		private void BaseValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnBaseValueChanged(Convert.ToDouble(e.Value)); }

		/// <summary>
		/// Reads the stored BaseValue and BaseValueReference rather than the argument, so the value
		/// and its reference reach the base pulse together.
		/// </summary>
		protected virtual void OnBaseValueChanged(double value)
		{ BasePulse.StartValue = (double)BaseValue; BasePulse.StartValueReference = BaseValueReference; }

		private void Pulse1Time_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnPulse1TimeValueChanged(Convert.ToDouble(e.Value)); }

		protected virtual void OnPulse1TimeValueChanged(double value)
		{ Pulse1.IntervalTime = value; }

		private void Pulse2ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnPulse2ValueChanged(Convert.ToDouble(e.Value)); }

		/// <summary>
		/// StartValue_ValueChanged applies the same sum, so a change to either setting keeps pulse
		/// 2 at Start value + Pulse 2 value. For example, -1.2 + 0.025 = -1.175.
		/// </summary>
		protected virtual void OnPulse2ValueChanged(double value)
		{ Pulse2.StartValue = (StartValue + value); }

		private void Pulse2Time_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ OnPulse2TimeValueChanged(Convert.ToDouble(e.Value)); }

		protected virtual void OnPulse2TimeValueChanged(double value)
		{ Pulse2.IntervalTime = value; }

		private void StepValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			// Both pulses step by the same amount, so the Pulse 2 value gap between them stays
			// constant across the scan.
			Pulse1.Step = (double)StepValue; Pulse2.Step = (double)StepValue;
		}

		private void StartValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{ Pulse1.StartValue = (double)StartValue; Pulse1.StartValueReference = StartValueReference; Pulse2.StartValue = (double)StartValue + Pulse2Value; Pulse2.StartValueReference = StartValueReference; }

		private void IntervalTime_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			// Only the base pulse takes Interval time; pulses 1 and 2 get their durations from
			// Pulse 1 time and Pulse 2 time.
			BasePulse.IntervalTime = (double)IntervalTime;
		}

		private void SubscribeToParameterChangeEvents()
		{
			CommandParameters13[@"Base value"].ValueChanged += BaseValueChanged;
			CommandParameters13[@"Pulse 1 time"].ValueChanged += Pulse1Time_ValueChanged;
			CommandParameters13[@"Pulse 2 time"].ValueChanged += Pulse2Time_ValueChanged;
			CommandParameters13[@"Pulse 2 value"].ValueChanged += Pulse2ValueChanged;
			CommandParameters13[@"Step"].ValueChanged += StepValue_ValueChanged;
			CommandParameters13[@"Start value"].ValueChanged += StartValue_ValueChanged;
			CommandParameters13[@"Interval time"].ValueChanged += IntervalTime_ValueChanged;
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			
			// A Base value restored as another parameter type is replaced by a new
			// CommandHParameter that is linked to the old object. ReplaceDoubleParameter below
			// runs on both paths.
			if(!(CommandParameters13[@"Base value"] is CommandHParameter))
			{
				var o = CommandParameters13[@"Base value"];
				CommandParameters13.Remove(o);
				CommandParameters13.Add(new CommandHParameter(@"Base value", @"BaseValue", new HDoubleParameter(0.0), @"V"));
				CommandParameters13[@"Base value"].Parent = this;
				CommandParameters13[@"Base value"].LinkTo(o);
			}
			LanvaVan.Renteria.Parameters.HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[@"Base value"]);
			// A replaced Base value is a new object with no subscribers, so all handlers are
			// attached again here.
			SubscribeToParameterChangeEvents();
		}

		public LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
		{
			return new Renteria.Simulation.SimDiffNormalPulse(this);
		}

		/// <summary>
		/// Lists the parameters that may change during a run; Start value is not among them.
		/// Entries are looked up by name only as the caller enumerates.
		/// </summary>
		public IEnumerable<ICommandParameter> GetRealtimeParameters()
		{
			yield return CommandParameters13["Stop value"];
			yield return CommandParameters13["Step"];
			yield return CommandParameters13["Base value"];
			yield return CommandParameters13["Pulse 2 value"];
			yield return CommandParameters13["Pulse 1 time"];
			yield return CommandParameters13["Interval time"];
			yield return CommandParameters13["Pulse 2 time"];
		}

		/// <summary>
		/// Every other realtime parameter returns false.
		/// </summary>
		public bool RequiresHold(ICommandParameter parameter) { return parameter.Name == "Interval time"; }

		/// <summary>
		/// Holds the same strings as the literal indexers above; the class itself uses the
		/// literals, so renaming a parameter means changing both.
		/// </summary>
		public class ParameterNames
		{
			public const string BaseValue = "Base value";
			public const string Pulse1Time = "Pulse 1 time";
			public const string Pulse2Value = "Pulse 2 value";
			public const string Pulse2Time = "Pulse 2 time";
		}
	}
}
