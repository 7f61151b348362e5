/*
 * Shows the current scan number in a status text control for a function handler that has a stop
 * cross counter parameter. At low scan rates it also shows Q+ and Q− charge values on the
 * instrument display. Attach creates a ScanNumberCalculator, has the command updater watch the
 * counter parameter, and subscribes to its update event. When both display controls, the current
 * signal parameter and a scan rate of at most 0.3 are present, it also creates the two displays
 * and a QPlusQMinCalculator that is fed from the current signal. Each update event feeds the Q
 * calculator and refreshes the label and displays when the scan number calculator reports a
 * change. Release undoes these steps in reverse.
 */
namespace LanvaVan.Shared.ExperimentMonitor
{
    using LanvaVan.Renteria;
    using LanvaVan.Renteria.Forms;
    using LanvaVan.Renteria.FunctionHandlers;
    using LanvaVan.Shared.ViewControllers;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Controls;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Controllers;
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;

    internal class RealtimeBehaviorScanNumber : RealtimeBehaviorProvider
    {
        private const double MaxScanRateForScanNumberIndication = 3.0; // scan numbers make only sense at low scan rates
        private const double MaxScanRateForQplusQminIndication = 0.3; // Q calculation is limited to have acceptable impact on measurement

        public RealtimeBehaviorScanNumber(IExecCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Gets function description
        /// </summary>
        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                var descriptor = new RealtimeBehaviorDescriptor { RealtimeBehaviorProviderType = typeof(RealtimeBehaviorScanNumber) };

                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IViewtext), Role = "Status2", CanCreate = true, CanShare = true });
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(PGDisplayLcdHei), Role = "PGDisplay", CanShare = true });
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IAutolabManualControl), Role = "ManualControl", CanShare = true });
          
                return descriptor;
            }
        }

        /// <summary>
        /// The command is cast to IScanRateSupport first, so FunctionHandler is null for a handler
        /// that lacks scan rate support, and Attach then stops.
        /// </summary>
        protected IScanRateSupport ScanRateSupport
        {
            get { return this.Command as IScanRateSupport; }
        }

        protected FunctionHandler FunctionHandler
        {
            get { return this.ScanRateSupport as FunctionHandler; }
        }

        /// <summary>
        /// Returns the first attached text control, or null when none is attached.
        /// </summary>
        protected IViewtext Label2
        {
            get
            {
                foreach (object control in this.Controls)
                {
                    if (control is IViewtext)
                    {
                        return control as IViewtext;
                    }
                }

                return null;
            }
        }

        private PGDisplayLcdHei PGDisplayLcdHei
        {
            get
            {
                foreach (object control in this.Controls)
                {
                    if (control is PGDisplayLcdHei)
                    {
                        return control as PGDisplayLcdHei;
                    }
                }

                return null;
            }
        }

        private IAutolabManualControl AutolabManualControl
        {
            get
            {
                foreach (object control in this.Controls)
                {
                    if (control is IAutolabManualControl)
                    {
                        return control as IAutolabManualControl;
                    }
                }

                return null;
            }
        }

        // calculates scan numbers
        private ScanNumberCalculator ScanNumberCalculator { get; set; } 

        private AutolabDisplayController AutolabDisplayController { get; set; }

        private QPlusQMinCalculator QCalculator { get; set; }

        private LanvaVan.Utils.Controls.BoxedDVMDisplay QPlusDisplay { get; set; }

        private LanvaVan.Utils.Controls.BoxedDVMDisplay QMinDisplay { get; set; }

        /// <summary>
        /// Returns the counter parameter name in whichever of two spellings the handler uses,
        /// checking the spaced form first, and an empty string when neither is found or there is no
        /// handler.
        /// </summary>
        private string StopCrossCounter
        {
            get
            {
                if (this.FunctionHandler != null)
                {
                    if (this.FunctionHandler.CommandParameters13.Contains("Stop cross counter"))
                    {
                        return "Stop cross counter";
                    }

                    if (this.FunctionHandler.CommandParameters13.Contains("StopCrossCounter"))
                    {
                        return "StopCrossCounter";
                    }
                }

                return string.Empty;
            }
        }

        protected override void Attach()
        {
            if (this.Label2 == null || this.FunctionHandler == null)
            {
                return;
            }

            // Attach goes on only if the handler's parameters contain the name that
            // StopCrossCounter returned.
            if (!this.FunctionHandler.CommandParameters13.Contains(this.StopCrossCounter))
            {
                return;
            }

            this.ScanNumberCalculator = new ScanNumberCalculator(this.FunctionHandler);
            // Watching the counter parameter is what makes the updater raise the UpdateEvent
            // handled below.
            this.FunctionHandler.CommandUpdater.AddParameterToWatch(this.StopCrossCounter);
            this.FunctionHandler.CommandUpdater.UpdateEvent += CommandUpdater_UpdateEvent;

            // Scan numbers work without the instrument display; only the Q displays need both
            // controls.
            if (this.PGDisplayLcdHei == null || this.AutolabManualControl == null)
            {
                return;
            }

            if (this.FunctionHandler.CommandParameters13.Contains("EI_0.Calc" + SystemSignal.Current))
            {
                CommandParameterDataArray signal = this.FunctionHandler.CommandParameters13["EI_0.Calc" + SystemSignal.Current] as CommandParameterDataArray;
                // For example, a scan rate of 0.1 gets Q displays, while 0.5 shows scan numbers
                // only.
                if (this.ScanRateSupport.GetScanRate() <= MaxScanRateForQplusQminIndication)
                {
                    this.AutolabDisplayController = new AutolabDisplayController(this.PGDisplayLcdHei, this.AutolabManualControl);
                    // Each display is keyed and titled by the lowercased resource text and has the
                    // unit string C.
                    this.QPlusDisplay = this.AutolabDisplayController.GetOrCreateDisplay(LanvaVan.Shared.Properties.Resources.DisplayQPlus.ToLower(), LanvaVan.Shared.Properties.Resources.DisplayQPlus.ToLower(), "C", double.NaN, 4);
                    this.QMinDisplay = this.AutolabDisplayController.GetOrCreateDisplay(LanvaVan.Shared.Properties.Resources.DisplayQMin.ToLower(), LanvaVan.Shared.Properties.Resources.DisplayQMin.ToLower(), "C", double.NaN, 4);

                    // The calculator is created only when both displays exist, so a non-null
                    // QCalculator means that both displays are set, which the update handler
                    // relies on.
                    if (this.QPlusDisplay != null && this.QMinDisplay != null)
                    {
                        this.QCalculator = new QPlusQMinCalculator(this.ScanRateSupport.GetIntervalTime(), signal.Value as List<double>);
                        // The current signal is added to the watch list so that the updates
                        // include its new data.
                        this.FunctionHandler.CommandUpdater.AddParameterToWatch("EI_0.Calc" + SystemSignal.Current);
                    }
                }
            }
        }

        protected override void Release()
        {
            // A null scan number calculator means Attach returned before subscribing, so there is
            // nothing to undo.
            if (this.ScanNumberCalculator == null)
            {
                return;
            }

            this.Label2.Text = string.Empty;

            this.FunctionHandler.CommandUpdater.UpdateEvent -= CommandUpdater_UpdateEvent;
            this.ScanNumberCalculator = null;

            // Without a controller, no Q displays were created.
            if (this.AutolabDisplayController == null)
            {
                return;
            }

            if (this.QPlusDisplay != null)
            {
                this.AutolabDisplayController.RemoveDisplay(this.QPlusDisplay);
            }

            if (this.QMinDisplay != null)
            {
                this.AutolabDisplayController.RemoveDisplay(this.QMinDisplay);
            }

            this.AutolabDisplayController = null;
            this.QCalculator = null;
        }

        private void CommandUpdater_UpdateEvent(object sender, ResetEventArgs e)
        {
            if (this.QCalculator != null)
            {
                // Q data is updated on every event, after a reset of the calculator when the event
                // carries Reset.
                if (e.Reset)
                {
                    this.QCalculator.Reset();
                }

                this.QCalculator.UpdateData();
            }

            // The label and the Q displays change only when Calculate returns true for the current
            // counter value; on a reset event the label is cleared instead of filled.
            if (this.ScanNumberCalculator.Calculate(this.FunctionHandler.CommandParameters13[this.StopCrossCounter].ValueAsInt))
            {
                if (e.Reset)
                {
                    this.Label2.Text = string.Empty;
                }
                else
                {
                    this.Label2.Text = this.ScanNumberCalculator.GetText();
                }

                if (this.QCalculator != null)
                {
                    this.QMinDisplay.Value = this.QCalculator.QMin;
                    this.QPlusDisplay.Value = this.QCalculator.QPlus;

                    // The shown Q values are read before ResetQ is called on the calculator.
                    this.QCalculator.ResetQ();
                }
            }
        }
    }
}
