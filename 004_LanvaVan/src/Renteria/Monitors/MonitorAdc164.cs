/*
 * Host-side monitor that owns up to three child objects (a sampler, a property buffer container
 * and an option list) and mirrors each one onto its embedded counterpart by writing the child's
 * handle into it. On connect, CreateSubComponents creates or add-refs each non-null child on the
 * same function call layer and then stores its handle. ReleaseSubComponents releases the children
 * and then zeroes the handles. Each property setter does the same swap while connected: it
 * releases the old child, connects the new one and rewrites the handle, so the embedded side
 * follows the property. Both sync directions visit the children first and the base last.
 */
using System;
using System.Xml.Serialization;
using LanvaVan.Renteria.Synchronization;
using static LanvaVan.Renteria.Signals;
using LanvaVan.Renteria.Options;

namespace LanvaVan.Renteria.Monitors
{
  [Serializable]
  public class MonitorAdc164 : MonitorBase
  {
    #region members

    private HEISampler _hEISampler;
    private HPropertyBufferContainer _hPropertyBuffer;
    /// <summary>
    /// The option list is the only child created in the constructor; the sampler and the property
    /// buffer start null, and every null check below skips them.
    /// </summary>
    private HOptionList _hOptionList;

    #endregion

    #region constructor

    public MonitorAdc164()
    {
      _hOptionList = new HOptionList();
    }


    #endregion

    #region abstract members of Base classes

    protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
    {
      return new EMonitorAdc164(fcl);
    }

    protected override void CreateSubComponents(Apk.FunctionCallLayer fcl)
    {
      if (Sampler != null)
        Sampler.CreateOrAddRefEmbObject(fcl);

      // This runs even when Sampler is null, so the embedded handle is written as 0 rather than
      // left unset.
      SetEmbeddedSampler(Sampler);

      if (HPropertyBuffer != null)
        HPropertyBuffer.CreateOrAddRefEmbObject(fcl);

      SetEmbeddedPropertyBuffer(HPropertyBuffer);

      if (HOptionList != null)
        HOptionList.CreateOrAddRefEmbObject(fcl);

      SetEmbeddedOptionList(HOptionList);

      // The children are connected and their handles are set before the base class runs its own
      // part.
      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      if (Sampler != null)
        Sampler.ReleaseConnection();

      if (HPropertyBuffer != null)
        HPropertyBuffer.ReleaseConnection();

      if (HOptionList != null)
        HOptionList.ReleaseConnection();

      // The handles are cleared after each child's connection is released; each SetEmbedded* call
      // writes nothing unless IsConnected is still true.
      SetEmbeddedSampler(null);
      SetEmbeddedPropertyBuffer(null);
      SetEmbeddedOptionList(null);

      base.ReleaseSubComponents();
    }

    public override void SyncHostToEmbedded()
    {
      if (Sampler != null)
        Sampler.SyncHostToEmbedded();

      if (HPropertyBuffer != null)
        HPropertyBuffer.SyncHostToEmbedded();

      if (HOptionList != null)
        HOptionList.SyncHostToEmbedded();

      base.SyncHostToEmbedded();
    }

    public override void SyncEmbeddedToHost()
    {
      if (Sampler != null)
        Sampler.SyncEmbeddedToHost();

      if (HPropertyBuffer != null)
        HPropertyBuffer.SyncEmbeddedToHost();

      if (HOptionList != null)
        HOptionList.SyncEmbeddedToHost();

      base.SyncEmbeddedToHost();
    }


    #endregion

    #region internal EObjMonitorSampler

    /// <summary>
    /// The as-cast yields null when there is no embedded object of this type, so every caller
    /// checks IsConnected before dereferencing it.
    /// </summary>
    internal EMonitorAdc164 ELevelMonitorSampler
    {
      get
      {
        return EMonitorBase as EMonitorAdc164;
      }
    }

    #endregion

    #region Sampler

    public HEISampler Sampler
    {
      get { return _hEISampler; }
      // Order: release the old child, store the new one, connect it, write its handle. For
      // example, replacing sampler A with B while connected releases A, creates or add-refs B on
      // the monitor's FunctionCallLayer and writes B.Handle. While disconnected, only the field
      // changes.
      set
      {
        if (IsConnected && _hEISampler != null)
          _hEISampler.ReleaseConnection();

        _hEISampler = value;

        if (IsConnected && _hEISampler != null)
          _hEISampler.CreateOrAddRefEmbObject(ELevelMonitorSampler.FunctionCallLayer);

        SetEmbeddedSampler(_hEISampler);
      }
    }

    /// <summary>
    /// A null sampler is sent as handle 0, and nothing is written while disconnected.
    /// </summary>
    private void SetEmbeddedSampler(HEISampler sampler)
    {
      if (!IsConnected)
        return;

      if (sampler != null)
        ELevelMonitorSampler.EISamplerHandle = sampler.Handle;
      else
        ELevelMonitorSampler.EISamplerHandle = 0;
    }

    #endregion

    #region propertyBuffer

    public HPropertyBufferContainer HPropertyBuffer
    {
      get { return _hPropertyBuffer; }
      set
      {
        if (IsConnected && _hPropertyBuffer != null)
          _hPropertyBuffer.ReleaseConnection();

        _hPropertyBuffer = value;

        if (IsConnected && _hPropertyBuffer != null)
          _hPropertyBuffer.CreateOrAddRefEmbObject(ELevelMonitorSampler.FunctionCallLayer);

        SetEmbeddedPropertyBuffer(_hPropertyBuffer);
      }
    }

    private void SetEmbeddedPropertyBuffer(HPropertyBufferContainer hPropertyBuffer)
    {
      if (!IsConnected)
        return;

      if (hPropertyBuffer != null)
        ELevelMonitorSampler.PropertyBufferHandle = hPropertyBuffer.Handle;
      else
        ELevelMonitorSampler.PropertyBufferHandle = 0;
    }

    #endregion

    #region options

    public HOptionList HOptionList
    {
      get { return _hOptionList; }
      set
      {
        if (IsConnected && _hOptionList != null)
          _hOptionList.ReleaseConnection();

        _hOptionList = value;

        if (IsConnected && _hOptionList != null)
          _hOptionList.CreateOrAddRefEmbObject(ELevelMonitorSampler.FunctionCallLayer);

        SetEmbeddedOptionList(_hOptionList);
      }
    }

    private void SetEmbeddedOptionList(HOptionList hOptions)
    {
      if (!IsConnected)
        return;

      if (hOptions != null)
        ELevelMonitorSampler.OptionsHandle = hOptions.Handle;
      else
        ELevelMonitorSampler.OptionsHandle = 0;
    }

    #endregion

    #region NumberOfSampledPoints

    public uint NumberOfSampledPoints
    {
      get
      {
        // A disconnected monitor reports 0, which a caller cannot tell apart from a connected
        // monitor that has sampled nothing.
        if (!IsConnected)
          return 0;

        return ELevelMonitorSampler.NumberOfSampledPoints;
      }
    }
    #endregion
  }
}
