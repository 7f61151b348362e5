using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Host side of the pX module. It has no temperature input (the calibration window forces a
  /// manual temperature) and takes the pX1000 role, which it excludes in the hardware setup. The
  /// pH calibration is kept in the module: it is read when the module is initialized and written
  /// back by WriteCalibrationData.
  /// </summary>
  [Serializable]
  public class HPx : HPxEcn, IpX
  {
    private pXCalibrationData _pXCalibrationData = new pXCalibrationData();

    public HPx()
      : this(0)
    {
    }

    public HPx(int index)
      : base(index)
    {
    }

    public override RenteriaModule RenteriaModule
    {
      get { return RenteriaModule.pX; }
    }

    protected override ModuleRole GetModuleRole()
    {
      return ModuleRole.pX1000;
    }

    public override string ToString()
    {
      return "HPx";
    }

    /// <summary>
    /// Reads the calibration stored in the module.
    /// </summary>
    protected override void OnInitialize()
    {
      ReadCalibrationData();
    }

    #region IpX
    /// <summary>
    /// The calibration is measured on an initialized module.
    /// </summary>
    public void PreCalibrate()
    {
      if (!IsInitialized)
        Initialize();
    }

    /// <summary>
    /// Calibrating changes no module setting, so nothing is restored afterwards.
    /// </summary>
    public void PostCalibrate()
    {
    }

    /// <summary>
    /// Writes the calibration temperature and points to the module when the calibration changed;
    /// unused point slots are written as NaN.
    /// </summary>
    public void WriteCalibrationData()
    {
      if (!pXCalibrationData.IsDirty)
        return;
      VerifyIfConnected(string.Format("{0}.WriteCalibrationData: not connected", this));
      List<PointF> points = pXCalibrationData.CalibrationPoints;
      if (points.Count > PxEcn.CalibrationPointCount)
        throw new ArgumentException(string.Format("A maximum of {0} calibration points can be stored.", PxEcn.CalibrationPointCount));
      PxEcn.CalibrationTemperature = (float) pXCalibrationData.CalibrationTemperature;
      for (int i = 0; i < PxEcn.CalibrationPointCount; i++)
        PxEcn.SetCalibrationPoint(i, i < points.Count ? points[i] : new PointF(float.NaN, float.NaN));
      pXCalibrationData.IsDirty = false;
    }

    [Browsable(false)]
    public pXCalibrationData pXCalibrationData
    {
      get { return _pXCalibrationData; }
    }
    #endregion

    private void ReadCalibrationData()
    {
      List<PointF> points = new List<PointF>();
      for (int i = 0; i < PxEcn.CalibrationPointCount; i++)
      {
        PointF point = PxEcn.GetCalibrationPoint(i);
        if (!float.IsNaN(point.X) && !float.IsNaN(point.Y))
          points.Add(point);
      }
      _pXCalibrationData.CalibrationTemperature = PxEcn.CalibrationTemperature;
      _pXCalibrationData.CalibrationPoints = points.OrderBy(point => point.X).ToList();
      _pXCalibrationData.IsDirty = false;
    }
  }
}
