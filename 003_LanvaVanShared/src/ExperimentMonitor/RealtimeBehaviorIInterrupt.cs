/*
 * Shows the "Ru exponential" and "Ru linear" parameters of a command as ohm values. The displays
 * are managed by an AutolabDisplayController built from a shared PG display and a manual control.
 * Attach creates a display and subscribes to value changes only for those of the two parameters
 * the command actually has. Each change converts the new value to double and writes it to its
 * display. Release undoes the subscriptions.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Forms;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.ExperimentMonitor
{
  class RealtimeBehaviorIInterrupt : RealtimeBehaviorProvider
  {
    public RealtimeBehaviorIInterrupt(IExecCommand command)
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
        // Both controls may be shared with other behaviours, and Attach does nothing unless both
        // are present among Controls.
        return new RealtimeBehaviorDescriptor
        {
          RealtimeBehaviorProviderType = typeof(RealtimeBehaviorIInterrupt),
          RealtimeBehaviorControls = { 
                                     new RealtimeBehaviorControl { 
            Type = typeof(PGDisplayLcdHei),
            Role = "PGDisplay",
            CanShare = true
          },
            new RealtimeBehaviorControl { 
            Type = typeof(IAutolabManualControl),
            Role = "ManualControl",
            CanShare = true
          }
        }
        };
      }
    }

    private PGDisplayLcdHei PGDisplayLcdHei
    {
      get
      {
        // Returns the first control of this type in Controls, or null when none is present.
        foreach (object o in Controls)
          if (o is PGDisplayLcdHei)
            return o as PGDisplayLcdHei;

        return null;
      }
    }

    private IAutolabManualControl AutolabManualControl
    {
      get
      {
        foreach (object o in Controls)
          if (o is IAutolabManualControl)
            return o as IAutolabManualControl;

        return null;
      }
    }

    private AutolabDisplayController AutolabDisplayController
    {
      get;
      set;
    }

    private BoxedDVMDisplay LinearDisplay
    {
      get;
      set;
    }
    private BoxedDVMDisplay ExponentialDisplay
    {
      get;
      set;
    }

    protected override void Attach()
    {
      if (PGDisplayLcdHei == null ||
          AutolabManualControl == null  ||
          Command == null)
        return;

      AutolabDisplayController = new AutolabDisplayController(PGDisplayLcdHei, AutolabManualControl);

      if (Command.CommandParameters13.Contains("Ru exponential"))
      {
        // The display is created with NaN as its value and keeps it until the first value change
        // is written to it.
        ExponentialDisplay = AutolabDisplayController.GetOrCreateDisplay("Ru exponential", "Ru exponential", Symbols.Ohm, double.NaN, 4);
        Command.CommandParameters13["Ru exponential"].ValueChanged += RealtimeBehaviorIInterrupt_ExponentialValueChanged;
      }

      if (Command.CommandParameters13.Contains("Ru linear"))
      {
        LinearDisplay = AutolabDisplayController.GetOrCreateDisplay("Ru linear", "Ru linear", Symbols.Ohm, double.NaN, 4);
        Command.CommandParameters13["Ru linear"].ValueChanged += RealtimeBehaviorIInterrupt_LinearValueChanged;
      }
    }

    protected override void Release()
    {
      // A null controller means Attach returned early and subscribed to nothing, so there is
      // nothing to undo.
      if (AutolabDisplayController == null)
        return;

      // The Contains checks mirror Attach, which subscribed only to the parameters present on the
      // command.
      if (Command.CommandParameters13.Contains("Ru exponential"))
        Command.CommandParameters13["Ru exponential"].ValueChanged -= RealtimeBehaviorIInterrupt_ExponentialValueChanged;
      if (Command.CommandParameters13.Contains("Ru linear"))
        Command.CommandParameters13["Ru linear"].ValueChanged -= RealtimeBehaviorIInterrupt_LinearValueChanged;

      AutolabDisplayController = null;
    }
    void RealtimeBehaviorIInterrupt_ExponentialValueChanged(object sender, ValueChangeEventArgs e)
    {
      if (ExponentialDisplay != null)
        ExponentialDisplay.Value = Convert.ToDouble(e.Value);
    }
    void RealtimeBehaviorIInterrupt_LinearValueChanged(object sender, ValueChangeEventArgs e)
    {
      if (LinearDisplay != null)
        LinearDisplay.Value = Convert.ToDouble(e.Value);
    }
  }
}
