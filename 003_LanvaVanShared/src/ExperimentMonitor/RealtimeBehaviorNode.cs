/*
 * Tree-view behaviours that mirror a running sequencer command in its tree node. Each class
 * exposes a static Descriptor naming its provider type and the controls it needs: a shareable tree
 * view, plus a status text for the timed repeat. Attach subscribes to command events and Release
 * removes them. Handlers marshal onto the tree view's UI thread with Control.Invoke, then find the
 * command's node and change its highlight or text. The repeat variants show an iteration label
 * when each iteration starts and restore the original node text when it finishes.
 */
using System;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.ExperimentMonitor
{
    public abstract class RealtimeBehaviorNode : RealtimeBehaviorProvider
    {
        #region DelegateUpdateHandler

        /// <summary>
        /// Matches UpdateHandler and RepeatStarted, so either can be passed to Control.Invoke
        /// together with its event arguments.
        /// </summary>
        protected delegate void DelegateUpdateHandler(EventArgs e);

        #endregion


        /// <summary>
        /// A new descriptor is built on every read, so derived Descriptor properties can change the
        /// provider type or add controls without affecting other classes.
        /// </summary>
        public static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                return new RealtimeBehaviorDescriptor
                           {
                               RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNode),
                               RealtimeBehaviorControls =
                                    {
                                       new RealtimeBehaviorControl
                                       {
                                           Type = typeof (ViewControllers.IEcoTreeview),
                                           Role = "TreeView",
                                           CanShare = true
                                       }
                                    }
                           };
            }
        }

        public RealtimeBehaviorNode(IExecCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Looked up on every access: the first control implementing IEcoTreeview, or null when
        /// none is attached.
        /// </summary>
        protected ViewControllers.IEcoTreeview Treeview
        {
            get
            {
                foreach (var o in Controls)
                {
                    if (o is ViewControllers.IEcoTreeview)
                        return (o as ViewControllers.IEcoTreeview);
                }
                return null;
            }
        }

        /// <summary>
        /// The tree view is cast to a WinForms Control so Invoke runs UpdateHandler on the thread
        /// that owns its handle; the thread raising the event waits until it returns. Without a
        /// tree view the event is ignored.
        /// </summary>
        protected void Event_UpdateHandler(object sender, EventArgs e)
        {
            if (Treeview != null)
            {
                ((System.Windows.Forms.Control)Treeview).Invoke(new DelegateUpdateHandler(UpdateHandler), e);
            }
        }

        /// <summary>
        /// Runs on the UI thread and receives the original event arguments unchanged.
        /// </summary>
        protected abstract void UpdateHandler(EventArgs e);
    }

    /// <summary>
    /// Highlights the command's node while the command is running.
    /// </summary>
    public class RealtimeBehaviorNodeHighlight : RealtimeBehaviorNode
    {
        public RealtimeBehaviorNodeHighlight(IExecCommand command) : base(command)
        {
        }

        /// <summary>
        /// Hides the base Descriptor: it takes a fresh copy and swaps in this provider type.
        /// </summary>
        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNode.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeHighlight);
                return descriptor;
            }
        }

        /// <summary>
        /// Subscribes only when a command and a tree view are both present, otherwise the node
        /// would never be found.
        /// </summary>
        protected override void Attach()
        {
            if (Command == null)
                return;

            if (Treeview == null)
                return;

            Command.CommandStateChanged += Event_UpdateHandler;
        }

        /// <summary>
        /// Does not check the tree view; removing a handler that was never added leaves the event
        /// unchanged.
        /// </summary>
        protected override void Release()
        {
            if (Command == null)
                return;

            Command.CommandStateChanged -= Event_UpdateHandler;
        }

        protected override void UpdateHandler(EventArgs e)
        {
            try
            {
                var node = Treeview.FindTreeNode(Command);

                if (null != node)
                {
                    // The arguments are cast to CommandStateEventArgs, so the node is highlighted
                    // only while the state is Running and cleared for every other state; a failed
                    // cast or lookup is caught and written to the console.
                    node.HighLight = ((CommandStateEventArgs)e).CommandState == CommandState.Running;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Writes the reference value into the node text each time the command reports that it has
    /// determined a reference.
    /// </summary>
    public class RealtimeBehaviorNodeOCP : RealtimeBehaviorNode
    {
        public RealtimeBehaviorNodeOCP(IExecCommand command)
            : base(command)
        {
        }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNode.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeOCP);
                return descriptor;
            }
        }

        protected override void Attach()
        {
            // FHRefDetermination is null for any other command type, so nothing is subscribed.
            if (FHRefDetermination == null)
                return;

            FHRefDetermination.ReferenceDetermined += Event_UpdateHandler;
        }

        protected override void Release()
        {
            if (FHRefDetermination == null)
                return;

            FHRefDetermination.ReferenceDetermined -= Event_UpdateHandler;
        }

        private LanvaVan.Renteria.FunctionHandlers.FHRefDetermination FHRefDetermination
        {
            get { return Command as LanvaVan.Renteria.FunctionHandlers.FHRefDetermination; }
        }

        protected override void UpdateHandler(EventArgs e)
        {
            try
            {
                var node = Treeview.FindTreeNode(Command);

                if (null != node)
                {
                    // "#0.000" gives three decimals and at least one integer digit; text "Ref"
                    // with value 0.12345 becomes "Ref: 0.123 V".
                    node.Text = string.Format("{0}: {1:#0.000} V", Command.Text, FHRefDetermination.ReferenceValue);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Base for repeat commands: during an iteration the node shows a subclass label, and between
    /// iterations it shows the text captured at Attach.
    /// </summary>
    public abstract class RealtimeBehaviorNodeRepeat : RealtimeBehaviorNode
    {
        /// <summary>
        /// Incremented at every iteration start and not reset anywhere in this file, so it keeps
        /// counting for as long as the provider lives; only the timed repeat label reads it.
        /// </summary>
        protected int _count;

        public RealtimeBehaviorNodeRepeat(IExecCommand command)
            : base(command)
        {
        }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNode.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeRepeat);
                return descriptor;
            }
        }

        protected string InitialText { get; set; }

        protected override void Attach()
        {
            if (ExecCommandRepeat == null)
                return;

            // Captured before subscribing so UpdateHandler can restore the node text after each
            // iteration.
            InitialText = Command.Text;
            // Iteration start marshals RepeatStarted, and iteration end goes through
            // Event_UpdateHandler to UpdateHandler, which restores InitialText.
            ExecCommandRepeat.RepeatIterationStart += ExecCommandRepeat_RepeatIterationStart;
            ExecCommandRepeat.RepeatIterationFinished += Event_UpdateHandler;
        }

        protected override void Release()
        {
            if (ExecCommandRepeat == null)
                return;

            ExecCommandRepeat.RepeatIterationStart -= ExecCommandRepeat_RepeatIterationStart;
            ExecCommandRepeat.RepeatIterationFinished -= Event_UpdateHandler;
        }

        /// <summary>
        /// Same marshalling as Event_UpdateHandler, but it targets RepeatStarted so the counter
        /// label is shown.
        /// </summary>
        void ExecCommandRepeat_RepeatIterationStart(object sender, RepeatEventArgs e)
        {
            if (Treeview != null)
                ((System.Windows.Forms.Control)Treeview).Invoke(new DelegateUpdateHandler(RepeatStarted), e);
        }

        /// <summary>
        /// Label shown while an iteration runs; each subclass builds it from InitialText.
        /// </summary>
        protected abstract string Text { get; }

        /// <summary>
        /// _count is incremented before the label is read, so the first iteration of a timed repeat
        /// shows 1.
        /// </summary>
        protected void RepeatStarted(EventArgs e)
        {
            _count++;
            try
            {
                var node = Treeview.FindTreeNode(Command);

                if (null != node)
                {
                    node.Text = Text;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
            }
        }

        protected override void UpdateHandler(EventArgs e)
        {
            try
            {
                var node = Treeview.FindTreeNode(Command);

                if (null != node)
                {
                    node.Text = InitialText;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Null when the command is not an ExecCommandRepeat2, in which case Attach and Release do
        /// nothing.
        /// </summary>
        protected ExecCommandRepeat2 ExecCommandRepeat
        {
            get { return Command as ExecCommandRepeat2; }
        }

    }

    public class RealtimeBehaviorNodeRepeatForeach : RealtimeBehaviorNodeRepeat
    {
        public RealtimeBehaviorNodeRepeatForeach(IExecCommand command) : base(command)
        { }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNodeRepeat.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeRepeatForeach);
                return descriptor;
            }
        }

        /// <summary>
        /// With NrOfRepeats 5 and Repeat 4, nr is 1, so the label reads "Name (#1/5=v)" with v
        /// taken from RangeCollection[0]; nr is treated as 1-based.
        /// </summary>
        protected override string Text
        {
            get
            {
                var foreachCommand = Command as LanvaVan.Maths.Commands.ExecCommandForeach;
                int nrOfRepeat = ExecCommandRepeat.NrOfRepeats;
                int nr = nrOfRepeat - ExecCommandRepeat.Repeat;
                return string.Format("{0} (#{1}/{2}={3})", InitialText, nr, nrOfRepeat, foreachCommand.Values.RangeCollection[nr - 1]);
            }
        }
    }

    public class RealtimeBehaviorNodeRepeatCount : RealtimeBehaviorNodeRepeat
    {
        public RealtimeBehaviorNodeRepeatCount(IExecCommand command)
            : base(command)
        {
        }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNodeRepeat.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeRepeatCount);
                return descriptor;
            }
        }

        protected override string Text
        {
            get
            {
                // Same position arithmetic as the foreach label without the value: NrOfRepeats 3
                // and Repeat 1 give "Name (#2/3)".
                int nrOfRepeat = ExecCommandRepeat.NrOfRepeats;
                int nr = nrOfRepeat - ExecCommandRepeat.Repeat;
                return string.Format("{0} (#{1}/{2})", InitialText, nr, nrOfRepeat);
            }
        }
    }

    public class RealtimeBehaviorNodeTimedRepeat : RealtimeBehaviorNodeRepeat
    {
        public RealtimeBehaviorNodeTimedRepeat(IExecCommand command)
            : base(command)
        {
        }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = RealtimeBehaviorNodeRepeat.Descriptor;
                descriptor.RealtimeBehaviorProviderType = typeof(RealtimeBehaviorNodeTimedRepeat);
                // Adds a creatable, shareable status text on top of the inherited tree view entry;
                // it receives the countdown before the next iteration.
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl
                {
                    Type = typeof(ViewControllers.IViewtext),
                    Role = "Status1",
                    CanCreate = true,
                    CanShare = true
                });

                return descriptor;
            }
        }

        /// <summary>
        /// The Delayed subscription is added before base.Attach and is kept even if base.Attach
        /// returns early; Release removes it in the same order.
        /// </summary>
        protected override void Attach()
        {
            var timedRepeat = Command as ExecCommandTimedRepeat;
            if (timedRepeat != null)
                timedRepeat.Delayed += TimedRepeat_Delayed;
            base.Attach();
        }

        protected override void Release()
        {
            var timedRepeat = Command as ExecCommandTimedRepeat;
            if (timedRepeat != null)
                timedRepeat.Delayed -= TimedRepeat_Delayed;
            base.Release();
        }

        /// <summary>
        /// Not marshalled through Invoke, so the text is set on the thread raising Delayed. A
        /// positive delay is passed as fractional seconds, for example 2.5, to the NextRepeat
        /// resource format; zero or a negative delay clears the text.
        /// </summary>
        private void TimedRepeat_Delayed(object sender, ValueEventArgs<TimeSpan> e)
        {
            var textControl = Controls.OfType<ViewControllers.IViewtext>().FirstOrDefault();
            if (textControl != null)
            {
                if (e.Value.TotalSeconds > 0)
                {
                    textControl.Text = string.Format(Properties.Resources.NextRepeat, e.Value.TotalSeconds);
                }
                else
                {
                    textControl.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses the provider's own _count rather than the command's Repeat, so the third iteration
        /// start gives "Name (#3/N)".
        /// </summary>
        protected override string Text
        {
            get
            {
                int nrOfRepeat = ExecCommandRepeat.NrOfRepeats;
                return string.Format("{0} (#{1}/{2})", InitialText, _count, nrOfRepeat);
            }
        }
    }
}
