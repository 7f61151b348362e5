/*
 * Sets up a normal-pulse measurement on an electrochemical interface: it adds base-value and
 * pulse-time parameters to the command and creates two pulses through AddPulse with the formats
 * "normpulse0.{0}" and "normpulse1.{0}". Value-changed handlers on the command parameters copy
 * base value, interval time, start value, step and pulse time into the matching pulse objects, so
 * those pulses follow the parameters rather than being set directly. The handlers are attached
 * before the defaults are assigned, so the defaults reach the pulses. After deserialization the
 * base-value parameter is made a setpoint parameter and the handlers are attached again. The class
 * also provides a simulator and lists the parameters that may change while running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Utils;

using LanvaVan.Utils.Sequencer;

using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Simulation;
using System.Collections;



namespace LanvaVan.Renteria.PulseMeasurement
{
  [Serializable()]
  public class NormalPulse : PulseMeasurement, ISimulatable , IRealtimeParameterUpdates
  {
    /// <summary>
    /// With no argument, the main electrochemical interface of the default instance is used.
    /// </summary>
    public NormalPulse()
      :
      this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
    {
    }

    public NormalPulse(HEI ei)
      :
      base(ei)
    {
            CommandParameters13.Add(new CommandHParameter("Base value", "BaseValue", new HSetpointParameter(0), "V"));
            CommandParameters13.Add(new LanvaVan.Utils.Sequencer.CommandParameter("Pulse time", "PulseTime", new ParameterObject(0d), "V"));
            CommandParameters13.SetParent(this);

      HVAPulseBase pulse = this.AddPulse("normpulse0.{0}");
      HVAPulseBase stopPulse = this.StopPulse = this.AddPulse("normpulse1.{0}");
            // This parameter is created by the first pulse's buffering, named with its
            // "normpulse0." format, and is marked as not a buffered signal type.
            CommandParameters13["Calcnormpulse0.SetpointApplied"].ParameterType = ParameterType.None;
      pulse.Step = 0;
      pulse.DefaultParameterType = ParameterType.None;
      stopPulse.DefaultParameterType = ParameterType.Signal;

      // Handlers must be attached before the defaults below, otherwise setting these values would
      // not reach the pulses.
      SubscribeToParameterChangeEvents();
      //Default instrument values
      this.IntervalTime = 0.5;
      this.BaseValue = 0;
      this.StartValue = -1.2;
      this.StopValue = 0.05;
      this.StepValue = 0.005;
      this.PulseTime = 0.07;
      // OnValuesChanged is called once after all defaults are in place.
      this.OnValuesChanged();

    }

    HVAPulseBase Pulse
    {
      // Pulse is the second entry of Pulses; start value, step and pulse time are routed to it.
      get { return (HVAPulseBase)this.Pulses[1]; }
    }

    [Category("aPulse measurement")]
    public double BaseValue
    {
      get { return CommandParameters13["Base value"].ValueAsDouble; }
      set { CommandParameters13["Base value"].Value = value; }
    }

    [Category("aPulse measurement")]
    internal SetpointReference BaseValueReference
    {
      // Both accessors assume the base value is a CommandHParameter holding an HSetpointParameter,
      // which the constructor and OnDeserialization set up.
      get { return ((HSetpointParameter)((CommandHParameter)CommandParameters13["Base value"]).HParameter).RelativeTo; }
      set { ((HSetpointParameter)((CommandHParameter)CommandParameters13["Base value"]).HParameter).RelativeTo = value; }
    }

    [Category("aPulse measurement")]
    public double PulseTime
    {
        get { return CommandParameters13["Pulse time"].ValueAsDouble; }
        set { CommandParameters13["Pulse time"].Value = value; }
    }

    void NormalPulse_BaseValueChanged(object sender, ValueChangeEventArgs e)
    {
      this.OnBaseValueChanged(Convert.ToDouble(e.Value));
    }

    protected virtual void OnBaseValueChanged(double value)
    {
      // The base pulse takes both the value and its setpoint reference from the base-value
      // parameter.
      this.BasePulse.StartValue = this.BaseValue;
      this.BasePulse.StartValueReference = this.BaseValueReference;
    }

    void PulseTime_ValueChanged(object sender, ValueChangeEventArgs e)
    {
      this.OnPulseTimeValueChanged(Convert.ToDouble(e.Value));
    }

    protected virtual void OnPulseTimeValueChanged(double value)
    {
      // The pulse time becomes the interval of Pulse, which runs through that pulse's timing
      // recalculation.
      this.Pulse.IntervalTime = value;
    }

    void IntervalTime_ValueChanged(object sender, ValueChangeEventArgs e)
    {
            this.BasePulse.IntervalTime = this.IntervalTime;
    }
    void StartValue_ValueChanged(object sender, ValueChangeEventArgs e)
    {
      this.Pulse.StartValue = this.StartValue;
      this.Pulse.StartValueReference = this.StartValueReference;
    }

    void StepValue_ValueChanged(object sender, ValueChangeEventArgs e)
    {
      this.Pulse.Step = this.StepValue;
    }

    private void SubscribeToParameterChangeEvents()
    {
            CommandParameters13[ParameterNames.BaseValue].ValueChanged += new ValueChangeEventHandler(NormalPulse_BaseValueChanged);
            CommandParameters13[ParameterNames.PulseTime].ValueChanged += new ValueChangeEventHandler(PulseTime_ValueChanged);
            CommandParameters13["Interval time"].ValueChanged += new ValueChangeEventHandler(IntervalTime_ValueChanged);
            CommandParameters13["Start value"].ValueChanged += new ValueChangeEventHandler(StartValue_ValueChanged);
            CommandParameters13["Step"].ValueChanged += new ValueChangeEventHandler(StepValue_ValueChanged);
    }

    public override void OnDeserialization(object sender)
    {
      base.OnDeserialization(sender);

      //Alter , insert a commandHParamater to the old binair files
            if (!(CommandParameters13[ParameterNames.BaseValue] is CommandHParameter))
            {
                ICommandParameter cp = CommandParameters13[ParameterNames.BaseValue];
                CommandParameters13.Remove(cp);
                // The replacement is linked to the old parameter; ReplaceDoubleParameter on the
                // next line then turns its HDoubleParameter into a setpoint parameter.
                CommandParameters13.Add(new CommandHParameter("Base value", "BaseValue", new HDoubleParameter(0), "V"));
                CommandParameters13[ParameterNames.BaseValue].Parent = this;
                CommandParameters13[ParameterNames.BaseValue].LinkTo(cp);
            }
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.BaseValue]);


      // Handlers are attached again here because the constructor, which attaches them, does not
      // run on deserialization.
      SubscribeToParameterChangeEvents();
    }

    /// <summary>
    /// Get simulator implementation for normal pulse
    /// </summary>
    /// <returns></returns>
    public SimulatorBase GetSimulator()
    {
      return new SimNormalPulse(this);
    }

    /// <summary>
    /// Get all controllable parameters.
    /// Used to update them on the instrument in the same instant,
    /// or in the case of hold at the signal level (DAC values)
    /// </summary>
    /// <returns></returns>
    public IEnumerable<ICommandParameter> GetRealtimeParameters()
    {
          // The sequence is lazy, and Start value is not part of it.
          yield return CommandParameters13["Stop value"];
          yield return CommandParameters13["Step"];
          yield return CommandParameters13["Base value"];
          yield return CommandParameters13["Pulse time"];
          yield return CommandParameters13["Interval time"];
    }

    /// <summary>
    /// Determine if a hold between applied setpoitns is required.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns> When IntervalTime is changed, return true otherwise false </returns>
    public bool RequiresHold(ICommandParameter parameter)
    {
      // Exact, case-sensitive comparison with "Interval time"; any other parameter returns false.
      return parameter.Name == "Interval time";
    }

    /// <summary>
    /// Constants for two parameter names; they must match the literal names used when the
    /// parameters are created in the constructor.
    /// </summary>
    public class ParameterNames
    {
        public const string BaseValue = "Base value";
        public const string PulseTime = "Pulse time";
    }
  }
}
