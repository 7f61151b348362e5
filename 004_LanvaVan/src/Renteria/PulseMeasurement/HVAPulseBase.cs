/*
 * Drives a pulse object whose host settings (start value, step, interval and modulation times,
 * sampler, property buffers and a setpoint buffer) mirror an embedded EVAPulse. Each setter stores
 * its value on the host and, only while IsConnected, writes the value or handle to the embedded
 * object; SyncHostToEmbedded pushes everything again by assigning each property to itself.
 * Changing IntervalTime or ModulationTime reconfigures the sampler's averaging times and
 * recomputes the embedded wait time through virtual hooks. SetSampler installs a deep copy of a
 * sampler, temporarily registering its properties so their source links resolve, and then rebuilds
 * the buffered parameters. Deserialization restores fields by reflection and re-aligns calculated
 * properties with registered ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Reflection;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;



namespace LanvaVan.Renteria.PulseMeasurement
{
  [Serializable]
  public class HVAPulseBase : HPulseBase, ISerializable
  {
    /// <summary>
    /// Maps a format key to the parameter type given to a buffered calculated signal whose name
    /// equals that key formatted with FormatRename; filled by callers through the ParameterTypes
    /// getter.
    /// </summary>
    readonly Dictionary<string, ParameterType> _parameterTypes = new Dictionary<string, ParameterType>();
    private double _step;
    private double _intervalTime;
    private double _modulationTime;
    private double _fractionOfPulseToSample;
    private double _waitTimeEmbedded;
    private ParameterType _defaultParameterType;
    private HEISampler _sampler;
    private CalculatedSetpointBuffer _calculatedSetpointBuffer;

    internal HVAPulseBase(IExecCommand command, string formatRename, double value, double step, double pulseTime)
      : base(command, formatRename)
    {
      // Fraction of the interval that sets the averaging window in ConfigureAdmeanTime; it must be
      // set before IntervalTime is assigned below.
      this.FractionOfPulseToSample = 0.25;

      // The start value is a setpoint parameter whose name carries the pulse's rename format, so
      // several pulses on one command keep distinct names.
      ICommandParameter cp = new CommandHParameter(this.Rename("Start value"), "StartValue", new HSetpointParameter(0), "V");
      cp.Parent = command;
      MyCommandParameters.Add(cp);
      // The parameter goes into both the pulse's own list and the command's list; StartValue reads
      // from the command's list and writes to both.
      command.CommandParameters13.Add(cp);


      this.StartValue = value;
      this.Step = step;
      // IntervalTime is set last because its setter configures the sampler and the embedded wait
      // time from the current state.
      this.IntervalTime = pulseTime;
    }

    protected HVAPulseBase(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      SerializationInfoEnumerator infoEnum = info.GetEnumerator();
      while (infoEnum.MoveNext())
      {
        SerializationEntry entry = infoEnum.Current;
        string name = entry.Name.Split('+').Last();
        // Same reflection scheme as the base constructor, but matched against HVAPulseBase's own
        // private fields; the base constructor has already handled its fields from the same
        // entries.
        FieldInfo fi = typeof(HVAPulseBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        if (fi != null)
        {
          fi.SetValue(this, entry.Value);
        }
      }
    }

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return new EVAPulse(fcl);
    }

    protected override void CreateSubComponents(FunctionCallLayer fcl)
    {
      if (this.Sampler != null)
      {
        this.Sampler.CreateOrAddRefEmbObject(fcl);
      }
      // CalculatedSetpointBuffer is dereferenced without a check, so it must be set before the
      // object is connected; the sampler is optional.
      this.CalculatedSetpointBuffer.HWordBufferParameter.CreateOrAddRefEmbObject(fcl);
      PropertyBufferContainer.CreateOrAddRefEmbObject(fcl);
      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      // Release runs in the reverse order of creation, and the base parameters are released last.
      PropertyBufferContainer.ReleaseConnection();
      this.CalculatedSetpointBuffer.HWordBufferParameter.ReleaseConnection();
      if (Sampler != null) { Sampler.ReleaseConnection(); }

      base.ReleaseSubComponents();
    }

    public override void SyncHostToEmbedded()
    {
      // The start-value parameter must exist under its renamed name here, otherwise cp is null.
      CommandHParameter cp = this.FindCommandParameter<CommandHParameter>(Rename("Start value"));
      this.EVaPulse.StartValueParameterHandle = cp.HParameter.Handle;
      // Assigning each property to itself runs its setter, which now that the object is connected
      // writes the value or handle to EVaPulse.
      this.Step = this.Step;
      this.WaitTimeEmbedded = this.WaitTimeEmbedded;
      this.Sampler = this.Sampler;
      this.PropertyBufferContainer = this.PropertyBufferContainer;
      if (this.PropertyBufferContainer != null)
      {
        this.PropertyBufferContainer.SyncHostToEmbedded();
      }
      this.CalculatedSetpointBuffer = this.CalculatedSetpointBuffer;
      base.SyncHostToEmbedded();
    }

    public override void SyncEmbeddedToHost()
    {
      if (this.PropertyBufferContainer != null)
      {
        this.PropertyBufferContainer.SyncEmbeddedToHost();
      }

      base.SyncEmbeddedToHost();
    }

    private int GetHandle(CalculatedSetpointBuffer csb)
    {
      // A missing setpoint buffer is sent to the embedded side as handle 0.
      if (csb == null) return 0;
      return HObjectBase.GetHandle(csb.HWordBufferParameter);
    }
    /// <summary>
    /// Matches on RoleUri rather than reference, so different instances of the same role count as
    /// present.
    /// </summary>
    private bool ContainsPropertyWithRole(List<HProperty> l, HProperty p)
    {
      foreach (HProperty ep in l)
      {
        if (ep.RoleUri.Equals(p.RoleUri)) { return true; }
      }
      return false;
    }
    public void SetSampler(HEISampler rootSampler, int nrofPoints)
    {
      // Clearing removes the old sampler's properties from the buffer container and then rebuilds
      // the buffers for no sampler.
      if (rootSampler == null)
      {
        if (this.Sampler != null)
        {
          this.PropertyBufferContainer.RemoveProperties(this.Sampler.CollectProperties());
        }
        this.Sampler = null;
        this.PropertyBufferContainer.BufferProperties(this.Sampler, nrofPoints);

        return;
      }
      // The deep copy is renamed with FormatRename so its property names belong to this pulse and
      // do not clash with the caller's sampler.
      HEISampler newSampler = rootSampler.CloneDeep();

      HProperty.RenameProperties(newSampler.CollectAllPropertiesInObjectGraph<HProperty>(), FormatRename);
      List<HProperty> oldProperties = new List<HProperty>();
      if (this.Sampler != null)
      {
        oldProperties.AddRange(this.Sampler.CollectAllPropertiesInObjectGraph<HProperty>());
      }
      List<HProperty> newProperties = new List<HProperty>();
      newProperties.AddRange(newSampler.CollectAllPropertiesInObjectGraph<HProperty>());

      List<HProperty> registerNewProperties = new List<HProperty>();

      // Properties of the outgoing sampler that are absent from the global registry are queued so
      // references to them can still be resolved during the clone below.
      foreach (HProperty property in oldProperties)
      {
        if (!TheRenteria.DefaultInstance.ContainsObjectWithRoleUri(property.RoleUri))
        {
          if (!ContainsPropertyWithRole(registerNewProperties, property))
            registerNewProperties.Add(property);
        }
      }
      // New properties whose role was neither in the old sampler nor in the registry are queued
      // once per RoleUri; every new property is marked to resolve from the lookup table.
      foreach (HProperty property in newProperties)
      {
        property.DeserializeFromLookupTable = true;
        if (!ContainsPropertyWithRole(oldProperties, property))
        {
          if (!TheRenteria.DefaultInstance.ContainsObjectWithRoleUri(property.RoleUri))
          {
            if (!ContainsPropertyWithRole(registerNewProperties, property))
              registerNewProperties.Add(property);
          }
        }
      }
      foreach (HProperty property in registerNewProperties)
      {
        property.DeserializeFromLookupTable = true;
        TheRenteria.DefaultInstance.RegisterObject(property);
      }
      // Source links are pointed at the registered instance with the same RoleUri, so after
      // registration a link may point at a property of the old sampler or at one registered
      // elsewhere.
      foreach (HProperty property in registerNewProperties)
      {
        for (int i = 0; i < property.SourceProperties.Count; i++)
        {
          string key = property.SourceProperties[i].RoleUri;
          if (TheRenteria.DefaultInstance.ContainsObjectWithRoleUri(key))
          {
            property.SourceProperties[i] = (HProperty)TheRenteria.DefaultInstance.RegisterTable[key];
          }
        }
      }

      // The clone is taken while the temporary registrations are still in place; right after, they
      // are unregistered and their flag cleared, so the registry is left as it was before the
      // call.
      this.Sampler = newSampler.Clone();
      foreach (HProperty property in registerNewProperties)
      {
        property.DeserializeFromLookupTable = false;
        TheRenteria.DefaultInstance.UnregisterObject(property);
      }

      // Each new buffer parameter backed by a calculated property gets DefaultParameterType unless
      // a ParameterTypes key matches its name; if several keys match, the last one in enumeration
      // wins. Example: with FormatRename "normpulse1.{0}" and key "Current", a property named
      // "normpulse1.Current" gets that entry's type.
      foreach (ICommandParameter cp in this.PropertyBufferContainer.BufferProperties(this.Sampler, nrofPoints))
      {
        HProperty hp = this.PropertyBufferContainer.FindAssosiatedProperty(cp);
        if (hp != null && hp is HCalcProperty)
        {
          cp.ParameterType = this.DefaultParameterType;
          foreach (KeyValuePair<string, ParameterType> parameterTypePair in this.ParameterTypes)
          {
            if (hp.Name.Equals(string.Format(FormatRename, parameterTypePair.Key)))
              cp.ParameterType = parameterTypePair.Value;
          }
        }
      }

      //Het blijkt dat het toevoegen van een AC signaal buffer een berekening
      //nodig is om de wachttijd goed in te stellen , nu is dit huidige hier na het instellen
      //en opnieuw instellen van de correcte wachttijd.
      this.IntervalTime = this.IntervalTime;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      FieldInfo[] fields = typeof(HVAPulseBase).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
      foreach (FieldInfo fi in fields)
      {
        info.AddValue(fi.Name, fi.GetValue(this));
      }
    }

    [OnDeserialized()]
    private void OnDeserialized(StreamingContext context)
    {
      // Runs after the fields are restored: calculated properties are re-aligned with registered
      // ones, and the start-value parameter is replaced in both lists that hold it.
      SyncPropertiesWithLookupTable(this.PropertyBufferContainer, this.Sampler, FormatRename, context);
      HSetpointParameter.ReplaceDoubleParameter(Command.CommandParameters13[Rename("Start value")]);
      HSetpointParameter.ReplaceDoubleParameter(FindCommandParameter<ICommandParameter>(Rename("Start value")));

    }

    internal static void SyncPropertyWithLookupTable(HCalcProperty property)
    {
      // Properties flagged to resolve from the lookup table are left as they are.
      if (!property.DeserializeFromLookupTable)
      {
        string calcRoleUri = "";
        if (property.Name.Contains("Potential")) { calcRoleUri = "Potential"; }
        // "Current" is tested after "Potential", so a name containing both maps to Current.
        if (property.Name.Contains("Current")) { calcRoleUri = "Current"; }
        if (!string.IsNullOrEmpty(calcRoleUri))
        {


          if (property.PropertyProvider != null)
          {
            // Example: a property named "pulse.Current" whose provider has RoleUri "Module1" is
            // matched against the registered object "Module1.CalcCurrent"; with no provider the
            // key is "CalcCurrent".
            calcRoleUri = string.Format("{0}.Calc{1}", property.PropertyProvider.RoleUri, calcRoleUri);
          }
          else
          {
            calcRoleUri = string.Format("Calc{0}", calcRoleUri);
          }
          if (TheRenteria.DefaultInstance.ContainsObjectWithRoleUri(calcRoleUri))
          {
            HCalcProperty calcProperty = TheRenteria.DefaultInstance.FindObjectWithRoleUri(calcRoleUri) as HCalcProperty;
            // Multiplier, offset and, when both sides have a raw property, the channel are copied
            // from the registered calculated property.
            property.Multiplier = calcProperty.Multiplier;
            property.Offset = calcProperty.Offset;
            if (property.HRawProperty != null && calcProperty.HRawProperty != null)
            {
              property.HRawProperty.Channel = calcProperty.HRawProperty.Channel;
            }
          }
        }
      }
    }

    internal static void SyncPropertiesWithLookupTable(HPropertyBufferContainer hpbc, HEISampler sampler, string format, StreamingContext context)
    {

      if (sampler != null)
      {

        List<HProperty> properties = new List<HProperty>(sampler.CollectAllPropertiesInObjectGraph<HProperty>());
        properties.ForEach(delegate(HProperty hp)
        {
          // Every calculated property nested under each sampler property is synced, not only the
          // top-level ones.
          Signals.CollectAllPropertiesInGraph<HCalcProperty>(hp).ForEach(delegate(HCalcProperty calcProperty) { SyncPropertyWithLookupTable(calcProperty); });
        });
      }
      if (hpbc != null && hpbc.CalculatedHostBuffers != null)
      {
        hpbc.CalculatedHostBuffers.ForEach(delegate(CalculatedHostBuffer chb)
        {
          HCalcProperty property = chb.HCalcProperty;
          if (property != null && !property.DeserializeFromLookupTable)
          {
            SyncPropertyWithLookupTable(property);
          }
        });
      }
    }
    internal override HCalcProperty FindCurrentProperty(HRenteriaModuleBase hRenteriaModuleBase)
    {
      if (this.Sampler == null) return null;
      // Calculated properties of the sampler are narrowed to those belonging to the given module,
      // then looked up by the name HProperty.Rename gives for SystemSignal.Current under this
      // pulse's format.
      var moduleSignals = new ModuleSignals<HCalcProperty>(this.Sampler.CollectAllPropertiesInObjectGraph<HCalcProperty>());
      ModuleSignals<HCalcProperty> ms = new ModuleSignals<HCalcProperty>(moduleSignals.CollectModuleSignals<HCalcProperty>(hRenteriaModuleBase));
      return ms[HProperty.Rename(SystemSignal.Current.ToString(), FormatRename)];
    }


    internal EVAPulse EVaPulse { get { return this.EObjectBase as EVAPulse; } }
    public double StartValue
    {
      // Reads from the command's parameter list; the setter writes both that list and the pulse's
      // own list so the two lookups stay in step.
      get { return this.Command.CommandParameters13[this.Rename("Start value")].ValueAsDouble; }
      set
      {
        this.Command.CommandParameters13[this.Rename("Start value")].Value = value;
        this.FindCommandParameter<ICommandParameter>(Rename("Start value")).Value = value;
      }
    }

    internal SetpointReference StartValueReference
    {
      // Both accessors cast the renamed start-value parameter to CommandHParameter holding an
      // HSetpointParameter and fail if it is of another kind.
      get { return ((HSetpointParameter)((CommandHParameter)this.FindCommandParameter<ICommandParameter>(this.Rename("Start value"))).HParameter).RelativeTo; }
      set { ((HSetpointParameter)((CommandHParameter)this.FindCommandParameter<ICommandParameter>(this.Rename("Start value"))).HParameter).RelativeTo = value; }
    }

    public double Step
    {
      get { return this._step; }
      set 
      { 
        this._step = value;
        if (this.IsConnected)
          this.EVaPulse.Step = value; 
      }
    }

    public double IntervalTime
    {
      get { return this._intervalTime; }
      set
      {
        // The value passed is not stored directly: the sampler's averaging times are set, the
        // embedded wait time is computed, and the stored interval becomes CalcActualIntervalTime,
        // which by default returns that wait time. Derived classes that override the hooks can
        // therefore read back a different value than was set.
        this.ConfigureAdmeanTime(this.Sampler, value, this.ModulationTime);
        this.WaitTimeEmbedded = this.CalcEmbeddedWaittime(this.Sampler, value);
        // This must run after WaitTimeEmbedded is assigned, because the default
        // CalcActualIntervalTime reads it.
        this._intervalTime = CalcActualIntervalTime(this.Sampler);
      }
    }
    public double ModulationTime
    {
      get { return this._modulationTime; }
      set
      {
        // The modulation time is stored first so the reconfiguration below uses the new value
        // together with the current interval.
        this._modulationTime = value;
        this.ConfigureAdmeanTime(this.Sampler, this.IntervalTime, this.ModulationTime);
        this.WaitTimeEmbedded = this.CalcEmbeddedWaittime(this.Sampler, this.IntervalTime);
        this._intervalTime = CalcActualIntervalTime(this.Sampler);
      }
    }
    /// <summary>
    /// The actual time the potentiostat waits
    /// IntervalTime is passed through the CalcEmbeddedWaittime
    /// </summary>
    /// <param name="sampler"></param>
    /// <returns></returns>
    protected virtual double CalcActualIntervalTime(HEISampler sampler) { return this.WaitTimeEmbedded; }
      
    protected double FractionOfPulseToSample
    {
      get { return this._fractionOfPulseToSample; }
      set { this._fractionOfPulseToSample = value; }
    }

    protected void ConfigureAdmeanTime(HEISampler sampler,double intervalTime, double acModulationTime)
    {
        // Times are converted from seconds to whole microseconds. Example: interval 0.5 s with
        // fraction 0.25 gives a delta of 500000, an averaging start of 150000 and a stop of
        // 125000; note that the stop value is passed before the start value. Convert.ToInt32
        // throws when a product exceeds the int range, for instance an interval above about 2147
        // s.
        int realtimeDelta = Convert.ToInt32(intervalTime * 1e6);
        int caStartAdMean = Convert.ToInt32(intervalTime * this.FractionOfPulseToSample * 1.2 * 1e6);
        int caStopAdMean = Convert.ToInt32(intervalTime * this.FractionOfPulseToSample * 1e6);
        int acModTime = Convert.ToInt32(acModulationTime * 1e6);

        if (sampler != null)
        {
          sampler.ConfigureAdmeanTimes(caStopAdMean, caStartAdMean, realtimeDelta , acModTime);
        }
    }

    /// <summary>
    /// Calculates the delta of timing between the pulse internland applied by the potentiostat.
    /// This is datapoint dependent and the embedded delays set
    /// </summary>
    /// <param name="intervalTime">The current intervaltime set</param>
    /// <returns></returns>
    protected virtual double CalcEmbeddedWaittime(HEISampler sampler,double intervalTime)
    {
      // The default hook returns the interval unchanged; derived pulses override it to account for
      // embedded delays.
      return intervalTime; 
    }

    private double WaitTimeEmbedded
    {
      get { return this._waitTimeEmbedded; }
      set 
      { 
        this._waitTimeEmbedded = value;
        if (this.IsConnected)
          this.EVaPulse.WaitTimeEmbedded = value; 
      }
    }

    /// <summary>
    /// In case the sample delegates does not have a parametertype attribute, this type is used on the buffered signals
    /// </summary>
    public ParameterType DefaultParameterType
    {
      get { return this._defaultParameterType; }
      set { this._defaultParameterType = value; }
    }

    /// <summary>
    /// Key = format string , Value = Parameter Type
    /// </summary>
    public Dictionary<string, ParameterType> ParameterTypes
    {
      get { return this._parameterTypes; }
    }

    public HEISampler Sampler
    {
      get { return _sampler; }
      set 
      { 
        _sampler = value;
        // When not connected the value is only stored and reaches the embedded side through
        // SyncHostToEmbedded.
        if (this.IsConnected)
          this.EVaPulse.SamplerHandle = HObjectBase.GetHandle(value); 
      }
    }

    public override HPropertyBufferContainer PropertyBufferContainer
    {
      get { return base.PropertyBufferContainer; }
      protected set {base.PropertyBufferContainer = value;
        // Only this override forwards the handle; it replaces the plain setter of HPulseBase.
        if(IsConnected)
          this.EVaPulse.BufferHandle = HObjectBase.GetHandle(value);
      }
    }

    public CalculatedSetpointBuffer CalculatedSetpointBuffer
    {
      get { return this._calculatedSetpointBuffer; }
      internal set 
      { 
        this._calculatedSetpointBuffer = value;
        if (this.IsConnected)
          this.EVaPulse.SetpointBufferHandle = this.GetHandle(value);
      }
    }

  }
}
