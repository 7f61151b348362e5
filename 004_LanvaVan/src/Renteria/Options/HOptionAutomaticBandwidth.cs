/*
 * Option that carries a highest and a lowest bandwidth as two command parameters and binds to a
 * module's "Bandwidth" get-set value. The constructor sets the defaults, then assigns
 * RenteriaModule, whose setter resolves GetSetBandwidth from the module's descriptor. Find
 * searches an option tree for the instance bound to a given module.
 */
namespace LanvaVan.Renteria.Options
{
  [System.Serializable]
  public class HOptionAutomaticBandwidth : HOption
  {
    public HOptionAutomaticBandwidth(HRenteriaModuleBase renteriaModule)
      : base(typeof (HOptionAutomaticBandwidth).Name)
    {
      this.ViewDataID = typeof (HOptionAutomaticBandwidth).Name;
      // The order must match ParameterIndices: index 0 is the highest limit and index 1 the
      // lowest, as the two properties below read them.
      this.CommandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new LanvaVan.Utils.Sequencer.CommandParameter("HighestBandwidth", "DsgFrequency", (LanvaVan.Utils.Sequencer.IParameter) new LanvaVan.Utils.Sequencer.ParameterObject((object) Bandwidth.UltraHigh_Speed)));
      this.CommandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new LanvaVan.Utils.Sequencer.CommandParameter("LowestBandwidth", "DsgFrequency", (LanvaVan.Utils.Sequencer.IParameter) new LanvaVan.Utils.Sequencer.ParameterObject((object) Bandwidth.High_Stability)));
      this.CommandParameters13.SetParent((HObjectBase) this);
      this.RenteriaModule = renteriaModule;
    }

    /// <summary>Highest allowable bandwidth. (1)</summary>
    [System.ComponentModel.Description("Highest allowable bandwidth. (1)")]
    [System.ComponentModel.Category("Configuration")]
    public Bandwidth HighestBandwidth
    {
      get
      {
        return (Bandwidth) this.CommandParameters13[0].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[0].Value = (object) value;
      }
    }

    /// <summary>Lowest allowable bandwidth. (2)</summary>
    [System.ComponentModel.Description("Lowest allowable bandwidth. (2)")]
    [System.ComponentModel.Category("Configuration")]
    public Bandwidth LowestBandwidth
    {
      get
      {
        return (Bandwidth) this.CommandParameters13[1].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[1].Value = (object) value;
      }
    }

    public class ParameterNames
    {
      public const string HighestBandwidth = "HighestBandwidth";
      public const string LowestBandwidth = "LowestBandwidth";
    }

    private enum ParameterIndices
    {
      HighestBandwidth,
      LowestBandwidth,
    }

    public override HRenteriaModuleBase RenteriaModule
    {
      get
      {
        return this._renteriaModule;
      }
      set
      {
        this._renteriaModule = value;
        this.GetSetBandwidth = (GetSetValue) null;
        IGetSetValueDescriptor getSetValueDescriptor = this.RenteriaModule as IGetSetValueDescriptor;
        // A module that does not implement IGetSetValueDescriptor is rejected with
        // ArgumentException, including when the constructor assigns it.
        if (getSetValueDescriptor == null)
          throw new System.ArgumentException("RenteriaModule should implement IGetSetValueDescriptor");
        ((IGetSetValueDescriptor) value).GetGetSetValueDescriptor();
        this.GetSetBandwidth = getSetValueDescriptor.GetGetSetValueDescriptor().GetSetValues()["Bandwidth"];
      }
    }

    public GetSetValue GetSetBandwidth { get; set; }

    private HRenteriaModuleBase _renteriaModule;

    /// <summary>
    /// Depth-first search. It returns option itself when it is an automatic bandwidth option whose
    /// module equals we; otherwise it returns the first match found recursively through OnAction,
    /// in order. It returns null when option is null or nothing matches. An automatic bandwidth
    /// option bound to another module still has its OnAction searched. Example: root R with
    /// OnAction [A bound to m1, B bound to m2] gives Find(R, m2) = B.
    /// </summary>
    public static HOptionAutomaticBandwidth Find(HOption option, HRenteriaModuleBase we)
    {
      if (option == null)
        return (HOptionAutomaticBandwidth) null;
      if (option is HOptionAutomaticBandwidth && ((HOptionAutomaticBandwidth) (option as HOptionAutomaticBandwidth)).RenteriaModule.Equals((object) we))
        return option as HOptionAutomaticBandwidth;
      foreach (HOption onAction in option.OnAction)
      {
        HOptionAutomaticBandwidth automaticBandwidth;
        if ((automaticBandwidth = HOptionAutomaticBandwidth.Find(onAction, we)) != null)
          return automaticBandwidth;
      }
      return (HOptionAutomaticBandwidth) null;
    }
  }
}
