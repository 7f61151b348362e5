using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Option that lets the instrument switch the current range of one module between
  /// HighestCurrentRange and LowestCurrentRange, on overload or after NrOfUnderloads underloads.
  /// The firmware reads the module's "CurrentRange" and "CheckOverloadUnderload" get/set values
  /// and up to three calculated current properties (one per pulse) by handle.
  /// </summary>
  [Serializable]
  public class HOptionAutomaticCurrentRanging : HOption
  {
    private HRenteriaModuleBase _renteriaModule;

    /// <summary>
    /// One slot per calculated current property handle of EAutomaticCurrentRanging.
    /// </summary>
    private readonly HCalcCurrentProperty[] _calculatedCurrentProperties = new HCalcCurrentProperty[3];

    /// <summary>
    /// Binds to the electrochemical interface of the default instance, when there is one.
    /// </summary>
    public HOptionAutomaticCurrentRanging()
      : this(HOptionAutomaticCurrentRanging.DefaultModule())
    {
    }

    public HOptionAutomaticCurrentRanging(HRenteriaModuleBase renteriaModule)
      : base(typeof (HOptionAutomaticCurrentRanging).Name)
    {
      this.ViewDataID = typeof (HOptionAutomaticCurrentRanging).Name;
      // Add order fixes the indices: 0 highest, 1 lowest, 2 number of underloads, matching
      // ParameterIndices.
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.HighestCurrentRange, "HighestCurrentRange", (HParameter) new HLongParameter((int) CurrentRange.CR07_1A)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.LowestCurrentRange, "LowestCurrentRange", (HParameter) new HLongParameter((int) CurrentRange.CR16_1nA)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter(ParameterNames.NrOfUnderloads, "NrOfUnderloads", (HParameter) new HLongParameter(5), true));
      this.CommandParameters13.SetParent((HObjectBase) this);
      this.RenteriaModule = renteriaModule;
    }

    private static HRenteriaModuleBase DefaultModule()
    {
      TheRenteria instance = TheRenteria.DefaultInstance;
      Instrument instrument = instance != null ? instance.GetInstrument() : (Instrument) null;
      return instrument != null ? (HRenteriaModuleBase) instrument.ElectrochemicalInterface : (HRenteriaModuleBase) null;
    }

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return (EObjectBase) new EAutomaticCurrentRanging(fcl);
    }

    /// <summary>
    /// The get/set values and current properties get embedded objects before the base call, so
    /// their handles exist when SyncHostToEmbedded passes them on.
    /// </summary>
    protected override void CreateSubComponents(FunctionCallLayer fcl)
    {
      if (this.GetSetCurrentRange != null)
        this.GetSetCurrentRange.CreateOrAddRefEmbObject(fcl);
      if (this.GetSetCheckOverloadUnderload != null)
        this.GetSetCheckOverloadUnderload.CreateOrAddRefEmbObject(fcl);
      foreach (HCalcCurrentProperty property in this._calculatedCurrentProperties)
      {
        if (property != null)
          property.CreateOrAddRefEmbObject(fcl);
      }
      base.CreateSubComponents(fcl);
    }

    /// <summary>
    /// Releases the same connections acquired in CreateSubComponents.
    /// </summary>
    protected override void ReleaseSubComponents()
    {
      if (this.GetSetCurrentRange != null)
        this.GetSetCurrentRange.ReleaseConnection();
      if (this.GetSetCheckOverloadUnderload != null)
        this.GetSetCheckOverloadUnderload.ReleaseConnection();
      foreach (HCalcCurrentProperty property in this._calculatedCurrentProperties)
      {
        if (property != null)
          property.ReleaseConnection();
      }
      base.ReleaseSubComponents();
    }

    public override void SyncHostToEmbedded()
    {
      this.EAutomaticCurrentRanging.GetSetCurrentRangeHandle = HObjectBase.GetHandle(this.GetSetCurrentRange);
      this.EAutomaticCurrentRanging.GetSetCheckOverloadUnderloadHandle = HObjectBase.GetHandle(this.GetSetCheckOverloadUnderload);
      this.EAutomaticCurrentRanging.CalculatedPropertyHandle = HObjectBase.GetHandle(this._calculatedCurrentProperties[0]);
      this.EAutomaticCurrentRanging.CalculatedProperty1Handle = HObjectBase.GetHandle(this._calculatedCurrentProperties[1]);
      this.EAutomaticCurrentRanging.CalculatedProperty2Handle = HObjectBase.GetHandle(this._calculatedCurrentProperties[2]);
      base.SyncHostToEmbedded();
    }

    public EAutomaticCurrentRanging EAutomaticCurrentRanging
    {
      get
      {
        return this.EmbeddedOptionBase as EAutomaticCurrentRanging;
      }
    }

    /// <summary>Highest allowable current range.</summary>
    [System.ComponentModel.Description("Highest allowable current range.")]
    [System.ComponentModel.Category("Configuration")]
    public CurrentRange HighestCurrentRange
    {
      get
      {
        return (CurrentRange) this.CommandParameters13[0].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[0].Value = (object) (int) value;
      }
    }

    /// <summary>Lowest allowable current range.</summary>
    [System.ComponentModel.Description("Lowest allowable current range.")]
    [System.ComponentModel.Category("Configuration")]
    public CurrentRange LowestCurrentRange
    {
      get
      {
        return (CurrentRange) this.CommandParameters13[1].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[1].Value = (object) (int) value;
      }
    }

    [System.ComponentModel.Description("Number of underloads before switching current range (optional).")]
    [System.ComponentModel.Category("Parameters - optional")]
    public int NrOfUnderloads
    {
      get
      {
        return this.CommandParameters13[2].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[2].Value = (object) value;
      }
    }

    public class ParameterNames
    {
      public const string HighestCurrentRange = "Highest current range";
      public const string LowestCurrentRange = "Lowest current range";
      public const string NrOfUnderloads = "Number of underloads";
    }

    /// <summary>
    /// Mirrors the CommandParameters13 order; reordering either one alone breaks the property
    /// getters.
    /// </summary>
    private enum ParameterIndices
    {
      HighestCurrentRange,
      LowestCurrentRange,
      NrOfUnderloads
    }

    /// <summary>
    /// The calculated current properties the firmware watches, one slot per pulse.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public IList<HCalcCurrentProperty> CalculatedCurrentProperties
    {
      get
      {
        return this._calculatedCurrentProperties;
      }
    }

    /// <summary>
    /// The first calculated current property.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public HCalcCurrentProperty CalcCurrentProperty
    {
      get
      {
        return this._calculatedCurrentProperties[0];
      }
      set
      {
        this._calculatedCurrentProperties[0] = value;
      }
    }

    [System.ComponentModel.Browsable(false)]
    public GetSetValue GetSetCurrentRange { get; set; }

    [System.ComponentModel.Browsable(false)]
    public GetSetValue GetSetCheckOverloadUnderload { get; set; }

    public override HRenteriaModuleBase RenteriaModule
    {
      get
      {
        return this._renteriaModule;
      }
      set
      {
        this._renteriaModule = value;
        this.GetSetCurrentRange = (GetSetValue) null;
        this.GetSetCheckOverloadUnderload = (GetSetValue) null;
        if (value == null)
          return;
        IGetSetValueDescriptor getSetValueDescriptor = value as IGetSetValueDescriptor;
        if (getSetValueDescriptor == null)
          throw new ArgumentException("RenteriaModule should implement IGetSetValueDescriptor");
        GetSetValues getSetValues = getSetValueDescriptor.GetGetSetValueDescriptor().GetSetValues();
        // Requires the module's descriptor to expose a get/set value keyed "CurrentRange".
        this.GetSetCurrentRange = getSetValues["CurrentRange"];
        if (getSetValues.Contains("CheckOverloadUnderload"))
          this.GetSetCheckOverloadUnderload = getSetValues["CheckOverloadUnderload"];
      }
    }

    public override string ToString()
    {
      return Properties.Resource.Option_AutomaticCurrentRanging;
    }

    /// <summary>
    /// Depth-first search of option and its OnAction children for the first
    /// HOptionAutomaticCurrentRanging bound to module we. Returns null for a null option or when
    /// none matches.
    /// </summary>
    public static HOptionAutomaticCurrentRanging Find(HOption option, HRenteriaModuleBase we)
    {
      if (option == null)
        return (HOptionAutomaticCurrentRanging) null;
      HOptionAutomaticCurrentRanging automaticCurrentRanging = option as HOptionAutomaticCurrentRanging;
      if (automaticCurrentRanging != null && automaticCurrentRanging.RenteriaModule != null && automaticCurrentRanging.RenteriaModule.Equals((object) we))
        return automaticCurrentRanging;
      foreach (HOption onAction in option.OnAction)
      {
        if ((automaticCurrentRanging = HOptionAutomaticCurrentRanging.Find(onAction, we)) != null)
          return automaticCurrentRanging;
      }
      return (HOptionAutomaticCurrentRanging) null;
    }
  }
}
