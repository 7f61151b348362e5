/*
 * Builds and tears down the live display of a running experiment sequence. CreateControllers runs
 * its work on the GUI thread, through the WinForms control if one was given and otherwise through
 * the WPF dispatcher. That work has two passes. The first rewrites every command's realtime
 * behavior descriptors from its type. The second creates a provider for each descriptor of every
 * command that will run and binds it to controls from the shared ViewElementTable, creating
 * missing controls on the realtime display when allowed. ReleaseControllers undoes this and must
 * come before the next CreateControllers, which throws while providers still exist.
 */
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Maths.Commands;
using LanvaVan.Shared.RealtimeParameterUpdates;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils.Controls;
using static LanvaVan.Utils.Controls.Threadsafe;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Threading;

namespace LanvaVan.Shared.ExperimentMonitor
{
    #region ExperimentViewController
    /// <summary>
    /// ExperimentViewController - LanvaVan RealtimeBehaviorController for the display of an experiment view
    /// </summary>
    public class ExperimentViewController : IRealtimeBehaviorController
    {
        #region Constructors
        /// <summary>
        /// Create an ExperimentViewController
        /// </summary>
        /// <param name="dispatcher">Gui Thread Dispatcher (i.e WPF)</param>
        public ExperimentViewController(Dispatcher dispatcher) :
            this(null, dispatcher)
        {
        }

        /// <summary>
        /// Creates a controller that marshals through a WinForms control only, with no dispatcher.
        /// </summary>
        public ExperimentViewController(Control invoker)
            : this(invoker, null)
        {
        }

        /// <summary>
        /// Create an ExperimentViewController
        /// </summary>
        /// <param name="invoker">Gui Thread encapsulating Control (i.e Winforms)</param>
        /// <param name="dispatcher">Gui Thread Dispatcher (i.e WPF)</param>
        public ExperimentViewController(Control invoker, Dispatcher dispatcher) : this(invoker, dispatcher, new ViewElementTable())
        {
        }

        /// <summary>
        /// Create an ExperimentViewController with a ViewElementTable
        /// </summary>
        /// <param name="invoker">Gui Thread encapsulating Control (i.e Winforms)</param>
        /// <param name="dispatcher">Gui Thread Dispatcher (i.e WPF)</param>
        /// <param name="table">Userview Element Table</param>
        public ExperimentViewController(Control invoker, Dispatcher dispatcher, ViewElementTable table)
        {
            // The table is not checked for null; controls created later are stored in it under
            // their mapped roles, and non-persistent ones are taken out again on release.
            this.ViewTable = table;
            this.Invoker = invoker;
            this.Dispatcher = dispatcher;
        }
        #endregion

        /// <summary>
        /// Gets the view element table of this controller.
        /// </summary>
        /// <value>The view table.</value>
        public ViewElementTable ViewTable { get; }

        /// <summary>
        /// Controls this controller created on the realtime display; set by CreateControllersSafe
        /// and null again after release.
        /// </summary>
        private List<Control> Controls { get; set; } 
        /// <summary>
        /// When both are set, the WinForms control takes precedence over the dispatcher for thread
        /// marshalling.
        /// </summary>
        private Control Invoker { get; }
        private Dispatcher Dispatcher { get; }
        /// <summary>
        /// The sequence from the last CreateControllers; release and RemoveFromViewTable walk its
        /// commands, so it is cleared only at the very end of release.
        /// </summary>
        private ExtendedSequence ExtendedSequence { get; set; }

        #region IRealtimeBehaviorController Member

        /// <summary>
        /// Prepares providers for a sequence, blocking until the work has run on the GUI thread.
        /// </summary>
        public void CreateControllers(ExtendedSequence sequence)
        {
            // A non-null provider list means an earlier CreateControllers was not followed by
            // ReleaseControllers.
            if (Providers != null)
            {
                throw new ApplicationException("Controllers not released");
            }

            // Without a control or a dispatcher there is no way to reach the GUI thread.
            if (Invoker == null && Dispatcher == null)
            {
                throw new ApplicationException("Invoker or Dispatcher needed");
            }

            if (Invoker != null)
            {
                Control invokeControl;
                // When InvokeRequiredEx reports that a marshal is needed, it supplies the control
                // to invoke on; otherwise the caller is already on the GUI thread and the work
                // runs directly.
                if (Threadsafe.InvokeRequiredEx(Invoker, out invokeControl))
                {
                    invokeControl.Invoke(new CallMethodDelegate<ExtendedSequence>(CreateControllersSafe), sequence);
                }
                else
                {
                    CreateControllersSafe(sequence);
                }
            }
            else
            {
                // The dispatcher path always goes through Dispatcher.Invoke, which is synchronous
                // like Control.Invoke.
                if (Dispatcher != null)
                    Dispatcher.Invoke(new CallMethodDelegate<ExtendedSequence>(CreateControllersSafe), sequence);
            }
        }

        /// <summary>
        /// Runs on the GUI thread; resets the provider and control lists, so anything left from a
        /// previous cycle is dropped.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CreateControllersSafe(ExtendedSequence sequence)
        {
            // Create realtime provider list
            Providers = new List<RealtimeBehaviorProvider>();
            Controls = new List<Control>();
            ExtendedSequence = sequence;

            // First pass: the descriptor rewrite is applied to every collected command, including
            // those that will not run.
            foreach (IExecCommand command in CommandModel.CollectCommands<IExecCommand>(ExtendedSequence, null, null))
            {
                AddRealtimeBehaviorDescriptor(command);
            }

            // Create realtime behavior for every node & attach to controls
            foreach (var command in CommandModel.CollectCommands<IExecCommand>(ExtendedSequence, null, null))
            {
                // Second pass: providers and controls are created only for commands that will
                // actually execute.
                if (command.WillBeExecuted())
                {
                    foreach (RealtimeBehaviorDescriptor descriptor in command.RealtimeBehaviorDescriptors)
                    {
                        // A null return, meaning a required control is missing, is ignored, so
                        // that behavior is simply absent.
                        CreateAndAttachProvider(command, descriptor);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CreateControllers, this does nothing, without an error, when neither a control
        /// nor a dispatcher is set.
        /// </summary>
        public void ReleaseControllers()
        {
            // Make thread-safe
            if (Invoker != null)
            {
                Control invokeControl;
                if (Threadsafe.InvokeRequiredEx(Invoker, out invokeControl))
                {
                    invokeControl.Invoke(new CallMethodDelegate(ReleaseControllersSafe));
                }
                else
                {
                    ReleaseControllersSafe();
                }
            }
            else
            {
                if (Dispatcher != null)
                    Dispatcher.Invoke(new CallMethodDelegate(ReleaseControllersSafe));
            }
        }

        /// <summary>
        /// Order matters: function handlers and providers are released first, then created controls
        /// are removed, and ExtendedSequence is cleared last because RemoveFromViewTable still
        /// needs it.
        /// </summary>
        private void ReleaseControllersSafe()
        {
            // Release custom commands.
            foreach (var handler in CommandModel.CollectCommands<FunctionHandler>(ExtendedSequence, null, null))
            {
                // Detaches each function handler's command updater so it no longer feeds updates.
                if(handler!=null && handler.CommandUpdater!=null)
                    handler.CommandUpdater = null;
            }

            // Release realtime behavior providers
            if (Providers != null)
            {
                // Each provider gets ReleaseBehavior before the list is cleared and nulled; the
                // null lets CreateControllers run again.
                foreach (RealtimeBehaviorProvider provider in Providers)
                {
                    provider.ReleaseBehavior();
                }
                Providers.Clear();
                Providers = null;
            }

            // Created controls are removed only when the table holds a realtime display to take
            // them off.
            if (ViewTable.ContainsKey(ViewElementTable.ViewElements.RealtimeDisplay))
            {
                var display = ViewTable[ViewElementTable.ViewElements.RealtimeDisplay] as IRealtimeDisplay;

                if (display != null && Controls != null)
                {
                    Controls.ForEach(control =>
                    {
                        // Tag carries the Persistent flag set when the control was created; only
                        // controls tagged false are removed, so persistent ones stay on the
                        // display and in the view table.
                        if (control.Tag is bool && ((bool)control.Tag == false))
                        {
                            display.RemoveControl(control);
                            RemoveFromViewTable(control);
                        }
                    });
                }
            }
            if (Controls != null)
                Controls.Clear();
            Controls = null;
            ExtendedSequence = null;
        }

        /// <summary>
        /// Scans every role named by any descriptor of any command and removes each table entry
        /// that holds this exact control, so several roles sharing one control are all cleared.
        /// </summary>
        private void RemoveFromViewTable(Control control)
        {
            foreach (var command in CommandModel.CollectCommands<IExecCommand>(ExtendedSequence, null, null))
                foreach (RealtimeBehaviorDescriptor descriptor in command.RealtimeBehaviorDescriptors)
                    foreach (RealtimeBehaviorControl realtimeBehaviorControl in descriptor.RealtimeBehaviorControls)
                    {
                        var role = ViewElementTable.MapRole(realtimeBehaviorControl.Role);
                        // The object cast makes this a reference comparison.
                        if (ViewTable.ContainsKey(role) && ViewTable[role] == (object)control)
                            ViewTable.Remove(role);
                    }
        }

        /// <summary>
        /// Rewrites a command's descriptor list so that repeated calls don't pile up duplicates.
        /// Descriptors of every managed provider type are removed first, then the right ones are
        /// re-added from the command's type. Example: a non-SignalSetCommand carrying a plot
        /// descriptor sets plot, loses that descriptor in the removal, and gets it back at the plot
        /// step; a command without one gets no plot unless it is a SignalSetCommand.
        /// </summary>
        private void AddRealtimeBehaviorDescriptor(IExecCommand command)
        {
            var plot = false;

            // Remove obsolete behaviors
            var behaviorsToRemove = new List<RealtimeBehaviorDescriptor>();
            foreach (var behaviorDescriptor in command.RealtimeBehaviorDescriptors)
            {
                // Records whether a plot was already attached, so a command that had one keeps it
                // after the rewrite.
                if (behaviorDescriptor.RealtimeBehaviorProviderType
                    .FullName.Equals(typeof(RealtimeBehaviorPlot).FullName))
                {
                    if (!(command is SignalSetCommand))
                    {
                        plot = true;
                    }
                }

                // Types are matched by full name rather than by Type identity; every type listed
                // here is re-added below under some condition.
                if (behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorSampler).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorPlot).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorNodeOCP).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorNodeRepeatForeach).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorNodeRepeatCount).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorNodeTimedRepeat).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorWaitForTrigger).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorFHWait).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorScanNumber).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorReverseScan).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorFIAMeasurement).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorFHLevel).FullName) ||
                     behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeParameterUpdatesBehavior).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorPlotAdjustment).FullName) ||
                    behaviorDescriptor.RealtimeBehaviorProviderType
                        .FullName.Equals(typeof(RealtimeBehaviorNodeHighlight).FullName)
                    )
                {
                    behaviorsToRemove.Add(behaviorDescriptor);
                }
            }

            // Removal happens after the loop so the collection is not changed while it is being
            // enumerated.
            behaviorsToRemove.ForEach(d => command.RealtimeBehaviorDescriptors.Remove(d));

            // Each check below is independent, so a command matching several types or interfaces
            // receives several descriptors.
            if (command is ILocalSamplerSupport)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorSampler.Descriptor);
            }

            if (command is SignalSetCommand || plot)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlot.Descriptor);
            }

            if (command is FHRefDetermination)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeOCP.Descriptor);
            }

            if (command is ExecCommandForeach)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeRepeatForeach.Descriptor);
            }

            if (command is ExecCommandRepeatCount)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeRepeatCount.Descriptor);
            }

            if (command is ExecCommandTimedRepeat)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeTimedRepeat.Descriptor);
            }

            if (command is WaitForTrigger)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorWaitForTrigger.Descriptor);
            }

            if (command is FHWait)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorFHWait.Descriptor);
            }

            if (command is IScanRateSupport)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorScanNumber.Descriptor);
            }

            if (command is FHCyclicVoltammetry2)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorReverseScan.Descriptor);
            }

            // The multi-parameter foreach reuses the repeat-count descriptor, not the foreach one.
            if (command is ExecCommandMultiParamForeach)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeRepeatCount.Descriptor);
            }

            if (command is FIAMeasurement)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorFIAMeasurement.Descriptor);
            }

            if (command is FHLevel)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorFHLevel.Descriptor);
            }

            // Commands whose view data ID is "HiddenMathParser" get no parameter-update behavior.
            if (command is IRealtimeParameterUpdates &&
                command.ViewDataID != "HiddenMathParser")
            {
                try
                {
                    command.RealtimeBehaviorDescriptors.Add(RealtimeParameterUpdatesBehavior.Descriptor);
                }
                catch (TypeLoadException)
                {
                    // Its control is WPF: where WPF is missing (Mono) the behaviour is left out, as
                    // it is when the view table holds no such control.
                }
            }

            // Applies when the command is itself an ExtendedSequence.
            if (command is ExtendedSequence)
            {
                command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorPlotAdjustment.Descriptor);
            }

            // Every command ends up with the node-highlight descriptor, added last.
            command.RealtimeBehaviorDescriptors.Add(RealtimeBehaviorNodeHighlight.Descriptor);
        }

        /// <summary>
        /// Works in three passes over the descriptor's controls. First it checks that every role
        /// can be satisfied. Then it creates the creatable controls that are missing. Finally it
        /// hands the controls to the provider, in descriptor order. It returns null if a role is
        /// neither in the table nor creatable; the provider made on the first line is then neither
        /// attached nor added to Providers.
        /// </summary>
        public RealtimeBehaviorProvider CreateAndAttachProvider(IExecCommand command, RealtimeBehaviorDescriptor descriptor)
        {
            RealtimeBehaviorProvider provider = descriptor.CreateRealtimeBehaviorProvider(command);
            provider.Parent = this;
            foreach (RealtimeBehaviorControl realtimeBehaviorControl in descriptor.RealtimeBehaviorControls)
            {
                // All or nothing: a single missing control that cannot be created aborts before
                // any control is made.
                if (!ViewTable.ContainsKey(ViewElementTable.MapRole(realtimeBehaviorControl.Role)) && 
                    realtimeBehaviorControl.CanCreate == false)
                    return null;
            }

            foreach (RealtimeBehaviorControl realtimeBehaviorControl in descriptor.RealtimeBehaviorControls)
            {
                if (!ViewTable.ContainsKey(ViewElementTable.MapRole(realtimeBehaviorControl.Role)) &&
                    realtimeBehaviorControl.CanCreate)
                {
                    // Test comparability between realtime control type and user control
                    Type controlType = realtimeBehaviorControl.Type;
                    // Walks up the base types until reaching the WinForms Control. For a type
                    // derived from UserControl the chain goes UserControl, ContainerControl,
                    // ScrollableControl, Control and matches. A type outside that hierarchy ends
                    // with null.
                    while(controlType != null && controlType.Equals(typeof(System.Windows.Forms.Control))==false)
                    {
                        controlType = controlType.BaseType;
                    }

                    // Only WinForms control types can be created on the display; other types are
                    // not created here.
                    if (controlType != null && controlType.Equals(typeof(System.Windows.Forms.Control)))
                    {
                        var display = ViewTable[ViewElementTable.ViewElements.RealtimeDisplay] as IRealtimeDisplay;
                        if (display != null)
                        {

                            var newcontrol = display.CreateControl(realtimeBehaviorControl.Type);
                            // Read back at release to decide whether this control is removed.
                            newcontrol.Tag = realtimeBehaviorControl.Persistent;
                            // The Close item removes the control from the display only; the view
                            // table entry and the Controls list still hold it, so release still
                            // processes it.
                            newcontrol.ContextMenu = new ContextMenu(new MenuItem[] 
                                    { new MenuItem("Close", 
                                        (object c,EventArgs d) => {
                                                                    display.RemoveControl(newcontrol);
                                                                  }) });
                            // Storing it under the mapped role lets later descriptors and the
                            // collection pass below find it.
                            ViewTable[ViewElementTable.MapRole(realtimeBehaviorControl.Role)] = newcontrol;
                            Controls.Add(newcontrol);
                            display.AddControl(newcontrol,true,false,null);
                        }
                    }
                }
            }

            // New loop which enumerates all now created controls
            var behaviorControlList = new List<object>();
            // Every role is expected to be in the table by now; the list keeps the order of
            // RealtimeBehaviorControls, which is the order the provider receives.
            foreach (RealtimeBehaviorControl realtimeBehaviorControl in descriptor.RealtimeBehaviorControls)
            {
                var behaviorControl = ViewTable[ViewElementTable.MapRole(realtimeBehaviorControl.Role)];
                behaviorControlList.Add(behaviorControl);
            }

            provider.AttachBehavior(behaviorControlList);
            // Added to the list only after a successful attach, so release calls ReleaseBehavior
            // only on attached providers.
            Providers.Add(provider);
            return provider;
        }

        /// <summary>
        /// Releases one provider and drops it from the list; controls it used stay on the display
        /// and in the view table.
        /// </summary>
        public void ReleaseProvider(RealtimeBehaviorProvider provider)
        {
            provider.ReleaseBehavior();
            Providers.Remove(provider);
        }

        /// <summary>
        /// Gets the list of realtime providers created by this controller.
        /// </summary>
        /// <value>A list of realtime providers.</value>
        public IList<RealtimeBehaviorProvider> Providers { get; private set; }

        #endregion IRealtimeBehaviorController Member
    }
    #endregion
}
