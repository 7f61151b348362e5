/*
 * Runs a group of child steps several times as one control step and keeps a copy of each pass as
 * the step's new children. OnStart saves the live children in OriginalCommands and runs them
 * through an inner ExecCommandSequence once per pass. After each pass it clones that sequence into
 * a temporary collection and resets the live steps with ClearRepeatCommands. At the end, the
 * collected clones replace the step's own children. While the passes run, Commands returns the
 * temporary collection; between passes, commands picked by DetermineRerunables run again, and
 * RevertToOriginal restores the children when an outer repeat resets this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using LanvaVan.Renteria;

using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

namespace LanvaVan.Utils.Sequencer
{
    /// <summary>
    /// Abstract: a concrete subclass must override NrOfRepeats, because OnStart reads it to set the
    /// pass count and the getter here throws NotSupportedException.
    /// </summary>
    [Serializable]
    public abstract class ExecCommandRepeat2 : ExecCommandSequence
    {
        /// <summary>
        /// The event fields are left out of serialization, so subscribers are not copied when a
        /// pass is cloned or a step is loaded; in that case the fields start as null, which is why
        /// the raise methods check for null.
        /// </summary>
        [NonSerialized]
        private EventHandler<RepeatEventArgs> _repeatIterationStarting;

        [NonSerialized]
        private EventHandler _repeatInterationFinished;

        public event EventHandler<RepeatEventArgs> RepeatIterationStart
        {
            add
            {
                this._repeatIterationStarting += value;
            }
            remove
            {
                this._repeatIterationStarting -= value;
            }
        }

        public event EventHandler RepeatIterationFinished
        {
            add
            {
                this._repeatInterationFinished += value;
            }
            remove
            {
                this._repeatInterationFinished -= value;
            }
        }

        /// <summary>
        /// Raised at the top of every pass, after Repeat has been lowered, with the inner sequence
        /// that is about to run.
        /// </summary>
        protected void OnRepeatIterationStarting(RepeatEventArgs e)
        {
            if (this._repeatIterationStarting != null)
                this._repeatIterationStarting(this, e);
        }

        /// <summary>
        /// Raised from the finally block of each pass, after the live steps are reset, so it fires
        /// even when cloning the pass failed.
        /// </summary>
        protected void OnRepeatIterationFinished(EventArgs e)
        {
            if (_repeatInterationFinished != null)
                _repeatInterationFinished(this, e);
        }

        private CommandCollection _storedRepeats;

        /// <summary>
        /// Holds one clone per finished pass. It is non-null only while OnStart runs, and during
        /// that time it stands in for the real children in Commands.
        /// </summary>
        [NonSerialized]
        private CommandCollection _temporaryCommands;

        /// <summary>
        /// The children as they were before the passes ran; RevertToOriginal restores from it, and
        /// Shutdown reaches the original steps through it.
        /// </summary>
        [NonSerialized]
        protected CommandCollection _originalCollection;

        /// <summary>
        /// Every parameter of the whole command tree, gathered in OnStart without duplicates and
        /// passed to the clone helper with each pass; it persists across runs until Shutdown.
        /// </summary>
        [NonSerialized]
        private List<ICommandParameter> OutsideParameters;

        /// <summary>
        /// Adds the Repeat parameter (passes still to run) and RepeatNumber (output); OnStart
        /// overwrites Repeat from NrOfRepeats before the first pass, and SetParent links the
        /// parameters to this step.
        /// </summary>
        public ExecCommandRepeat2()
        {

            LocalizedText = Name = "ExecCommandRepeat";

            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Repeat, ParameterNames.param_Repeat, new ParameterObject(-1)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.RepeatNumber, ParameterNames.RepeatNumber, new ParameterObject(0), IParameterDirection.Out));

            this._storedRepeats = new CommandCollection(this);
            CommandParameters13.SetParent(this);

        }

        /// <summary>
        /// Wraps an existing collection of child steps as the commands to repeat.
        /// </summary>
        public ExecCommandRepeat2(CommandCollection commandCollection)
            : base(commandCollection)
        {
            LocalizedText = Name = "ExecCommandRepeat";
            Commands = commandCollection;

            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Repeat, ParameterNames.param_Repeat, new ParameterObject(true)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.RepeatNumber, ParameterNames.RepeatNumber, new ParameterObject(0), IParameterDirection.Out));
            this._storedRepeats = new CommandCollection(this);
        }

        public class ParameterNames
        {
            public const string param_Repeat = "Repeat";
            public const string RepeatNumber = "RepeatNumber";
        }

        /// <summary>
        /// Passes still to run: OnStart sets it to NrOfRepeats and lowers it by one at the top of
        /// each pass, so it reads 0 during the last pass.
        /// </summary>
        public virtual int Repeat
        {
            get { return this.CommandParameters13[ParameterNames.param_Repeat].ValueAsInt; }
            set { this.CommandParameters13[ParameterNames.param_Repeat].Value = value; }
        }

        /// <summary>
        /// Total number of passes; this class has no value of its own, so each concrete subclass
        /// supplies one.
        /// </summary>
        public virtual int NrOfRepeats
        {
            get
            {
                throw new NotSupportedException("ExecCommandRepeat.get_NrOfRepeats");
            }
            set { throw new NotSupportedException("ExecCommandRepeat.set_NrOfRepeats"); }
        }

        /// <summary>
        /// Output parameter holding the number of the pass now running; Repeat_ValueChanged keeps
        /// it equal to NrOfRepeats minus Repeat.
        /// </summary>
        public virtual int RepeatNumber
        {
            get { return this.CommandParameters13["RepeatNumber"].ValueAsInt; }
            set { this.CommandParameters13["RepeatNumber"].Value = value; }
        }

        /// <summary>
        /// During OnStart this returns the clones gathered so far, not the live children, which run
        /// inside the inner sequence; the setter writes the real collection.
        /// </summary>
        public override CommandCollection Commands
        {
            get
            {
                return this.TemporaryCommands ?? base.Commands;
            }
            set
            {
                base.Commands = value;
            }
        }

        private CommandCollection TemporaryCommands
        {
            get { return _temporaryCommands; }
            set { _temporaryCommands = value; }
        }

        /// <summary>
        /// Created on first use with this step as parent, so Shutdown and RevertToOriginal can use
        /// it before any run.
        /// </summary>
        public CommandCollection OriginalCommands
        {
            get
            {
                if (this._originalCollection == null)
                    this._originalCollection = new CommandCollection(this);
                return this._originalCollection;
            }
        }

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Control; }
        }

        /// <summary>
        /// Labels the inner sequence with its pass number before it runs: with NrOfRepeats 3,
        /// Repeat is 2, 1 and 0 in the three passes, giving #1, #2 and #3.
        /// </summary>
        protected virtual void StartingIteration(ExecCommandSequence sequence)
        {
            sequence.Text = string.Format("#{0}", NrOfRepeats - this.Repeat);
            sequence.Name = this.Name;
            sequence.SetTimeStamp(DateTime.Now);
        }

        /// <summary>
        /// Only an abort of the pass is copied to this step, which stops the loop in OnStart
        /// through the IsFinished check; any other end state lets the next pass follow.
        /// </summary>
        protected virtual void ExitIteration(ExecCommandSequence sequence)
        {
            switch (sequence.CommandState)
            {
                case CommandState.Aborted:
                case CommandState.TotalAborted:
                    CommandState = sequence.CommandState;
                    break;
            }
        }

        protected override void OnPrepare(object[] args)
        {
            base.OnPrepare(args);
        }

        /// <summary>
        /// Removes the handler that OnStart attaches, so a later run does not subscribe it a second
        /// time.
        /// </summary>
        protected override void OnComplete(object[] args)
        {
            base.OnComplete(args);
            if (this.CommandParameters13.Contains(ParameterNames.param_Repeat))
            {
                this.CommandParameters13[ParameterNames.param_Repeat].ValueChanged -= new ValueChangeEventHandler(Repeat_ValueChanged);
            }
        }

        /// <summary>
        /// Builds the execution list, its timed form and the list of rerunables once, before any
        /// pass; every pass then reuses them.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            OnStarting(EventArgs.Empty);
            var sequence = new List<IExecCommand>();
            BuildSequence(new List<ICommand>(this.Commands), sequence);

            var timed = BuildTimedSequence(sequence, null, false, ProcessorType.USB_IF030);

            DetermineRerunables(sequence);

            Exception exception = null;

            // Saves the children as they are now, so RevertToOriginal can restore them after the
            // pass clones have replaced them.
            OriginalCommands.Clear();
            OriginalCommands.AddRange(this.Commands);

            // The live children run inside this inner sequence. Its active-command changes are
            // forwarded as this step's own, and it uses the settings merged for this step.
            var repeatCommand = new ExecCommandSequence();
            repeatCommand.Commands.AddRange(this.Commands);
            repeatCommand.ActiveCommandChanged += new SequencerEventHandler(repeatCommand_ActiveCommandChanged);
            repeatCommand.GeneralSettingsTable = CommandModel.MergeGeneralSettingsTable(this);

            // From here until the end of OnStart, Commands returns this collection of finished
            // passes.
            this.TemporaryCommands = new CommandCollection();
            this.TemporaryCommands.Parent = this;

            // Collected from the root of the tree; duplicates are skipped because the list lives
            // across runs. Each nested repeat gets its own copy of the list, so its runs do not
            // change this one.
            List<ICommandParameter> allParameters = CommandModel.FindAllCommandParameters(CommandModel.FindRootOfCommandModel(this));
            if (OutsideParameters == null)
                OutsideParameters = new List<ICommandParameter>();
            allParameters.ForEach(p =>
            {
                if (!OutsideParameters.Contains(p))
                    OutsideParameters.Add(p);
            });
            foreach (ExecCommandRepeat2 child in CommandModel.CollectCommands<ExecCommandRepeat2>(repeatCommand))
                child.OutsideParameters = new List<ICommandParameter>(OutsideParameters);

            // Recomputes RepeatNumber on every change of Repeat; with three passes it reads 1, 2
            // and 3 while they run.
            if(this.CommandParameters13.Contains(ParameterNames.param_Repeat))
            {
                this.CommandParameters13[ParameterNames.param_Repeat].ValueChanged += new ValueChangeEventHandler(Repeat_ValueChanged);
            }
            this.Repeat = this.NrOfRepeats;
            
            // A count of 0 or less runs no passes. The loop also ends
            // once the step is finished, for example after an abort.
            while (Repeat > 0 && !this.CommandState.IsFinished())
            {
                // Lowered before the pass runs, so during the last pass RepeatNumber equals
                // NrOfRepeats.
                Repeat--;
                OnRepeatIterationStarting(new RepeatEventArgs(repeatCommand));
                StartingIteration(repeatCommand);
                OnStart(args, sequence, timed);
                ExitIteration(repeatCommand);
                try
                {
                    // The inner sequence is detached before it is copied, and the copy is given
                    // this step's parent; after the loop the inner sequence gets that parent back.
                    repeatCommand.Parent = null;
                    // The clone keeps the results of this pass, because the finally block resets
                    // the live steps; each pass that clones without error adds one clone.
                    ExecCommandSequence clone = SerializeHelper.Clone(repeatCommand, StreamingContextStates.Clone, OutsideParameters) as ExecCommandSequence;
                    clone.Parent = this.Parent;
                    this.TemporaryCommands.Add(clone);
                    
                }
                catch (OutOfMemoryException ex)
                {
                    // An out-of-memory failure also stops the loop, but the passes cloned so far
                    // are moved into the tree before the exception is thrown at the end of
                    // OnStart, which is what the message refers to.
                    exception = new AggregateException("Out of memory, data has been saved", ex);
                    CommandState = CommandState.TotalAborted;
                }
                catch (Exception ex)
                {
                    // Any other failure is kept and rethrown at the end in the same way;
                    // TotalAborted ends the loop.
                    exception = ex;
                    CommandState = CommandState.TotalAborted;
                }
                finally
                {
                    // Resets the live steps, and returns nested repeats to their original
                    // children, so the next pass starts from scratch; this runs even when cloning
                    // failed.
                    ClearRepeatCommands(repeatCommand);
                    OnRepeatIterationFinished(EventArgs.Empty);
                    // Rerunables run only while the step is still running, so not after an abort
                    // or a failed clone.
                    if (CommandState == CommandState.Running)
                        ExecuteRerunables();
                }

                // Hook for a pause after each pass, the last one included; the base version does
                // nothing.
                Delay();
            }

            // Undoes the inner sequence's setup: its parent is restored and the forwarded event
            // handler is removed.
            repeatCommand.Parent = Parent;
            repeatCommand.ActiveCommandChanged -= new SequencerEventHandler(repeatCommand_ActiveCommandChanged);
            // The step's own children are dropped here; they stay reachable through
            // OriginalCommands.
            base.Commands.Clear();

            GeneralSettingsTable settingsTable = GeneralSettingsTable;
            CommandCollection actualRepeatCommand = base.Commands;

            ExecCommandSequence commandSequence = this;
            // When RepetitionsInNode is set in the tree view settings, the passes go under one
            // extra sequence node named after this step; otherwise they become this step's direct
            // children.
            if (settingsTable != null)
            {
                TreeViewSettingsTable treeViewSettingsTable = settingsTable.TreeViewSettingsTable as TreeViewSettingsTable;
                if (treeViewSettingsTable != null && treeViewSettingsTable.RepetitionsInNode)
                {
                    commandSequence = new ExecCommandSequence();
                    commandSequence.Parent = this;
                    commandSequence.GeneralSettingsTable = GeneralSettingsTable;
                    commandSequence.Text = commandSequence.Name = this.Text;
                    base.Commands.Add(commandSequence);
                    actualRepeatCommand = commandSequence.Commands;
                }
            }

            // Moves the clones into place and sets TemporaryCommands to null, so Commands falls
            // back to the real collection again.
            actualRepeatCommand.AddRange(TemporaryCommands);
            TemporaryCommands.Parent = commandSequence;
            this.TemporaryCommands.Clear();
            TemporaryCommands = null;

            // Thrown only after the passes are stored, so the data from finished passes is kept.
            if (exception != null)
                throw exception;
        }

        protected virtual void Delay()
        {
        }

        /// <summary>
        /// Example: with NrOfRepeats 5 and Repeat lowered to 3, RepeatNumber becomes 2.
        /// </summary>
        void Repeat_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            RepeatNumber = NrOfRepeats - Repeat;
        }

        void repeatCommand_ActiveCommandChanged(object sender, SequencerEventArgs e)
        {
            this.OnActiveCommandChanged(e);
        }
        /// <summary>
        /// Shuts down the original child steps that support it, not the pass clones, then empties
        /// and releases the gathered parameter list.
        /// </summary>
        public override void Shutdown()
        {
            foreach (ISetupShutdown setup in this.OriginalCommands.GetCommands<ISetupShutdown>())
            {
                setup.Shutdown();
            }

            base.Shutdown();

            if (OutsideParameters != null)
                OutsideParameters.Clear();

            OutsideParameters = null;
        }

        /// <summary>
        /// A loaded step that lacks the RepeatNumber output parameter gets one with value 0,
        /// parented to this step.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (!CommandParameters13.Contains(ParameterNames.RepeatNumber))
            {
                CommandParameter p = new CommandParameter(ParameterNames.RepeatNumber, ParameterNames.RepeatNumber, new ParameterObject(0), IParameterDirection.Out);
                p.Parent = this;
                this.CommandParameters13.Add(p);
            }
        }

        [NonSerialized]
        private List<IRerunableExecCommand> _rerunables;


        /// <summary>
        /// Puts back the children saved in OnStart and empties the saved set; ClearRepeatCommands
        /// calls this on nested repeats between the passes of an outer repeat.
        /// </summary>
        private void RevertToOriginal()
        {
            Commands.Clear();
            Commands.AddRange(OriginalCommands);
            OriginalCommands.Clear();
        }

        /// <summary>
        /// Finds commands outside this repeat that must run again after each pass. It collects
        /// every rerunable in the tree that will execute and passes the signal-builder and indexer
        /// ones to ReRunConnectedCommands together with the executed list. It keeps the rerunables
        /// found in that list afterwards that are not in this repeat's own sequence.
        /// </summary>
        private void DetermineRerunables(List<IExecCommand> sequence)
        {
            this._rerunables = new List<IRerunableExecCommand>();
            IExecCommand root = CommandModel.FindRootOfCommandModel(this);
            // Without a root the list stays empty, so ExecuteRerunables does nothing.
            if (root == null)
                return;

            IEnumerable<IRerunableExecCommand> allRerunables = CommandModel.CollectCommands<IRerunableExecCommand>(root)
               .Where(rerunable => rerunable.WillBeExecuted());

            // Matched by exact runtime type name, so subclasses with other names are not picked
            // up.
            IEnumerable<IRerunableExecCommand> signalOperations = allRerunables.Where(rerunable => rerunable.GetType().Name == "SignalBuilderCommand");
            IEnumerable<IRerunableExecCommand> indexers = allRerunables.Where(rerunable => rerunable.GetType().Name == "IndexerCommand");

            var executedCmds = new List<IExecCommand>(sequence);
            // This step itself counts as executed.
            executedCmds.Add(this);

            CommandModel.ReRunConnectedCommands(root, executedCmds, signalOperations.ToList(), indexers.ToList());

            foreach (IRerunableExecCommand rerunable in allRerunables)
            {
                if (executedCmds.Contains(rerunable) && !sequence.Contains(rerunable))
                {
                    this._rerunables.Add(rerunable);
                }
            }
        }

        /// <summary>
        /// Works in three phases over the same list: all are prepared, then each is started, with
        /// failures only traced so the rest still run, then all are completed.
        /// </summary>
        private void ExecuteRerunables()
        {
            object[] args = new object[0];
            foreach (IRerunableExecCommand rerunable in _rerunables)
            {
                rerunable.Prepare(args);
            }
            foreach (IRerunableExecCommand rerunable in _rerunables)
            {
                try
                {
                    ((IExecCommand)rerunable).Start(args);
                }
                catch (Exception ex)
                {
                    EcoTrace.TraceError(ex.Message, null, "ExecuteRerunables");
                }
            }
            foreach (IRerunableExecCommand rerunable in _rerunables)
            {
                rerunable.Complete(args);
            }
        }

        /// <summary>
        /// Resets a command tree depth-first, children before their parent. Nested repeats that
        /// will run get their original children back before Reset, and both option lists of
        /// option-aware commands are reset too. Every child must be an IExecCommand, or the cast
        /// throws.
        /// </summary>
        public static void ClearRepeatCommands(IExecCommand command)
        {
            foreach (ICommand child in command.Commands)
            {
                ClearRepeatCommands((IExecCommand)child);
            }

            ExecCommandRepeat2 repeat = command as ExecCommandRepeat2;
            if (repeat != null && repeat.WillBeExecuted())
                repeat.RevertToOriginal();

          
            command.Reset();

            Renteria.IOptionSupport os = command as Renteria.IOptionSupport;
            if (os != null && os.Options != null)
            {
                foreach (Renteria.Options.HOption option in os.Options.OnAction)
                    option.Reset();
                foreach (Renteria.Options.HOption option in os.Options.OnNoAction)
                    option.Reset();
            }
        }

        /// <summary>
        /// True when the command or any descendant is an ExecCommandRepeat2 or a subclass of it;
        /// the search stops at the first match.
        /// </summary>
        public static bool HasRepeatCommands(IExecCommand command)
        {
            if (command is ExecCommandRepeat2)
                return true;
            else
                foreach (ICommand child in command.Commands)
                {
                    if (HasRepeatCommands((IExecCommand)child))
                        return true;
                }

            return false;
        }

        /// <summary>
        /// Validation of this step uses a simulator that accounts for the repetition.
        /// </summary>
        public override LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
        {
            return new ExecCommandRepeatSimulator(this);
        }
    }
}
