using System;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Cutoff option: the firmware compares a calculated property with the limit value as chosen by
  /// ActionWhen; after ReqdNrOfDetections detections it runs its OnAction children. ActionToTake is
  /// kept as the first OnAction child, further OnAction cutoffs are the "additional cutoffs"
  /// checked once this one is met. Each trigger time is written to TimestampBuffer.
  /// </summary>
  [Serializable]
  public class HOptionCutoffOnCalculatedProperty : HOption
  {
    /// <summary>
    /// Number of trigger times kept by the instrument for one run.
    /// </summary>
    private const int TimestampBufferSize = 100;

    private HOption _actionToTake;
    private string _linkableAs;
    private int _reqdNrOfDetections = 1;
    private readonly HDoubleBufferParameter _timestampBuffer = new HDoubleBufferParameter(TimestampBufferSize, false);

    public HOptionCutoffOnCalculatedProperty()
      : base(typeof (HOptionCutoffOnCalculatedProperty).Name)
    {
      this.ViewDataID = typeof (HOptionCutoffOnCalculatedProperty).Name;
      // Add order fixes the indices: 0 property, 1 comparison, 2 limit. The limit is the
      // linkable parameter, which callers reach as CommandParameters13[2] or by its name.
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.CalculatedProperty, "CalculatedProperty", (HParameter) new HObjectParameter((HObjectBase) null)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.ActionWhen, "ActionWhen", (HParameter) new HLongParameter((int) ActionConfiguration.ValueGreaterThenCheckValue)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.Limit, "LimitValue", (HParameter) new HDoubleParameter(0.0)));
      this.CommandParameters13.SetParent((HObjectBase) this);
    }

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return (EObjectBase) new ECutoffCalcProperty(fcl);
    }

    /// <summary>
    /// The timestamp buffer gets its embedded object before the base call, so its handle exists
    /// when SyncHostToEmbedded passes it on.
    /// </summary>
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
      this.ECutoffCalcProperty.ReqdNrOfDetections = this._reqdNrOfDetections;
      this.ECutoffCalcProperty.TimestampBuffer = this._timestampBuffer.Handle;
      base.SyncHostToEmbedded();
    }

    public override void SyncEmbeddedToHost()
    {
      this._timestampBuffer.SyncEmbeddedToHost();
      base.SyncEmbeddedToHost();
    }

    public ECutoffCalcProperty ECutoffCalcProperty
    {
      get
      {
        return this.EmbeddedOptionBase as ECutoffCalcProperty;
      }
    }

    /// <summary>The calculated property that is compared with the limit.</summary>
    [Description("The calculated property that is compared with the limit.")]
    [Category("Configuration")]
    public HCalcProperty CalculatedProperty
    {
      get
      {
        return this.CommandParameters13[0].Value as HCalcProperty;
      }
      set
      {
        this.CommandParameters13[0].Value = (object) value;
      }
    }

    /// <summary>How the property is compared with the limit.</summary>
    [Description("How the property is compared with the limit.")]
    [Category("Configuration")]
    public ActionConfiguration ActionWhen
    {
      get
      {
        return (ActionConfiguration) this.CommandParameters13[1].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[1].Value = (object) (int) value;
      }
    }

    /// <summary>The limit the property is compared with.</summary>
    [Description("The limit the property is compared with.")]
    [Category("Configuration")]
    public double LimitValue
    {
      get
      {
        return this.CommandParameters13[2].ValueAsDouble;
      }
      set
      {
        this.CommandParameters13[2].Value = (object) value;
      }
    }

    /// <summary>Number of detections before the cutoff takes action.</summary>
    [Description("Number of detections before the cutoff takes action.")]
    [Category("Configuration")]
    public int ReqdNrOfDetections
    {
      get
      {
        if (this.IsConnected)
          this._reqdNrOfDetections = this.ECutoffCalcProperty.ReqdNrOfDetections;
        return this._reqdNrOfDetections;
      }
      set
      {
        this._reqdNrOfDetections = value;
        if (this.IsConnected)
          this.ECutoffCalcProperty.ReqdNrOfDetections = value;
      }
    }

    /// <summary>
    /// Name under which the limit can be linked to and selected from other commands; empty when
    /// the limit is not linkable.
    /// </summary>
    [Description("Name under which the limit can be linked.")]
    public string LinkableAs
    {
      get
      {
        return this._linkableAs;
      }
      set
      {
        this._linkableAs = value;
      }
    }

    /// <summary>
    /// The option run when the cutoff is met; it is held as the first OnAction child, so
    /// replacing it removes the previous action from OnAction.
    /// </summary>
    [Browsable(false)]
    public HOption ActionToTake
    {
      get
      {
        return this._actionToTake;
      }
      set
      {
        if (this._actionToTake != null && this.OnAction.Contains(this._actionToTake))
          this.OnAction.Remove(this._actionToTake);
        this._actionToTake = value;
        if (value != null)
          this.OnAction.Insert(0, value);
      }
    }

    /// <summary>
    /// Times (s) at which the cutoff took action; unused entries are 0.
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
      public const string CalculatedProperty = "Calculated property";
      public const string ActionWhen = "Action when";
      public const string Limit = "Limit";
    }

    /// <summary>
    /// Mirrors the CommandParameters13 order; reordering either one alone breaks the property
    /// getters.
    /// </summary>
    private enum ParameterIndices
    {
      CalculatedProperty,
      ActionWhen,
      Limit
    }

    public override string ToString()
    {
      return Properties.Resource.Option_CutOff;
    }

    /// <summary>
    /// Links the limit of every cutoff in newOption to the limit of the cutoff in oldOption that
    /// is linkable under the same name, keeping the new limit value. Cutoffs without a
    /// LinkableAs, or without a counterpart, are left alone.
    /// </summary>
    public static void CopyParameters(HOption oldOption, HOption newOption)
    {
      if (oldOption == null || newOption == null || oldOption == newOption)
        return;
      var oldNewJoined = oldOption.Find<HOptionCutoffOnCalculatedProperty>()
        .Where(oldCutoff => !string.IsNullOrEmpty(oldCutoff.LinkableAs))
        .Join(newOption.Find<HOptionCutoffOnCalculatedProperty>(), oldCutoff => oldCutoff.LinkableAs, newCutoff => newCutoff.LinkableAs,
          (oldCutoff, newCutoff) => new { OldCutoff = oldCutoff, NewCutoff = newCutoff });
      foreach (var pair in oldNewJoined)
      {
        if (pair.OldCutoff == pair.NewCutoff)
          continue;
        var value = pair.NewCutoff.CommandParameters13[ParameterNames.Limit].Value;
        pair.NewCutoff.CommandParameters13[ParameterNames.Limit].LinkTo(pair.OldCutoff.CommandParameters13[ParameterNames.Limit]);
        pair.NewCutoff.CommandParameters13[ParameterNames.Limit].Value = value;
      }
    }
  }
}
