/*
 * Appends the live generator settings to a command's tree node while the command starts. When its
 * state changes to Starting, the node text becomes the saved text followed by the DSG frequency,
 * the amplitude with its unit and the wave shape. Any other state restores the saved text.
 */
using LanvaVan.Renteria;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using System;
using LanvaVan.Utils;
using System.Diagnostics;

namespace LanvaVan.Shared.ExperimentMonitor
{
  class RealtimeBehaviorFIAMeasurement : RealtimeBehaviorNode
  {
    public RealtimeBehaviorFIAMeasurement(IExecCommand command)
      : base(command)
    { }

    /// <summary>
    /// The control hints about how the commandviewcontroller should
    /// implement this keyword
    /// </summary>
    public static new RealtimeBehaviorDescriptor Descriptor
    {
      get
      {
        // Reuses the node behaviour's descriptor and only swaps in this provider type.
        var descriptor = RealtimeBehaviorNode.Descriptor;
        descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorFIAMeasurement);

        return descriptor;
      }
    }

    private string Text
    {
      get;
      set;
    }

    private FIAMeasurement FIAMeasurement
    {
      get
      {
        return Command as FIAMeasurement;
      }
    }

    protected override void Attach()
    {
      if (Treeview == null)
        return;

      // The text is captured at attach time so that later states can restore it after the Starting
      // state has overwritten the node label.
      Text = Command.Text;
      Command.CommandStateChanged += Event_UpdateHandler;
    }

    protected override void Release()
    {
      Command.CommandStateChanged -= Event_UpdateHandler;
    }

    protected override void UpdateHandler(EventArgs e)
    {
      try
      {
        // A command with no node in the tree is left alone, and any exception from the lookup, the
        // cast or the formatting is only written to the console.
        var node = Treeview.FindTreeNode(Command);
        if (node == null)
          return;

        if (((CommandStateEventArgs)e).CommandState == CommandState.Starting)
        {
          node.Text = string.Format("{0} - {1}, {2}, {3}", Text,
            string.Format(new SIFormat(), "{0:#3$Hz}", FIAMeasurement.DsgFrequency),
            string.Format(new SIFormat(), "{0:#3$}{1}", FIAMeasurement.DsgAmplitude, FIAMeasurement.AmplitudeUnit),
            FIAMeasurement.DsgWaveShape);
        }
        else
          node.Text = Text;
      }
      catch (Exception exc)
      {
        Console.WriteLine(exc.Message + "\n" + exc.StackTrace);
      }
    }
  }
}
