/*
 * Shows the progress of a WaitForTrigger command in two status text controls. The descriptor
 * requests two creatable, shareable text controls with roles Status1 and Status2, and Label1 and
 * Label2 map to them by position. Attach subscribes to three command events only when the command
 * has the right type and both labels exist. State changes set or clear the labels, the remaining
 * time updates Label1, and the bit pattern updates Label2. Handlers write the label text directly
 * on the thread that raises the event.
 */
using System;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.ExperimentMonitor
{
    public class RealtimeBehaviorWaitForTrigger : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorWaitForTrigger(IExecCommand command) : base(command) { }
        public static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                return
                    new RealtimeBehaviorDescriptor
                        {
                            RealtimeBehaviorProviderType = typeof (RealtimeBehaviorWaitForTrigger),
                            RealtimeBehaviorControls =
                                 {
                                     new RealtimeBehaviorControl
                                         {
                                             Type = typeof (ViewControllers.IViewtext),
                                             Role = "Status1",
                                             CanCreate = true,
                                             CanShare = true,
                                         },
                                     new RealtimeBehaviorControl
                                         {
                                             Type = typeof (ViewControllers.IViewtext),
                                             Role = "Status2",
                                             CanCreate = true,
                                             CanShare = true,
                                         },
                                 }
                        };
            }
        }
        /// <summary>
        /// Positional: Controls[0] is taken as Status1 only when exactly two controls are attached,
        /// otherwise null; the same rule applies to Label2 with Controls[1].
        /// </summary>
        protected ViewControllers.IViewtext Label1
        {
            get { return Controls.Count == 2 ? Controls[0] as ViewControllers.IViewtext : null; }
        }
        protected ViewControllers.IViewtext Label2
        {
            get { return Controls.Count == 2 ? Controls[1] as ViewControllers.IViewtext : null; }
        }
        private WaitForTrigger WaitForTrigger
        {
            get { return Command as WaitForTrigger; }
        }
        #region private callbacks

        /// <summary>
        /// The int cast truncates, so 4.9 seconds remaining is shown as 4.
        /// </summary>
        private void WaitForTrigger_TimeRemainingChanged(object sender, ValueEventArgs<TimeSpan> e)
        {
            Label1.Text = string.Format(Properties.Resources.WaitForTriggerSeconds, (int)e.Value.TotalSeconds);
        }
        /// <summary>
        /// The pattern string is shown as received, replacing the previous one.
        /// </summary>
        private void WaitForTrigger_BitPatternChanged(object sender, ValueEventArgs<string> e)
        {
            Label2.Text = e.Value;
        }
        /// <summary>
        /// Reads the command's current state instead of the event arguments; Running shows the
        /// waiting text, and any other state clears both labels.
        /// </summary>
        private void WaitForTrigger_CommandStateChanged(object sender, CommandStateEventArgs e)
        {
            if (Command.CommandState == CommandState.Running)
            {
                Label1.Text = Properties.Resources.WaitForTrigger;
            }
            else
            {
                Label1.Text = string.Empty;
                Label2.Text = string.Empty;
            }
        }

        #endregion


        #region overrides/callbacks

        /// <summary>
        /// All three checks must pass, because the handlers dereference both labels without null
        /// checks.
        /// </summary>
        protected override void Attach()
        {
            if (WaitForTrigger == null)
                return;
            if (Label1 == null)
                return;
            if (Label2 == null)
                return;

            WaitForTrigger.CommandStateChanged += WaitForTrigger_CommandStateChanged;
            WaitForTrigger.BitPatternChanged += WaitForTrigger_BitPatternChanged;
            WaitForTrigger.TimeRemainingChanged += WaitForTrigger_TimeRemainingChanged;
        }
        /// <summary>
        /// Unlike Attach, it skips the label checks; unsubscribing handlers that were never added
        /// changes nothing.
        /// </summary>
        protected override void Release()
        {
            if (WaitForTrigger == null)
                return;

            WaitForTrigger.CommandStateChanged -= WaitForTrigger_CommandStateChanged;
            WaitForTrigger.BitPatternChanged -= WaitForTrigger_BitPatternChanged;
            WaitForTrigger.TimeRemainingChanged -= WaitForTrigger_TimeRemainingChanged;
        }

        #endregion
    }
}
