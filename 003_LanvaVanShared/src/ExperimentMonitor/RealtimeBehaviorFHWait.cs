/*
 * Shows the remaining and elapsed time of a wait function handler in a shared status text control
 * while that handler runs or is paused. Attach subscribes to value changes of the handler's
 * parameter at index 2 and to its state changes, and Release removes both subscriptions. Each
 * value change subtracts the parameter value from the handler's Time and formats both numbers.
 * Each change to any state other than Running or Paused clears the text.
 */
namespace LanvaVan.Shared.ExperimentMonitor
{
    using LanvaVan.Renteria;
    using LanvaVan.Renteria.FunctionHandlers;
    using LanvaVan.Shared.Properties;
    using LanvaVan.Shared.ViewControllers;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Controllers;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Support wait in FunctionHandler
    /// </summary>
    public class RealtimeBehaviorFHWait : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorFHWait(IExecCommand command)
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
                // The descriptor asks for one text control in role Status1, which may be created
                // if absent and shared with other providers.
                var descriptor = new RealtimeBehaviorDescriptor { RealtimeBehaviorProviderType = typeof(RealtimeBehaviorFHWait) };

                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IViewtext), Role = "Status1", CanCreate = true, CanShare = true });
                
                return descriptor;
            }
        }

        protected IViewtext Label1
        {
            get
            {
                // The label is returned only when exactly one control is attached; otherwise it is
                // null and Attach subscribes nothing.
                if (this.Controls.Count == 1)
                {
                    return this.Controls[0] as IViewtext;
                }

                return null;
            }
        }

        private FHWait FHWait
        {
            get { return this.Command as FHWait; }
        }

        private void RealtimeBehaviorFHWait_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            CommandState state = this.FHWait.CommandState;
            // Updates are made only while Running or Paused, so a value change after the command
            // ends does not refill the label that the state handler cleared.
            if (state == CommandState.Running || state == CommandState.Paused)
            {
                var v = (double)e.Value;
                // The remaining time is clamped at zero; for example, with Time 10 and value 3.5
                // the text shows 6.50 followed by (3.50) s, and with value 12 it shows 0.00.
                var t = Math.Max(0, this.FHWait.Time - v);
                this.Label1.Text = string.Format("{0} {1:####0.00} ({2:####0.00}) s", Resources.Wait, t, v);                
            }
        }

        protected override void Attach()
        {
            if (this.FHWait == null || this.Label1 == null)
            {
                return;
            }

            this.FHWait.CommandParameters13[2].ValueChanged += this.RealtimeBehaviorFHWait_ValueChanged;
            this.FHWait.CommandStateChanged += this.FHWait_CommandStateChanged;            
        }

        protected override void Release()
        {
            if (this.FHWait == null)
            {
                return;
            }

            // Release checks only the handler, because removing a delegate that was never added to
            // an event does nothing.
            this.FHWait.CommandParameters13[2].ValueChanged -= this.RealtimeBehaviorFHWait_ValueChanged;
            this.FHWait.CommandStateChanged -= this.FHWait_CommandStateChanged;
        }

        private void FHWait_CommandStateChanged(object sender, CommandStateEventArgs e)
        {
            if (e.CommandState != CommandState.Running
                      && e.CommandState != CommandState.Paused)
            {
                this.Label1.Text = string.Empty;
            }
        }
    }
}
