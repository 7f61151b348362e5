using System;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.FunctionHandlers {
    [Serializable]
    public abstract class FHHold : FunctionHandler {
        /// <summary>
        /// Value index written by Done to let a running sequence resume past this hold.
        /// </summary>
        private const int Value_Index_Set_TriggerCommandToResume = 30;

        public FHHold() {
            LocalizedText = Name = "FHHold";
        }
        
        /// <summary>
        /// Not serialized, so a deserialized hold starts out as not running in sequence.
        /// </summary>
        [NonSerialized]
        private bool _runsInSequence = false;

        public bool RunsInSequence {
            get { return _runsInSequence; }
            set { _runsInSequence = value; }
        }

        /// <summary>
        /// When true, an embedded object is created even if the hold runs outside a sequence.
        /// </summary>
        public abstract bool AlwaysNeedsEmbeddedObject {
            get;
        }

        /// <summary>
        /// With neither flag set no embedded object exists, so EFHHold is null and must not be
        /// used.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl) {
            if (RunsInSequence || AlwaysNeedsEmbeddedObject) {
                if (fcl == null) throw new ArgumentException("FHHold.CreateEmbeddedObject; fcl == null");
                return new EFHHold(fcl);
            } else {
                return null;
            }
        }

        private EFHHold EFHHold {
            get { return EFunctionHandler as EFHHold; }
        } 

        /// <inheritdoc/>
        /// <remarks>
        /// If the <see cref="FHHold"/> does not run in sequence the value of _state is returned.
        /// </remarks>
        public override CommandState CommandState {
            // Outside a sequence the state is kept locally in _state rather than taken from the
            // base.
            get { return RunsInSequence ? base.CommandState : _state; }
        }

        protected override void OnCommandStateChange(CommandStateEventArgs e) {
            base.OnCommandStateChange(e);
            if (e.CommandState == CommandState.Running) {
                // On Running, the derived action runs only if the hold will execute; otherwise it
                // finishes at once.
                if (WillBeExecuted()) ActOnCommandInHold2(); else Done();
            }
        }

        /// <inheritdoc/>
        public override int ReleaseConnection() {
            // Without a connection only the subcomponents are released and 0 is returned.
            if (IsConnected) return base.ReleaseConnection();
            else {
                ReleaseSubComponents();
                return 0;          
            }
        }

        /// <inheritdoc/> 
        /// <remarks>
        /// If the <see cref="FHHold"/> runs in sequence the base method is called. Otherwise
        /// <see cref="CommandState"/> is set to running.
        /// </remarks> 
        public override void OnStart(object[] args) {
            if (RunsInSequence) base.OnStart(args); else
            CommandState = CommandState.Running;
        }

        /// <inheritdoc/>
        /// <remarks>
        /// If the <see cref="FHHold"/> runs in sequence the base method is called. Otherwise
        /// <see cref="CommandState"/> is set to <see cref="CommandState.Stopped">Stopped</see>.
        /// </remarks>
        public override void OnStop() {
            if (RunsInSequence) base.OnStop(); else
            CommandState = CommandState.Stopped;
        }

        /// <inheritdoc/>  
        /// <remarks>
        /// If the <see cref="FHHold"/> runs in sequence the base method is called. Otherwise
        /// <see cref="CommandState"/> is set to <see cref="CommandState.Aborted">Aborted</see>.
        /// </remarks>
        public override void OnAbort() {
            if (RunsInSequence) base.OnAbort(); else
            CommandState = CommandState.Aborted;
        }

        /// <inheritdoc/> 
        /// <remarks>
        /// If the <see cref="FHHold"/> runs in sequence the base method is called. Otherwise
        /// the root of its <see cref="CommandModel"/> is aborted.
        /// </remarks>      
        public override void OnAbortTotal() {
            // Outside a sequence there is no sequence abort to delegate to, so the whole command
            // tree is aborted from its root.
            if (RunsInSequence) base.OnAbortTotal(); else
            CommandModel.FindRootOfCommandModel(this).Abort();
        }

        /// <summary>
        /// For <see cref="FHHold">FHHolds</see> which commands change instrument variables
        /// this function can be implemented in derived classes to change instrument variables.
        /// </summary>
        public virtual void ActOnCommandInHold2() { }

        public override void SyncEmbeddedToHost() {
            base.SyncEmbeddedToHost();
            // Reassigning the current state makes any setter side effects run again after syncing
            // from the embedded object.
            CommandState = CommandState;
        }

        public void Done() {
            // In a sequence, completion is signalled to the embedded object; otherwise the local
            // state becomes EmbeddedDone.
            if (RunsInSequence) EFHHold.SetValue(Value_Index_Set_TriggerCommandToResume, 0); else
            CommandState = LanvaVan.Utils.Sequencer.CommandState.EmbeddedDone;
        }
    }

    internal class EFHHold : EFunctionHandler
    {
        public EFHHold(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : base(0, fcl)
        {
            // Hold_Create (30) also matches the value index that Done writes.
            _handle = CreateEmbeddedObject(FGH.AST.GroupId, FGH.AST.FunctionId.Hold_Create);
        }

        /// <summary>
        /// To be used to release embedded objects.
        /// </summary> 
        protected override void ReleaseEmbeddedObjects() {
            GetValue(Value_index_Get_Release);
        }
    }
}
