/*
 * Gives HEI objects a role URI and two serialization forms. By default an object is written only
 * as its role URI and type name under a helper type. When read back, that helper returns the
 * object registered under the URI in TheRenteria, first creating and registering a surrogate or
 * reconstructed object if none exists. With DeserializeFromLookupTable false, every serializable
 * field is written, and the protected constructor copies the values back by field name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Renteria
{
  [Serializable]
  public abstract class HEIObjectBase : HObjectBase, ISerializable
  {
    private bool _isSurrogate = false;

    protected abstract string GetRoleUri();

    #region Contructor

    public HEIObjectBase()
      : base() 
    { 
    }

    private bool _deserializeFromLookupTable = true;

    public bool DeserializeFromLookupTable
    {
      get { return _deserializeFromLookupTable; }
      set { _deserializeFromLookupTable = value; }
    }

    /// <summary>
    /// Each stored entry is matched by name to a serializable field of the runtime type; entries
    /// with no matching field are skipped.
    /// </summary>
    protected HEIObjectBase( SerializationInfo info, StreamingContext context)
      : base()
    {
      var members = FormatterServices.GetSerializableMembers(GetType(), context);
      var entries = info.GetEnumerator();
      while (entries.MoveNext())
      {
        var field = members.SingleOrDefault(mi => mi.Name == entries.Current.Name) as FieldInfo;
        if (field != null)
        {
          field.SetValue(this, entries.Current.Value);
        }
      }
    }
    #endregion

    #region ISerializable Members

    void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context)
    {
      if (DeserializeFromLookupTable)
      {
        // Redirects the stream to the helper type. Reading it back yields a
        // HEIObjectBaseSerializationHelper, which as an IObjectReference supplies the real object.
        info.SetType( typeof(HEIObjectBaseSerializationHelper));
        info.AddValue("Uri", RoleUri);
        info.AddValue("FullName", GetType().FullName);
      }
      else
      {
        SerializeNormal( info, context);
      }
    }

    private void SerializeNormal( SerializationInfo info, StreamingContext context)
    {
      MemberInfo[] members = FormatterServices.GetSerializableMembers(GetType(), context);
      for (int i = 0; i < members.Length; i++)
        info.AddValue(members[i].Name, ((FieldInfo)members[i]).GetValue(this));
    }
    #endregion

    /// <summary>
    /// Retrieves the name to be used in GUI components.
    /// </summary>
    public virtual string GetDisplayName()
    {
      return ResourceText.GetDisplayName( this);
    }

    public string RoleUri
    {
      get
      {
        // A surrogate answers with the role it was registered under instead of calling GetRoleUri.
        if (IsSurrogate)
        {
          return SurrogateRole;
        }
        return GetRoleUri();
      }
    }
    
    private string _surrogateRole = string.Empty;

    public string SurrogateRole
    {
      get { return _surrogateRole; }
      internal set { _surrogateRole = value; }
    }
    public bool IsSurrogate
    {
      get { return _isSurrogate; }
      internal set { _isSurrogate = value; }
    }

    public override int CreateTheEmbObject( FunctionCallLayer fcl)
    {
      // Surrogates stand in for objects that were not found during deserialization, so no embedded
      // object is created for them.
      if (IsSurrogate)
      {
        throw new SurrogateException(string.Format("HEIObjectBase.CreateTheEmbObject {0}", this));
      }
      return base.CreateTheEmbObject(fcl);
    }
  }

  /// <summary>
  /// This class is only used by HObjectBase to Serialize its type and to Deserialize it back in its original type.
  /// </summary>
  [Serializable]
  sealed
  internal class HEIObjectBaseSerializationHelper : IObjectReference,ISerializable
  {
    private const int _MAX_URILENGTH = 128;

    public static string PackRoleAndType(string roleuri, string fullname)
    {
      // The role URI must fit in the fixed 128-character field with at least one pad space. For
      // example, "abc" becomes "abc" plus 125 spaces, followed by the type name.
      if (roleuri.Length >= _MAX_URILENGTH)
        throw new Exception("HEIObjectBaseSerializationHelper.PackRoleAndType - Increase _MAX_URILENGTH please");
      return roleuri.PadRight(_MAX_URILENGTH) + fullname;
    }

    private readonly string _roleuri = string.Empty;
    private readonly string _fullname = string.Empty;

    public HEIObjectBaseSerializationHelper( string roleuri, string fullname)
    {
      _roleuri = roleuri;
      _fullname = fullname;
    }

    public HEIObjectBaseSerializationHelper( string packedname)
    {
      // Reverses PackRoleAndType: the first 128 characters, minus trailing white space, are the
      // role, and the rest is the type name. A role that ended in spaces loses them.
      _roleuri = packedname.Substring(0, _MAX_URILENGTH).TrimEnd(null);
      _fullname = packedname.Substring( _MAX_URILENGTH);
    }

    public HEIObjectBaseSerializationHelper( SerializationInfo info, StreamingContext context)
    {
      _roleuri = info.GetString("Uri");
      _fullname = info.GetString("FullName");
    }

    #region ISerializable Members

    void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context)
    {
      throw new Exception("HEIObjectBaseSerializationHelper.GetObjectData - Called unexpected!");
    }
    #endregion

    #region IObjectReference Members

    public object GetRealObject( StreamingContext context)
    {
      // The formatter path creates a surrogate whenever no object has the role URI.
      return GetRealObject( context, true);
    }

    #endregion

    internal object GetRealObject( StreamingContext context, bool createSurrogate)
    {
      // Falls back to the default instance when the streaming context carries no TheRenteria.
      TheRenteria renteria = context.Context as TheRenteria;
      if ( renteria == null)
      {// context is not implemented as expected.
        renteria = TheRenteria.DefaultInstance;
      } 
      if (!renteria.ContainsObjectWithRoleUri(_roleuri))
      {
        if ( !createSurrogate)
        { // tell the caller that we could not find an object.
          return null;
        }
        try
        {
          // The type is found by its full name and created even through a non-public constructor,
          // then marked as a surrogate for the stored role.
          HEIObjectBase surrogate = (HEIObjectBase)Activator.CreateInstance(TypeFinder.Find(Assembly.GetCallingAssembly(), _fullname), true);
          surrogate.IsSurrogate = true;
          surrogate.SurrogateRole = _roleuri;
          IReconstructable reconstruct = surrogate as IReconstructable;
          // A reconstructable surrogate is not registered itself; the object it reconstructs is
          // registered instead.
          if (reconstruct != null)
          {
            HEIObjectBase wellKnownObject = reconstruct.Reconstruct(renteria);
            renteria.RegisterObject(wellKnownObject);
          }
          else
          {
            EcoTrace.TraceInfo("Creating surrogate for: {0} {1}.", _fullname, _roleuri);
            renteria.RegisterObject(surrogate);
          }
        }
        catch (Exception ex)
        {
          // Any failure in lookup, creation or registration is wrapped together with the type
          // name.
          throw new ApkException(string.Format("Cannot create {0} object", _fullname), ex);
        }
      }
      return renteria.FindObjectWithRoleUri(_roleuri);
    }

  }
}
