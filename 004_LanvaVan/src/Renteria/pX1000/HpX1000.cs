using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Host side of the pX1000 module (pH/pX and temperature inputs). The pH calibration is kept in
  /// the module's EEPROM: it is read when the module is initialized and written back by
  /// WriteCalibrationData.
  /// </summary>
  [Serializable]
  public class HpX1000 : HRenteriaModuleBase, IpX, IAtsSupport
  {
    /// <summary>
    /// Number of calibration points the EEPROM holds.
    /// </summary>
    private const int MaxCalibrationPoints = 10;

    private pXCalibrationData _pXCalibrationData = new pXCalibrationData();

    public HpX1000()
      : this(0)
    {
    }

    public HpX1000(int index)
      : base(index)
    {
    }

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return new PX1000(Index, fcl);
    }

    [Category("Embedded")]
    public PX1000 PX1000
    {
      get { return EObjectBase as PX1000; }
    }

    public override RenteriaModule RenteriaModule
    {
      get { return RenteriaModule.pX1000; }
    }

    protected override ModuleRole GetModuleRole()
    {
      return ModuleRole.pX1000;
    }

    public override string ToString()
    {
      return "HpX1000";
    }

    /// <summary>
    /// Sets the module up from its EEPROM (digipot) and reads the calibration stored there.
    /// </summary>
    protected override void OnInitialize()
    {
      AtsSupportPX1000 atsSupport = GetAtsSupportPX1000();
      atsSupport.Initialize();
      ReadCalibrationData(atsSupport.EEPromPX1000);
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
    /// Writes the calibration temperature and points to the EEPROM when the calibration changed;
    /// unused point slots are written as NaN.
    /// </summary>
    public void WriteCalibrationData()
    {
      if (!pXCalibrationData.IsDirty)
        return;
      AtsSupportPX1000 atsSupport = GetAtsSupportPX1000();
      EEPromPX1000 eePromPX1000 = atsSupport.EEPromPX1000;
      List<PointF> points = pXCalibrationData.CalibrationPoints;
      if (points.Count > MaxCalibrationPoints)
        throw new ArgumentException(string.Format("A maximum of {0} calibration points can be stored.", MaxCalibrationPoints));
      eePromPX1000.CalibrationTemperature = (float) pXCalibrationData.CalibrationTemperature;
      for (int i = 0; i < MaxCalibrationPoints; i++)
      {
        if (i < points.Count)
        {
          eePromPX1000.EEPromPointFs[i].X = points[i].X;
          eePromPX1000.EEPromPointFs[i].Y = points[i].Y;
        }
        else
        {
          eePromPX1000.EEPromPointFs[i].IsNaN = true;
        }
      }
      atsSupport.EEProm.WriteToEEProm();
      pXCalibrationData.IsDirty = false;
    }

    [Browsable(false)]
    public pXCalibrationData pXCalibrationData
    {
      get { return _pXCalibrationData; }
    }
    #endregion

    #region IAtsSupport
    AtsSupport IAtsSupport.GetAtsSupport()
    {
      return GetAtsSupportPX1000();
    }

    private AtsSupportPX1000 GetAtsSupportPX1000()
    {
      if (IsConnected == false)
        throw new ApkExceptionNotConnected();
      return (AtsSupportPX1000) ((IAtsSupport) PX1000).GetAtsSupport();
    }
    #endregion

    private void ReadCalibrationData(EEPromPX1000 eePromPX1000)
    {
      _pXCalibrationData.CalibrationTemperature = eePromPX1000.CalibrationTemperature;
      _pXCalibrationData.CalibrationPoints = eePromPX1000.EEPromPointFs.ValidPointFs().OrderBy(point => point.X).ToList();
      _pXCalibrationData.IsDirty = false;
    }
  }
}
