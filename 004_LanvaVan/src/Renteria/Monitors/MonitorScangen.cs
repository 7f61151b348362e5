/*
 * Monitor with a single optional scan generator child, kept in step with the embedded monitor
 * through the child's handle. On connect, the child is created or add-ref'd on the same function
 * call layer and its handle is stored. On release, the child's connection is dropped and the
 * handle is set to 0. Assigning HScangen while connected releases the old generator, connects the
 * new one and rewrites the handle. The two remaining-count properties read live values from the
 * embedded monitor and return 0 when disconnected.
 */
using System;
using LanvaVan.Renteria;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Monitors
{
  [Serializable]
  public class MonitorScangen : MonitorBase
  {
    #region members

    private HScangen _hScangen;

    #endregion


    #region constructor

    public MonitorScangen()
    {
    }

    public MonitorScangen(HScangen hScangen)
    {
      // This goes through the property setter, so the same connect-and-handle logic applies as for
      // a later assignment.
      HScangen = hScangen;
    }

    #endregion constructor


    #region methods

    protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      return new EMonitorScangen(fcl);
    }

    protected override void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
    {
      if (HScangen != null)
        HScangen.CreateOrAddRefEmbObject(fcl);
      // Called even for a null generator so that the embedded handle becomes 0.
      SetEmbeddedScangen(HScangen);

      base.CreateSubComponents(fcl);
    }

    protected override void ReleaseSubComponents()
    {
      if (HScangen != null)
        HScangen.ReleaseConnection();
      SetEmbeddedScangen(null);

      base.ReleaseSubComponents();
    }

    public HScangen HScangen
    {
      get
      {
        return _hScangen;
      }
      set
      {
        if (IsConnected && _hScangen != null)
          _hScangen.ReleaseConnection();

        _hScangen = value;

        if (IsConnected && _hScangen != null)
          _hScangen.CreateOrAddRefEmbObject(EMonitorScangen.FunctionCallLayer);

        SetEmbeddedScangen(_hScangen);
      }
    }

    internal EMonitorScangen EMonitorScangen
    {
      get
      {
        return EMonitorBase as EMonitorScangen;
      }
    }

    /// <summary>
    /// Null maps to handle 0, and nothing is written unless connected.
    /// </summary>
    private void SetEmbeddedScangen(HScangen scangen)
    {
      if (!IsConnected)
        return;

      if (scangen != null)
        EMonitorScangen.ScangenHandle = scangen.Handle;
      else
        EMonitorScangen.ScangenHandle = 0;
    }


    #endregion methods


    #region definition checkout properties

    public ushort NrZeroCrossingsRemaining
    {
      get
      {
        // A disconnected monitor reads as 0 remaining rather than throwing.
        if (IsConnected)
          return EMonitorScangen.NrZeroCrossingsRemaining;
        else
          return 0;
      }
    }

    public ushort NrVerticesRemaining
    {
      get
      {
        if (IsConnected)
          return EMonitorScangen.NrVerticesRemaining;
        else
          return 0;
      }
    }

    #endregion definition checkout properties
  }
}
