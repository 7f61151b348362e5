using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Counter option: the firmware counts how often the option is reached (or, with StartOf, each
  /// start of a point) and runs its OnAction children when the count compares with CheckValue as
  /// chosen by ActionWhen; with ResetOnAction the count starts again after each action. Each
  /// action time is written to TimestampBuffer.
  /// </summary>
  [Serializable]
  public class HOptionCounter : HOption
  {
    /// <summary>
    /// Number of action times kept by the instrument for one run.
    /// </summary>
    private const int TimestampBufferSize = 100;

    private readonly HDoubleBufferParameter _timestampBuffer = new HDoubleBufferParameter(TimestampBufferSize, false);

    public HOptionCounter()
      : base(typeof (HOptionCounter).Name)
    {
      this.ViewDataID = typeof (HOptionCounter).Name;
      // Add order fixes the indices: 0 comparison, 1 check value, 2 reset on action (0/1).
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.ActionWhen, "ActionWhen", (HParameter) new HLongParameter((int) ActionConfiguration.ValueEqualsCheckValue)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.CheckValue, "CheckValue", (HParameter) new HLongParameter(1)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.ResetOnAction, "ResetOnAction", (HParameter) new HLongParameter(0)));
      this.CommandParameters13.SetParent((HObjectBase) this);
    }

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return (EObjectBase) new EOptionCounter(fcl);
    }

    protected override void CreateSubComponents(FunctionCallLayer fcl)
    {
      this._timestampBuffer.CreateOrAddRefEmbObject(fcl);
      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      this._timestampBuffer.ReleaseConnection();
      base.ReleaseSubComponents();
    }

    public override void SyncHostToEmbedded()
    {
      this.EOptionCounter.TimestampBuffer = this._timestampBuffer.Handle;
      base.SyncHostToEmbedded();
    }

    public override void SyncEmbeddedToHost()
    {
      this._timestampBuffer.SyncEmbeddedToHost();
      base.SyncEmbeddedToHost();
    }

    public EOptionCounter EOptionCounter
    {
      get
      {
        return this.EmbeddedOptionBase as EOptionCounter;
      }
    }

    /// <summary>How the count is compared with the check value.</summary>
    [Description("How the count is compared with the check value.")]
    [Category("Configuration")]
    public ActionConfiguration ActionWhen
    {
      get
      {
        return (ActionConfiguration) this.CommandParameters13[0].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[0].Value = (object) (int) value;
      }
    }

    /// <summary>The value the count is compared with.</summary>
    [Description("The value the count is compared with.")]
    [Category("Configuration")]
    public int CheckValue
    {
      get
      {
        return this.CommandParameters13[1].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[1].Value = (object) value;
      }
    }

    /// <summary>Whether the count restarts after each action.</summary>
    [Description("Whether the count restarts after each action.")]
    [Category("Configuration")]
    public bool ResetOnAction
    {
      get
      {
        return this.CommandParameters13[2].ValueAsInt != 0;
      }
      set
      {
        this.CommandParameters13[2].Value = (object) (value ? 1 : 0);
      }
    }

    /// <summary>
    /// Times (s) at which the counter took action; unused entries are 0.
    /// </summary>
    [Browsable(false)]
    public HDoubleBufferParameter TimestampBuffer
    {
      get
      {
        return this._timestampBuffer;
      }
    }

    public class ParameterNames
    {
      public const string ActionWhen = "Action when";
      public const string CheckValue = "Check value";
      public const string ResetOnAction = "Reset on action";
    }

    /// <summary>
    /// Mirrors the CommandParameters13 order; reordering either one alone breaks the property
    /// getters.
    /// </summary>
    private enum ParameterIndices
    {
      ActionWhen,
      CheckValue,
      ResetOnAction
    }

    public override string ToString()
    {
      return "Counter";
    }
  }

  /// <summary>
  /// Firmware-side counter option, embedded object type 12; value id 22 holds the handle of the
  /// timestamp buffer, as for ECutoffCalcProperty.
  /// </summary>
  public class EOptionCounter : EmbeddedOptionBase
  {
    private const int ValueIndexTimestampBuffer = 22;

    internal EOptionCounter(FunctionCallLayer fcl)
      : base(fcl)
    {
      this._handle = this.CreateEmbeddedObject(FGH.Options.FunctionId.CreateOptionCounter);
    }

    public int TimestampBuffer
    {
      get
      {
        return this.GetValue(ValueIndexTimestampBuffer).intVal;
      }
      set
      {
        this.SetValue(ValueIndexTimestampBuffer, value);
      }
    }
  }
}
