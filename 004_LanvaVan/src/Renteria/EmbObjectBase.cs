/*
 * Wraps one object that lives in the embedded controller and is known by an integer handle.
 * Creation, release and value reads and writes for it all go through a shared function call layer.
 * That layer is reference counted: the constructor adds a reference, and OnFinalRelease releases
 * the embedded objects, clears the handle and drops the reference, doing so once. Every value
 * access sends the group id, the set or get function index and the handle, so a subclass must have
 * its indices and handle in place before it uses the SetValue and GetValue helpers.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Base class for all classes that represent objects within the embedded controller.
  /// </summary>
  [Editor( typeof( RenteriaModuleControlEditorHelper), typeof( UITypeEditor))]
  public abstract class EmbObjectBase : EObjectBase
  {
    /// <summary>
    /// Zero means no embedded object is held; ReleaseEmbeddedObject resets it to zero.
    /// </summary>
    protected int _handle = 0;
    protected FunctionCallLayer _fcl;

    short _groupId;
    short _functionIndexSetValue;
    short _functionIndexGetValue;

    protected abstract void ReleaseEmbeddedObjects();

    /// <summary>
    /// Construtctor
    /// </summary>
    /// <param name="fcl">The function call layer to use.</param>
    protected EmbObjectBase(FunctionCallLayer fcl)
      : this(0, fcl)
    {
    }

    protected EmbObjectBase( int embeddedObjectHandle, FunctionCallLayer fcl)
    {
      // These are default indices; a subclass constructor runs after this one, so it can call
      // InitializeIndices again to replace them.
      InitializeIndices( 0, 18, 17);

      _handle = embeddedObjectHandle;
      _fcl = fcl;
      if (_fcl != null)
      {
        // Pairs with the Release in OnFinalRelease; a null layer is accepted here.
        _fcl.AddRef();
      }
    }

    protected override void OnFinalRelease(bool disposing)
    {
      // The disposed flag makes this body run only once, even if final release is reached again.
      if (m_Disposed == false)
      {
        m_Disposed = true;
        try
        {
          // Embedded objects are released only while the layer is initialized. Errors are traced,
          // not rethrown, so the handle reset and layer release below still happen.
          if (_fcl.IsInitialized)
          {
            ReleaseEmbeddedObjects();
          }
        }
        catch (Exception ex)
        {
          LanvaVan.Utils.EcoTrace.TraceError(string.Format("{0}.OnFinalRelease exception : {1}", this, ex.Message));
        }
        _handle = 0;
        if (_fcl != null)
        {
          _fcl.Release();
        }
        this._fcl = null;
      }
    }

    /// <summary>
    /// Initizalize the group and function indices which are needed for inter process communication.
    /// </summary>
    protected void InitializeIndices(short groupId, short functionIndexSetValue, short functionIndexGetValue)
    {
      _groupId = groupId;
      _functionIndexSetValue = functionIndexSetValue;
      _functionIndexGetValue = functionIndexGetValue;
    }

    /// <summary>
    /// Create a new embedded object with the function id provided.
    /// </summary>
    /// <returns>handle to the embedded object or 0 on error.</returns>
    protected virtual int CreateEmbeddedObject(short groupId, short functionID)
    {
      int result = 0;
      // The embedded function writes the new handle into this single by-ref slot.
      Object[] arguments = { result };

      try
      {
        _fcl.CallEmbeddedFunction(groupId, functionID, ref arguments);
      }
      catch
      {
        // Any failure of the call is replaced by this exception, without the original one as its
        // inner exception.
        throw new ApkException("CreateEmbeddedObject failed, functionID:" + functionID + ", groupId:" + groupId);
      }

      result = Convert.ToInt32(arguments[0]);
      // A zero handle is reported by throwing rather than returned. The handle is not stored in
      // _handle here; the caller does that.
      if (result == 0)
      {
        throw new ApkException("CreateEmbeddedObject returned null");
      }
      return result;
    }

    protected virtual int CreateEmbeddedObject(short functionID)
    {
      return CreateEmbeddedObject(_groupId, functionID);
    }

    /// <summary>
    /// Release the embedded object that is represented by this object.
    /// </summary>
    /// <returns>The return value of the embedded release function.</returns>
    protected int ReleaseEmbeddedObject(short functionID)
    {
      int result = 0;
      if (_handle != 0)
      {
        // Slot 0 passes the handle in and slot 1 receives the release function's result.
        Object[] arguments = { _handle, result };
        try
        {
          _fcl.CallEmbeddedFunction(_groupId, functionID, ref arguments);
        }
        catch (Exception ex)
        {
          throw new ApkException("ReleaseEmbeddedObject failed, functionID:" + functionID, ex);
        }
        finally
        {
          // Cleared even when the call throws, so a second release call skips the call and returns
          // 0.
          _handle = 0;
        }
        result = Convert.ToInt32(arguments[1]);
      }
      return result;
    }

    /// <summary>
    /// Display the embedded object handle.
    /// </summary>
    [Description("Returns the embedded object handle.")]
    [Category("Embedded")]
    [Browsable(false)]
    public override int Handle
    {
      get { return _handle; }
    }

    internal short GroupId
    {
      get { return _groupId; }
    }

    internal short FunctionIndexSetValue
    {
      get { return _functionIndexSetValue; }
    }

    internal short FunctionIndexGetValue
    {
      get { return _functionIndexGetValue; }
    }

    internal EmbRetVal SetValue( int valueIndex, bool boolVal)
    {
      return SetValue( valueIndex, new EmbValue( boolVal));
    }

    internal EmbRetVal SetValue( int valueIndex, int intVal)
    {
      return SetValue( valueIndex, new EmbValue( intVal));
    }

    internal EmbRetVal SetValue( int valueIndex, byte byteVal)
    {
      return SetValue( valueIndex, new EmbValue( byteVal));
    }

    internal EmbRetVal SetValue( int valueIndex, EmbValue e)
    {
      return _fcl.SetValue( _groupId, _functionIndexSetValue, _handle, valueIndex, e);
    }

    internal EmbValue GetValue( int valueIndex)
    {
      return _fcl.GetValue( _groupId, _functionIndexGetValue, _handle, valueIndex);
    }

    internal EmbValue GetValue( int valueIndex, EmbValue argument)    
    {
      EmbValue e;
      // This overload holds a lock on the shared layer object while the call with an argument
      // runs.
      lock( _fcl)
      {
        e = _fcl.GetValue( _groupId, _functionIndexGetValue, _handle, valueIndex, argument);
      }
      return e;
    }

    internal void CallFunction( int valueIndex)
    {
      // Invoking a function is done by writing 0 to its value index.
      SetValue(valueIndex, 0);
    }
   
    protected OnOff GetIntValueAsOnOff( int valueIndex)
    {
      // Any non-zero value counts as On.
      if (GetValue( valueIndex).intVal == 0)
        return OnOff.Off;
      else
        return OnOff.On;
    }
    
    protected void SetValue( int valueIndex, OnOff onoff)
    {
      int intValue = onoff== OnOff.Off? 0 : 1;
      SetValue(valueIndex, intValue);
    }

    /// <summary>
    /// Both pointer properties return 0 unless a subclass overrides them.
    /// </summary>
    public virtual int PointerToMyGetValueMethod
    {
      get { return 0; }
    }
    public virtual int PointerToMySetValueMethod
    {
      get { return 0; }
    }
    internal FunctionCallLayer FunctionCallLayer
    {
      get { return _fcl; }
    }

  }
}
