/*
 * Option holding a highest and a lowest integration time constant and an optional underload count.
 * Setting RenteriaModule also looks up the instrument's "Integrator_0.RawIntegrator" raw property.
 * CreateSubComponents creates embedded objects for the module and that property,
 * SyncHostToEmbedded passes their handles to the EOptionAutomaticIntegrationRC, and
 * ReleaseSubComponents releases both connections again.
 */
namespace LanvaVan.Renteria.Options
{
  [System.Serializable]
  public class HOptionAutomaticIntegrationRC : HOption
  {
    private HRenteriaModuleBase _renteriaModule;
    private HRawProperty _integratorRawProperty =  null;

    public HOptionAutomaticIntegrationRC(HRenteriaModuleBase module)
      : base(typeof (HOptionAutomaticIntegrationRC).Name)
    {
      this.ViewDataID = typeof (HOptionAutomaticIntegrationRC).Name;
      // This order fixes the indices the properties use: 0 for highest, 1 for lowest, 2 for the
      // underload count. The first argument of each parameter matches the strings in
      // ParameterNames.
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter("Highest integration time", "HighestTimeConstant", (HParameter) new HLongParameter(1)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter("Lowest integration time", "LowestTimeConstant", (HParameter) new HLongParameter(4)));
      this._commandParameters13.Add((LanvaVan.Utils.Sequencer.ICommandParameter) new CommandHParameter("Number of underloads", "NrOfUnderloads", (HParameter) new HLongParameter(5), true));
      // Assigned last, because the setter resolves IntegratorRawProperty. The module must already
      // belong to a TheRenteria instance with an instrument, or construction throws.
      this.RenteriaModule = module;
    }

    protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      return (EObjectBase) new EOptionAutomaticIntegrationRC(fcl);
    }

    /// <summary>
    /// The module and the raw property need embedded objects before SyncHostToEmbedded can pass
    /// their handles.
    /// </summary>
    protected override void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      this.RenteriaModule.CreateOrAddRefEmbObject(fcl);      
      this.IntegratorRawProperty.CreateOrAddRefEmbObject(fcl);
      base.CreateSubComponents(fcl);
    }

    /// <summary>
    /// Mirrors CreateSubComponents and drops the connections taken on the module and the raw
    /// property.
    /// </summary>
    protected override void ReleaseSubComponents()
    {
      this.RenteriaModule.ReleaseConnection();
      this.IntegratorRawProperty.ReleaseConnection();
      base.ReleaseSubComponents();
    }

    /// <summary>
    /// GetHandle reads the objects created in CreateSubComponents, so this sync must follow
    /// creation.
    /// </summary>
    public override void SyncHostToEmbedded()
    {
      this.EOptionAutomaticIntegrationRC.IntegratorHandle = HObjectBase.GetHandle(this.RenteriaModule);
      this.EOptionAutomaticIntegrationRC.RawPropertyHandle = HObjectBase.GetHandle(this.IntegratorRawProperty);
      base.SyncHostToEmbedded();
    }

    /// <summary>
    /// Null when the embedded option is absent or of another type.
    /// </summary>
    public EOptionAutomaticIntegrationRC EOptionAutomaticIntegrationRC
    {
      get
      {
        return this.EmbeddedOptionBase as EOptionAutomaticIntegrationRC;
      }
    }

    /// <summary>Highest allowable time constant.</summary>
    [System.ComponentModel.Description("Highest allowable time constant.")]
    [System.ComponentModel.Category("Configuration")]
    public I20.IntegrationTimeDef HighestTimeConstant
    {
      get
      {
        return (I20.IntegrationTimeDef) this.CommandParameters13[0].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[0].Value = (object) value;
      }
    }

    /// <summary>Lowest allowable time constant.</summary>
    [System.ComponentModel.Description("Lowest allowable time constant.")]
    [System.ComponentModel.Category("Configuration")]
    public I20.IntegrationTimeDef LowestTimeConstant
    {
      get
      {
        return (I20.IntegrationTimeDef) this.CommandParameters13[1].ValueAsInt;
      }
      set
      {
        this.CommandParameters13[1].Value = (object) value;
      }
    }

    [System.ComponentModel.Description("Number of underloads before switching time constant (optional).")]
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
      public const string HighestTimeConstant = "Highest integration time";
      public const string LowestTimeConstant = "Lowest integration time";
      public const string NrOfUnderloads = "Number of underloads";
    }

    private enum ParameterIndices
    {
      HighestTimeConstant,
      LowestTimeConstant,
      NrOfUnderloads
    }

    /// <summary>
    /// Changing the module always resolves IntegratorRawProperty again, so the two stay in step.
    /// </summary>
    public override HRenteriaModuleBase RenteriaModule
    {
      get
      {
        return this._renteriaModule;
      }
      set
      {
          this._renteriaModule = value;
          IntegratorRawProperty = FindRawIntegratorProperty(RenteriaModule);
      }
    }


    public HRawProperty IntegratorRawProperty
    {
      get
      {
        return _integratorRawProperty;
      }
      set
      {
        _integratorRawProperty = value;
      }
    }

    /// <summary>
    /// Walks from the TheRenteria instance to its instrument, signals and raw properties, throwing
    /// NullReferenceException with the module in the message at the first missing link. The
    /// property is then looked up by the fixed name "Integrator_0.RawIntegrator".
    /// </summary>
    HRawProperty FindRawIntegratorProperty(HRenteriaModuleBase module)
    {
      TheRenteria instance = TheRenteria.FindInstance(module);
      Instrument instrument = (instance != null ? instance.GetInstrument() : (Instrument)null);
      if (instrument == null)
        throw new System.NullReferenceException("Instrument == null. module = " + (object)module);
      Signals signals = instrument.Signals;
      if (signals == null)
        throw new  System.NullReferenceException("signals == null. module = " + (object)module);
      HRawPropertyCollection rawPropertyCollection = signals.RawProperties;
      if (rawPropertyCollection == null)
        throw new System.NullReferenceException("CalcProperties == null. module = " + (object)module);
      return rawPropertyCollection.FindProperty("Integrator_0.RawIntegrator");
    }
  }
}
