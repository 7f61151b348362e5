/*
 * Connects a command's state to the shared update control. Attach subscribes to state changes. A
 * command that enters Running is added to the control, and any other state removes it. Release
 * unsubscribes and removes the command.
 */
using System;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.RealtimeParameterUpdates
{
    /// <summary>
    /// Realtime behavior provider that enables interfrace to
    /// update specific command properties.
    /// </summary>
    class RealtimeParameterUpdatesBehavior : RealtimeBehaviorProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RealtimeParameterUpdatesBehavior(IExecCommand command) : base(command)
        {
        }

        /// <summary>
        /// Descriptor, which is used to register this provider within the BehaviorProviderStore.
        /// </summary>
        new static public RealtimeBehaviorDescriptor Descriptor
        {
            // Each read builds a new descriptor. It registers this provider type with one
            // shareable RealtimeParameterUpdateControl under the role shown.
            get
            {
                return new RealtimeBehaviorDescriptor
                {
                    RealtimeBehaviorProviderType = typeof(RealtimeParameterUpdatesBehavior),
                    RealtimeBehaviorControls =
                    {
                        new RealtimeBehaviorControl
                        {
                            Type = typeof(RealtimeParameterUpdateControl),
                            Role = "RealtimeParameterUpdateControl",
                            CanShare = true
                        }
                    }
                };
            }
        }

        private RealtimeParameterUpdateControl UpdateControl
        {
            // Returns null when no such control has been provided, and every caller checks for
            // that.
            get { return Controls.OfType<RealtimeParameterUpdateControl>().FirstOrDefault(); }
        }

        protected override void Attach()
        {
            if (Command != null)
                Command.CommandStateChanged += Command_CommandStateChanged;
        }

        protected override void Release()
        {
            if (Command != null)
            {
                Command.CommandStateChanged -= Command_CommandStateChanged;
                // UpdateControl is checked for null here, as in the state handler.
                if (UpdateControl != null)
                    UpdateControl.RemoveCommand(Command as IRealtimeParameterUpdates);
            }
        }

        private void Command_CommandStateChanged(object sender, CommandStateEventArgs e)
        {
            if (UpdateControl != null)
            {
                // A sender that does not implement IRealtimeParameterUpdates becomes null here,
                // and the control ignores a null command.
                if (e.CommandState == CommandState.Running)
                    UpdateControl.AddCommand(sender as IRealtimeParameterUpdates);
                else
                    UpdateControl.RemoveCommand(sender as IRealtimeParameterUpdates);
            }
        }
    }
}
