/*
 * Provides a modal property-grid editor for start-command settings and two simulators that check
 * start and stop commands before a sequence runs. The editor copies the command's settings into a
 * dialog and writes them back only when the dialog returns OK. The two simulators share one
 * dictionary of per-serial-number started flags, stored under the "Welderen" key of SimulatedData
 * and created by whichever simulator validates first. Start sets a device's flag to true and stop
 * sets it to false. Validation order therefore matters: a stop with no earlier start for that
 * device reports an error. Problems are recorded as ResultInfo entries rather than thrown, and
 * each Validate ends by calling the base implementation.
 */
using System;
using System.Linq;

using RalraLio;
using RalraLio.Welderen;

using LanvaVan.Shared.Commands;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands
{
  /// <summary>
  /// Welderen start editor
  /// </summary>
  public class ExecCommandWelderenStartEditor : System.Drawing.Design.UITypeEditor
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ExecCommandWelderenStartEditor()
      : base()
    {
    }

    /// <summary>
    /// Gets UI style
    /// </summary>
    /// <param name="context">Design context</param>
    /// <returns>Edit style</returns>
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
      // Uses a modal window
      if (context != null)
      {
        // A modal dialog is offered only when a design context exists; without one the base style
        // is returned.
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }

    /// <summary>
    /// Shows editor dialog
    /// </summary>
    /// <param name="context">Design context</param>
    /// <param name="provider">Service provider</param>
    /// <param name="value">Previous value</param>
    /// <returns>Edited value</returns>
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      // Both a context and a service provider are needed to show the dialog; otherwise the base
      // EditValue handles the value.
      if ((context != null) && (provider != null))
      {
        // Show GUI
        System.Windows.Forms.Design.IWindowsFormsEditorService editorService = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;

        if (editorService != null)
        {
          // The incoming command object is edited in place, so the caller gets back the same
          // instance it passed in.
          ExecCommandWelderenStart execCommandWelderenStart = value as ExecCommandWelderenStart;

          LanvaVan.Shared.Commands.Editors.WelderenStartEditorDialog editorDialog = new LanvaVan.Shared.Commands.Editors.WelderenStartEditorDialog();
          editorDialog.SerialNumber = execCommandWelderenStart.SerialNumber;
          editorDialog.StartWaveLength = execCommandWelderenStart.StartWaveLength;
          editorDialog.StopWaveLength = execCommandWelderenStart.StopWaveLength;
          editorDialog.IntegrationTime = execCommandWelderenStart.IntegrationTime;
          editorDialog.IntegrationDelay = execCommandWelderenStart.IntegrationDelay;
          editorDialog.DarkCorrectionEnable = execCommandWelderenStart.DarkCorrectionEnable;
          editorDialog.DarkCorrectionForgetPercentage = execCommandWelderenStart.DarkCorrectionForgetPercentage;
          editorDialog.SmoothingSmoothModel = execCommandWelderenStart.SmoothingSmoothModel;
          editorDialog.SmoothingSmoothPix = execCommandWelderenStart.SmoothingSmoothPix;
          editorDialog.UseHighResAdc = execCommandWelderenStart.UseHighResAdc;

          // Settings are copied back only on OK; any other result leaves the command as it was,
          // though it is still returned.
          if (editorService.ShowDialog(editorDialog) == System.Windows.Forms.DialogResult.OK)
          {
            execCommandWelderenStart.SerialNumber = editorDialog.SerialNumber;
            execCommandWelderenStart.StartWaveLength = editorDialog.StartWaveLength;
            execCommandWelderenStart.StopWaveLength = editorDialog.StopWaveLength;
            execCommandWelderenStart.IntegrationTime = editorDialog.IntegrationTime;
            execCommandWelderenStart.IntegrationDelay = editorDialog.IntegrationDelay;
            execCommandWelderenStart.DarkCorrectionEnable = editorDialog.DarkCorrectionEnable;
            execCommandWelderenStart.DarkCorrectionForgetPercentage = editorDialog.DarkCorrectionForgetPercentage;
            execCommandWelderenStart.SmoothingSmoothModel = editorDialog.SmoothingSmoothModel;
            execCommandWelderenStart.SmoothingSmoothPix = editorDialog.SmoothingSmoothPix;
            execCommandWelderenStart.UseHighResAdc = editorDialog.UseHighResAdc;
          }
          return execCommandWelderenStart;
        }
      }
      return base.EditValue(context, provider, value);
    }
  }
}

namespace LanvaVan.Shared.Commands
{
  /// <summary>
  /// Simulation class for Welderen Start Command
  /// </summary>
  public class SimExecCommandWelderenStart : SimulatorBase
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="command">ExecCommand</param>
    public SimExecCommandWelderenStart(ExecCommandWelderenStart command)
      : base(command)
    {
    }
    #endregion

    #region Validation
    /// <summary>
    /// Validates simulation data
    /// </summary>
    /// <param name="simulatorData">Simulation data</param>
    /// <param name="fix">If true, some errors are fixed automatically</param>
    public override void Validate(SimulatedData simulatorData, bool fix)
    {
      ExecCommandWelderenStart execCommand = ExecCommand as ExecCommandWelderenStart;

      // Check and initialize simulator data if necessary
      if (!simulatorData.ContainsKey("Welderen"))
      {
        // Start and stop simulators use this same key, so started flags set here are seen by later
        // stop validations in the same simulated data.
        simulatorData.Add("Welderen", new WelderenDevicesSimulator());
      }
      WelderenDevicesSimulator welderenDevicesSimulator =
          simulatorData["Welderen"] as WelderenDevicesSimulator;

      // These defaults survive only when the device is not connected; the smoothing limit then
      // becomes (4096 - 0) / 2 = 2048.
      int startWaveLengthIndex = 0;
      int stopWaveLengthIndex = 4096;

      // Check is device is connected
      if (!WelderenDevices.Instance.Contains(execCommand.SerialNumber))
      {
        // Device is not connected
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Device {0} is not connected", execCommand.SerialNumber), execCommand));
      }
      else
      {
        // The checks below treat Lambda.First() as the device's lowest wavelength and
        // Lambda.Last() as its highest.
        WelderenDevice welderenDevice = WelderenDevices.Instance[execCommand.SerialNumber];
        // Device is connected.

        // Check wavelengths
        if (execCommand.StartWaveLength > execCommand.StopWaveLength)
        {
          // The three wavelength checks are exclusive, so at most one of them adds a message. For
          // example, with Lambda from 200 to 1100, a request of 1200-1300 hits the next branch as
          // an error, while 150-1200 falls through to the partial-range warning.
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Start wavelength is larger then stop wavelength"), execCommand));
        }
        else if (execCommand.StartWaveLength > welderenDevice.Lambda.Last() ||
                 execCommand.StopWaveLength < welderenDevice.Lambda.First())
        {
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Requested wavelength range is outside device's range ({0:0.###}-{1:0.###})", welderenDevice.Lambda.First(), welderenDevice.Lambda.Last()), execCommand));
        }
        else if (execCommand.StartWaveLength < welderenDevice.Lambda.First() ||
                 execCommand.StopWaveLength > welderenDevice.Lambda.Last())
        {
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format("Requested wavelength range is partially outside device's range ({0:0.###}-{1:0.###})", welderenDevice.Lambda.First(), welderenDevice.Lambda.Last()), execCommand));
        }

        // Find start wavelength point
        while (welderenDevice.Lambda[startWaveLengthIndex] < execCommand.StartWaveLength
             && startWaveLengthIndex < welderenDevice.LambdaSize - 1)
        {
          // The scan stops at the first index whose wavelength is not below the requested start,
          // or at the last index. It runs even when a wavelength error was just recorded.
          startWaveLengthIndex++;
        }

        // Find stop wavelength point
        stopWaveLengthIndex = welderenDevice.LambdaSize;
        // The loop starts at the last index and walks down until the wavelength is not above the
        // requested stop, or index 0 is reached. For a stop of 400.5 with Lambda starting 400,
        // 401, it ends at index 0.
        stopWaveLengthIndex--;
        for (;
            welderenDevice.Lambda[stopWaveLengthIndex] > execCommand.StopWaveLength
            && stopWaveLengthIndex > 0;
            stopWaveLengthIndex--) ;

        if (execCommand.NrAverages > 1)
        {
          if (new Version(welderenDevice.FirmwareVersion) == new Version("009.028.000.000") || new Version(welderenDevice.DllVersion) < new Version("8.2.0.6"))
          {
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Number of averages/scan must be 1"), execCommand));
          }
        }
        // Fewer than one average is always an error; only the message text depends on the firmware
        // and DLL versions.
        if (execCommand.NrAverages < 1)
        {
          if (new Version(welderenDevice.FirmwareVersion) == new Version("009.028.000.000") || new Version(welderenDevice.DllVersion) < new Version("8.2.0.6"))
          {
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Number of averages/scan must be 1"), execCommand));
          }
          else
          {
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Number of averages/scan must be greater or equal to 1"), execCommand));
          }
        }
      }//else

      // Check if device is already started
      if (welderenDevicesSimulator.ContainsKey(execCommand.SerialNumber) && welderenDevicesSimulator[execCommand.SerialNumber])
      {
        // A second start without a stop in between is reported here. The flag is still set to true
        // below.
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Device {0} is already started", execCommand.SerialNumber), execCommand));
      }

      // Check config parameters
      if (execCommand.IntegrationTime < 0.01 ||
          execCommand.IntegrationTime > 600000.0)
      {
        // The accepted integration time is 0.01 to 600000.0, both ends inclusive.
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Integration time outside range"), execCommand));
      }
      if (execCommand.IntegrationDelay < 0)
      {
        // Zero delay is accepted; only negative values are flagged.
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Integration delay outside range"), execCommand));
      }
      // The forget percentage is range-checked only when the enable value is exactly 1; any other
      // value skips the check.
      if (execCommand.DarkCorrectionEnable == 1)
      {
        if (execCommand.DarkCorrectionForgetPercentage < 0 ||
            execCommand.DarkCorrectionForgetPercentage > 100)
        {
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Dark correction value outside range"), execCommand));
        }
      }
      // Only smoothing model 0 passes; every other value is an error.
      if (execCommand.SmoothingSmoothModel != 0)
      {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Smoothing model not supported"), execCommand));
      }
      // Smoothing may use at most half the index span of the selected range. For start index 100
      // and stop index 1100 the limit is 500. If the stop index is below the start index, the
      // limit is negative, so any non-negative pixel count is flagged.
      int maxSmoothingPix = (stopWaveLengthIndex - startWaveLengthIndex) / 2;
      if (execCommand.SmoothingSmoothPix > maxSmoothingPix)
      {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Too many smoothing pixels specified"), execCommand));
      }
      // Simulate Welderen command effects
      welderenDevicesSimulator[execCommand.SerialNumber] = true;
      // Before this call the device has already been marked started, even if errors were recorded
      // above, so a later stop validates against it. Base validation runs last.
      base.Validate(simulatorData, fix);
    } // Validate

    #endregion
  }
}

namespace LanvaVan.Shared.Commands
{
  /// <summary>
  /// Simulation class for Welderen Stop Command
  /// </summary>
  public class SimExecCommandWelderenStop : SimulatorBase
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="command">ExecCommand</param>
    public SimExecCommandWelderenStop(ExecCommandWelderenStop command)
      : base(command)
    {
    }
    #endregion

    #region Validation
    /// <summary>
    /// Validates simulation data
    /// </summary>
    /// <param name="simulatorData">Simulation data</param>
    /// <param name="fix">If true, some errors are fixed automatically</param>
    public override void Validate(SimulatedData simulatorData, bool fix)
    {
      // The command is read through the base ExecCommand property and cast to the stop type.
      ExecCommandWelderenStop execCommand = ExecCommand as ExecCommandWelderenStop;

      // Check and initialize simulator data if necessary
      if (!simulatorData.ContainsKey("Welderen"))
      {
        // Created here as well, so a stop validated before any start still has a shared dictionary
        // to record its error and state in.
        simulatorData.Add("Welderen", new WelderenDevicesSimulator());
      }
      // The not-connected and not-started checks below are independent, so one stop can add both
      // errors.
      WelderenDevicesSimulator welderenDevicesSimulator =
          simulatorData["Welderen"] as WelderenDevicesSimulator;

      // Check is device is connected
      if (!WelderenDevices.Instance.Contains(execCommand.SerialNumber))
      {
        // Device is not connected
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Device {0} is not connected", execCommand.SerialNumber), execCommand));
      }

      // Check if device is started
      if (!welderenDevicesSimulator.ContainsKey(execCommand.SerialNumber) || !welderenDevicesSimulator[execCommand.SerialNumber])
      {
        // Device is not started
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format("Device {0} is not started", execCommand.SerialNumber), execCommand));
      }

      // Simulate Welderen command effects
      welderenDevicesSimulator[execCommand.SerialNumber] = false;
      // The started flag has just been cleared unconditionally, even after errors, so a following
      // start for this serial number does not report "already started". Base validation runs last.
      base.Validate(simulatorData, fix);
    } // Validate
    #endregion
  }
}
