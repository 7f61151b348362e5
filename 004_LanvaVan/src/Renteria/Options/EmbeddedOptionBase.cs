/*
 * Base for embedded option objects. Settings travel as numbered values through GetValue and
 * SetValue, and parameters go through embedded functions 5 and 6 of the object's group. Options
 * link to each other by handle through AdviceOnAction and AdviceOnNoAction, and Execute triggers
 * the option on the embedded side.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Options
{
  public class EmbeddedOptionBase : EmbObjectBase, IGetSetParameter
  {
    private const short index_GetParameter = 5;
    private const short index_SetParameter = 6;

    internal EmbeddedOptionBase(FunctionCallLayer fcl)
      : base(fcl)
    {
      this.InitializeIndices(19, (short) 8, (short) 7);
    }

    public enum ValueId
    {
      OPTGSV_GetRelease = 1,
      OPTGSV_GetSet_AdviceOnAction = 2,
      OPTGSV_GetSet_AdviceOnNoAction = 3,
      OPTGSV_Set_Execute = 4,
      OPTGSV_GetSet_OnActionCounter = 10,
      OPTGSV_GetSet_OnNoActionCounter = 11,
    }

    /// <summary>
    /// Release is triggered by reading the release value id, not by setting it.
    /// </summary>
    protected override void ReleaseEmbeddedObjects()
    {
      this.GetValue(1);
    }

    public void AdviceOnAction(EmbObjectBase option)
    {
      this.SetValue(2, option.Handle);
    }

    public void AdviceOnNoAction(EmbObjectBase option)
    {
      this.SetValue(3, option.Handle);
    }

    public void Execute()
    {
      this.SetValue(4, 0);
    }

    internal int OnActionCounter
    {
      get
      {
        return this.GetValue(10).intVal;
      }
      set
      {
        this.SetValue(10, value);
      }
    }

    internal int OnNoActionCounter
    {
      get
      {
        return this.GetValue(11).intVal;
      }
      set
      {
        this.SetValue(11, value);
      }
    }

    /// <summary>
    /// HasParameter treats handle 0 as no parameter; this method wraps whatever handle comes back
    /// without that check.
    /// </summary>
    public EParameter GetParameter(int index)
    {
      return new EParameter(this.GetEmbeddedParameterHandle(index), this._fcl);
    }

    /// <summary>
    /// A nonzero handle is released straight away, so probing does not leave a reference held.
    /// </summary>
    public bool HasParameter(int index)
    {
      int embeddedParameterHandle = this.GetEmbeddedParameterHandle(index);
      if (embeddedParameterHandle != 0)
        EParameter.ReleaseEmbeddedParameter(this._fcl, embeddedParameterHandle);
      return embeddedParameterHandle != 0;
    }

    /// <summary>
    /// args holds the object handle, the index, an output slot for the parameter handle and the
    /// return code. The call fills slots 2 and 3, and any code other than S_OK becomes an
    /// ApkException.
    /// </summary>
    private int GetEmbeddedParameterHandle(int parameterIndex)
    {
      object handle = (object) this.Handle;
      int num1 = 0;
      EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
      object[] args = new object[4]
      {
        handle,
        (object) parameterIndex,
        (object) num1,
        (object) (int) retVal
      };
      this._fcl.CallEmbeddedFunction(this.GroupId, (short) 5, ref args);
      retVal = (EmbRetVal) System.Convert.ToInt32(args[3]);
      if (retVal != EmbRetVal.S_OK)
        throw new ApkException(string.Format("{0}.GetENetParameter returns {1:x}\n{2}.", (object) this, (object) (int) retVal, (object) retVal), retVal);
      return System.Convert.ToInt32(args[2]);
    }

    public void SetParameter(int index, EParameter ep)
    {
      this.SetENetParameter(index, ep.Handle);
    }

    /// <summary>
    /// Uses the same argument layout as GetEmbeddedParameterHandle, except that the parameter
    /// handle is passed in slot 2 instead of being returned there.
    /// </summary>
    private void SetENetParameter(int parameterIndex, int paramHandle)
    {
      object handle = (object) this.Handle;
      EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
      object[] args = new object[4]
      {
        handle,
        (object) parameterIndex,
        (object) paramHandle,
        (object) (int) retVal
      };
      this._fcl.CallEmbeddedFunction(this.GroupId, (short) 6, ref args);
      retVal = (EmbRetVal) System.Convert.ToInt32(args[3]);
      if (retVal != EmbRetVal.S_OK)
        throw new ApkException(string.Format("{0}.SetENetParameter returns {1:x}\n{2}.", (object) this, (object) (int) retVal, (object) retVal), retVal);
    }
  }
}
