/*
 * Shows a countdown of the remaining recording time for an FHLevel command in a shared text
 * control. Each change of the measured-points count is turned into elapsed and remaining seconds.
 * The label is blanked once the time runs out, or when the command leaves the Starting and Running
 * states. Attach subscribes to both events only when the command is an FHLevel and exactly one
 * control is present. Release removes both subscriptions.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.ExperimentMonitor
{
  public class RealtimeBehaviorFHLevel : RealtimeBehaviorProvider
  {
    public RealtimeBehaviorFHLevel(IExecCommand command)
      : base(command)
    { }

    /// <summary>
    /// The control hints about how the commandviewcontroller should
    /// implement this keyword
    /// </summary>
    public static RealtimeBehaviorDescriptor Descriptor
    {
      get
      {
        // One shareable text control in the Status1 role, which the view controller may create
        // when it is absent; Label1 relies on it being the only control.
        return new RealtimeBehaviorDescriptor
        {
          RealtimeBehaviorProviderType = typeof(RealtimeBehaviorFHLevel),
          RealtimeBehaviorControls = { 
            new RealtimeBehaviorControl { 
            Type = typeof(IViewtext),
            Role = "Status1",
            CanCreate = true,
            CanShare = true
          }
        }
        };
      }
    }

    /// <summary>
    /// the dsg height display shows the peak_eh
    /// </summary>
    protected IViewtext Label1
    {
      get
      {
        if (Controls.Count == 1)
          return Controls[0] as IViewtext;

        return null;
      }
    }

    /// <summary>
    /// Realtime changes the pg-display values
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RealtimeBehaviorFHLevel_ValueChanged(object sender, ValueChangeEventArgs e)
    {
      // Example: an interval of 0.5 s, 1000 points to measure and e.Value 400 give a total of 500
      // s, 200 s elapsed and 300 s remaining, shown as "300.0 (200) s" after the recording text.
      // Past the last point the remaining time is clamped to 0 and the label is cleared.
      double intervalTime = FHLevel.IntervalTime;
      int currentIndex = (int)e.Value;
      int totalpoints = ((CommandHParameter)FHLevel.CommandParameters13["Total Number of points to measure"]).HParameter.InnerParameterObject.ValueAsInt;
      double totaltime = intervalTime * totalpoints;
      double currentTime = intervalTime * currentIndex;
      double leftTime = totaltime - currentTime;
      if (leftTime < 0) leftTime = 0;
      Label1.Text = string.Format("{0} {1:####0.0} ({2:####0}) s", Resources.Recording, leftTime, currentTime);
      if (leftTime == 0)
        Label1.Text = string.Empty;
    }

    FHLevel FHLevel
    {
      get
      {
        return Command as FHLevel;
      }
    }

    protected override void Attach()
    {
      if (FHLevel == null || Label1 == null)
        return;

      FHLevel.CommandParameters13["Number of datapoints (measured)"].ValueChanged += RealtimeBehaviorFHLevel_ValueChanged;

      FHLevel.CommandStateChanged += FHLevel_CommandStateChanged;
    }

    protected override void Release()
    {
      if (FHLevel == null)
        return;

      FHLevel.CommandParameters13["Number of datapoints (measured)"].ValueChanged -= RealtimeBehaviorFHLevel_ValueChanged;

      FHLevel.CommandStateChanged -= FHLevel_CommandStateChanged;
    }

    void FHLevel_CommandStateChanged(object sender, CommandStateEventArgs e)
    {
      if (e.CommandState != CommandState.Starting && e.CommandState != CommandState.Running)
        Label1.Text = string.Empty;
    }
  }
}
