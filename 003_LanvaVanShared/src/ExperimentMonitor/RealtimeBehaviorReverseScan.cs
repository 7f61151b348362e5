/*
 * Adds a Reverse button to the instrument display and manual control for a cyclic voltammetry
 * function handler; clicking the button toggles the scan direction while the command is running.
 * Attach needs both controls and the handler. It builds an AutolabDisplayController and gets or
 * creates a button under the key reversescan. Release unhooks the click handler, removes the
 * button by the same key, and drops the controller.
 */
namespace LanvaVan.Shared.ExperimentMonitor
{
    using LanvaVan.Renteria.FunctionHandlers;
    using LanvaVan.Renteria.Forms;
    using LanvaVan.Shared.ViewControllers;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Controllers;
    using System;
    using System.Windows.Forms;
    using LanvaVan.Renteria;

    /// <summary>
    /// Support reverse scan in CyclicVoltammetry2
    /// </summary>
    internal class RealtimeBehaviorReverseScan : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorReverseScan(IExecCommand command)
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
                var descriptor = new RealtimeBehaviorDescriptor { RealtimeBehaviorProviderType = typeof(RealtimeBehaviorReverseScan) };

                // Both the display and the manual control are needed and may be shared with other
                // providers.
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(PGDisplayLcdHei), Role = "PGDisplay", CanShare = true });
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IAutolabManualControl), Role = "ManualControl", CanShare = true });           

                return descriptor;
            }
        }

        /// <summary>
        /// This is null when the command is not an FHCyclicVoltammetry2.
        /// </summary>
        protected FHCyclicVoltammetry2 FHCyclicVoltammetry2
        {
            get { return this.Command as FHCyclicVoltammetry2; }
        }

        private PGDisplayLcdHei PGDisplayLcdHei
        {
            get
            {
                // Returns the first attached control of this type, or null when none is attached.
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
                foreach (var c in this.Controls)
                {
                    if (c is IAutolabManualControl)
                    {
                        return c as IAutolabManualControl;
                    }
                }

                return null;
            }
        }

        private AutolabDisplayController AutolabDisplayController { get; set; }

        private System.Windows.Forms.Button ReverseScanButton { get; set; }

        protected override void Attach()
        {
            // If any of the three is missing, the controller stays null, and Release uses that to
            // skip cleanup.
            if (this.PGDisplayLcdHei == null || this.AutolabManualControl == null || FHCyclicVoltammetry2 == null)
            {
                return;
            }

            this.AutolabDisplayController = new AutolabDisplayController(this.PGDisplayLcdHei, this.AutolabManualControl);

            // The key reversescan reuses an existing button with that key or creates one, and
            // Release removes the button by the same key.
            this.ReverseScanButton = this.AutolabDisplayController.GetOrCreateButton("reversescan", "Reverse");
            this.ReverseScanButton.Click += this.ReverseScanButton_Click;
        }

        protected override void Release()
        {
            // A null controller means Attach returned early, so there is nothing to undo.
            if (this.AutolabDisplayController == null)
            {
                return;
            }

            this.ReverseScanButton.Click -= this.ReverseScanButton_Click;
            this.AutolabDisplayController.RemoveButton("reversescan");
            this.AutolabDisplayController = null;
        }

        private void ReverseScanButton_Click(object sender, EventArgs e)
        {
            // Clicks in any state other than Running, such as Paused, are ignored.
            if (this.FHCyclicVoltammetry2 != null && this.FHCyclicVoltammetry2.CommandState == CommandState.Running)
            {
                this.FHCyclicVoltammetry2.ToggleScanDirection();
            }
        }
    }
}
