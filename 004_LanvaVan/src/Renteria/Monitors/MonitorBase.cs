/*
 * Abstract base for monitors. It exposes the embedded object typed as EMonitorBase and a Start
 * that runs on the embedded side only while the monitor is connected.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria.Monitors
{
  [Serializable]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public abstract class MonitorBase : HObjectBase
  {
    public enum LevelMonitorType
    {
        none,
        Sample
    }

    public void Start()
    {
      // Starting without a connection throws instead of doing nothing, and the exception message
      // names this monitor.
      if (!IsConnected)
        throw new ApkExceptionNotConnected(string.Format("LevelMonitor[{0}]", this));

      EMonitorBase.Start();
    }

    #region internal EMonitorBase

    internal EMonitorBase EMonitorBase
    {
      get
      {
        return EObjectBase as EMonitorBase;
      }
    }

    #endregion
  }
}
