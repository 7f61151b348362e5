/*
 * Keeps the host-side state shared by pulse objects: a private list of command parameters, the
 * executing command, a rename format and a property buffer container. The embedded lifecycle calls
 * (create, release and host-to-embedded sync) first visit each CommandHParameter in that list and
 * then pass on to HObjectBase. Serialization writes each non-public instance field of HPulseBase
 * by name through reflection, and the protected constructor reads those entries back the same way.
 * Derived pulses fill the parameter list and override FindCurrentProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Reflection;

using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;




namespace LanvaVan.Renteria.PulseMeasurement
{
  [Serializable]
  public class HPulseBase : HObjectBase
  {
    private List<ICommandParameter> _mycpc;
    private IExecCommand _command;
    private string _formatRename;
    private HPropertyBufferContainer _propertyBufferContainer;

    /// <summary>
    /// The buffer container is built from the same command that is stored in Command; the parameter
    /// list starts empty for derived classes to fill.
    /// </summary>
    internal HPulseBase(IExecCommand command, string formatRename )
    {
      this.MyCommandParameters = new List<ICommandParameter>();
      this.FormatRename = formatRename;
      this.PropertyBufferContainer = new HPropertyBufferContainer( command );
      Command = command;
    }

    protected HPulseBase(SerializationInfo info, StreamingContext context)
    {
      SerializationInfoEnumerator infoEnum = info.GetEnumerator();
      while (infoEnum.MoveNext())
      {
        SerializationEntry entry = infoEnum.Current;
        // Entry names are cut at the last '+', so an entry named "X+_command" still maps to the
        // field _command; entries with no matching private field on HPulseBase are skipped, which
        // leaves derived-class entries to the derived constructor.
        string name = entry.Name.Split('+').Last();
        FieldInfo fi = typeof(HPulseBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        if (fi != null)
        {
          fi.SetValue(this, entry.Value);
        }
      }
    }

    internal List<ICommandParameter> MyCommandParameters { get { return this._mycpc; } private set {this._mycpc = value; } }

    /// <summary>
    /// Filters lazily by runtime type, so each enumeration reads the list as it is at that moment.
    /// </summary>
    internal IEnumerable<T> GetCommandParameters<T>()
    {
      foreach (ICommandParameter cp in this.MyCommandParameters)
      {
        if (cp is T)
          yield return (T)cp;
      }
    }
    /// <summary>
    /// Returns the first parameter of type T whose Name matches exactly, case included; when none
    /// matches the result is default(T), which is null for reference types.
    /// </summary>
    protected T FindCommandParameter<T>(string name) where T : ICommandParameter
    {
      foreach (T item in GetCommandParameters<T>())
      {
        if (item.Name.Equals(name))
          return item;
      }
      return default(T);
    }


    public IExecCommand Command
    {
      get {return this._command; }
      internal set {this._command = value; }
    }

    public string FormatRename
    {
      get {return this._formatRename; }
      set {this._formatRename = value; }
    }


    public string Rename(string name)
    {
      return HProperty.Rename(name, this.FormatRename);
    }

    /// <summary>
    /// Parameter objects are created before base.CreateSubComponents runs; ReleaseSubComponents and
    /// SyncHostToEmbedded below also handle the parameters first and the base last.
    /// </summary>
    protected override void CreateSubComponents(FunctionCallLayer fcl)
    {
      foreach (CommandHParameter cp in GetCommandParameters<CommandHParameter>())
      {
        cp.HParameter.CreateOrAddRefEmbObject(fcl);
      }
      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      foreach (CommandHParameter cp in GetCommandParameters<CommandHParameter>())
      {
        cp.HParameter.ReleaseConnection();
      }
      base.ReleaseSubComponents();
    }

    public override void SyncHostToEmbedded()
    {
      foreach (CommandHParameter cp in GetCommandParameters<CommandHParameter>())
      {
        cp.HParameter.SyncHostToEmbedded();
      }
      base.SyncHostToEmbedded();
    }

    internal EPulseBase EPulseBase
    {
      get { return this.EObjectBase as EPulseBase; }
    }

    public virtual HPropertyBufferContainer PropertyBufferContainer
    {
      get {return this._propertyBufferContainer; }
      protected set {this._propertyBufferContainer = value; }
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Only fields reachable through typeof(HPulseBase) are written, so private fields of derived
      // types are not included; HVAPulseBase adds its own after calling this.
      FieldInfo[] fields = typeof(HPulseBase).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
      foreach (FieldInfo fi in fields)
      {
        info.AddValue(fi.Name, fi.GetValue(this));
      }
    }

    /// <summary>
    /// HCalcProperty of this HRenteriaModuleBase that is flagged as the CurrentProperty, null if not exist
    /// </summary>
    /// <param name="hRenteriaModuleBase"></param>
    /// <returns></returns>
    internal virtual HCalcProperty FindCurrentProperty(HRenteriaModuleBase hRenteriaModuleBase)
    {
      // The base pulse has no current signal to offer; HVAPulseBase overrides this to search its
      // sampler.
      return null;
    }
  }
}
