using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Runs a background procedure and one or more foreground procedures on one instrument at the
    /// same time. The instrument batches of the first procedure added (the background one) become
    /// the batches of this sequencer; the function handlers of every later procedure are added to
    /// the first batch as a procedure of their own, so the instrument runs them side by side and
    /// reports the active one by its index (0 = background, n = the n-th procedure added after it).
    /// The commands of all procedures run in the order they were added.
    /// </summary>
    public class MultiProcessSequencer : Sequencer
    {
        public MultiProcessSequencer()
            : base(new List<IExecCommand>(), new List<HSequencer>())
        {
        }

        /// <summary>
        /// Adds a procedure: its flat command list and the batches
        /// ExecCommandSequence.BuildTimedSequence made of it.
        /// </summary>
        public void Add(List<IExecCommand> commands, List<HSequencer> hSequencers)
        {
            Commands.AddRange(commands);

            if (Sequencers.Count == 0)
            {
                Sequencers.AddRange(hSequencers);
                return;
            }

            List<FunctionHandler> functionHandlers = hSequencers.SelectMany(h => h.FunctionHandlers).ToList();
            Sequencers[0].CreateProcEntryAndFill(functionHandlers);
        }
    }
}
