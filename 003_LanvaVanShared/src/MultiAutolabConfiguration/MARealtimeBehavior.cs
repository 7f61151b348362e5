/*
 * Realtime behavior for an ExtendedSequence that drives a single MAAutolabDisplay. Attach points
 * the display at the instrument's main electrochemical interface, turns monitoring on, hooks the
 * start, stop and hold buttons and sets the title, and Release undoes these steps. The buttons
 * call Hold, Continue and AbortTotal on the sequence and switch which buttons are enabled, so only
 * the next valid action can be taken. MAMeasurementEngine adds this behavior's Descriptor to each
 * sequence it starts.
 */
using System;
using LanvaVan.Renteria;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    /// <summary>
    /// Describes a behavior that provides realtime information during the execution of a measurement for a subclass of <c>ExecCommandBase</c>.
    /// </summary>
    public class MARealtimeBehavior : RealtimeBehaviorProvider
    {
        /// <summary>
        /// Intializes a new instance of the <c>MARealtimeBehavior</c> class.
        /// </summary>
        /// <param name="command">The command this behavior is related with.</param>
        public MARealtimeBehavior(IExecCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Returns a new <c>RealtimeBehaviorDescriptor</c> that describes this behavior.
        /// </summary>
        public static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                // Each read returns a new descriptor that asks for one creatable MAAutolabDisplay
                // in the "MultiAutolabControl" role.
                return new RealtimeBehaviorDescriptor()
                {
                    RealtimeBehaviorProviderType = typeof(MARealtimeBehavior),
                    RealtimeBehaviorControls =
                                {
                                    new RealtimeBehaviorControl()
                                    {
                                        CanCreate = true,
                                        Role = "MultiAutolabControl",
                                        Type = typeof(MAAutolabDisplay)
                                    }
                                }
                };
            }
        }
        /// <summary>
        /// Null when the command is not an ExtendedSequence, which makes Attach and Release do
        /// nothing.
        /// </summary>
        ExtendedSequence ExtendedSequence
        {
            get { return this.Command as ExtendedSequence; }
        }

        MAAutolabDisplay MAAutolabDisplay
        {
            get
            {
                // The display is used only when exactly one control is attached; zero or several
                // give null.
                if (this.Controls.Count == 1)
                    return this.Controls[0] as MAAutolabDisplay;
                return null;
            }
        }

        /// <summary>
        /// Attachs this behavior to its controls.
        /// </summary>
        protected override void Attach()
        {
            if (this.MAAutolabDisplay == null || this.ExtendedSequence == null)
                return;

            // The instrument name was set on the sequence by MAMeasurementEngine before the run.
            MAAutolabDisplay.Hei = TheRenteria.GetInstance(this.ExtendedSequence.Instrument).GetMainElectrochemicalInterface();
            MAAutolabDisplay.Monitoring = true;

            // Enable buttons after starting procedure
            MAAutolabDisplay.startButton.Click += this.startButton_Click;
            MAAutolabDisplay.stopButton.Click += this.stopButton_Click;
            MAAutolabDisplay.holdButton.Click += this.holdButton_Click;

            // Set display info
            MAAutolabDisplay.Text = this.ExtendedSequence.InstrumentDescription + " - " + this.ExtendedSequence.Instrument;
            // Attach happens with the procedure running, so start is off and hold and stop are on.
            MAAutolabDisplay.startButton.Enabled = false;
            MAAutolabDisplay.holdButton.Enabled = true;
            MAAutolabDisplay.stopButton.Enabled = true;
        }

        /// <summary>
        /// Releases this behavior from its controls.
        /// </summary>
        protected override void Release()
        {
            if (this.MAAutolabDisplay == null || this.ExtendedSequence == null)
                return;

            MAAutolabDisplay.startButton.Click -= this.startButton_Click;
            MAAutolabDisplay.stopButton.Click -= this.stopButton_Click;
            MAAutolabDisplay.holdButton.Click -= this.holdButton_Click;

            MAAutolabDisplay.Monitoring = false;
            MAAutolabDisplay.Hei = null;
        }

        private void holdButton_Click(object sender, EventArgs e)
        {
            this.ExtendedSequence.Hold();
            // While on hold, start works as resume and hold is disabled.
            MAAutolabDisplay.startButton.Enabled = true;
            MAAutolabDisplay.holdButton.Enabled = false;
            MAAutolabDisplay.stopButton.Enabled = true;
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // A disabled hold button means the sequence is on hold, so it is continued before the
            // total abort.
            if (!MAAutolabDisplay.holdButton.Enabled)
                this.ExtendedSequence.Continue();
            this.ExtendedSequence.AbortTotal();

            MAAutolabDisplay.startButton.Enabled = false;
            MAAutolabDisplay.holdButton.Enabled = false;
            // All three buttons stay disabled after an abort.
            MAAutolabDisplay.stopButton.Enabled = false;
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Resumes a held sequence and restores the running button state.
            this.ExtendedSequence.Continue();
            MAAutolabDisplay.startButton.Enabled = false;
            MAAutolabDisplay.holdButton.Enabled = true;
            MAAutolabDisplay.stopButton.Enabled = true;
        }
    }
}
