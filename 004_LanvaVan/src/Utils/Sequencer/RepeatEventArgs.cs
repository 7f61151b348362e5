/*
 * Event data that carries the ExecCommandSequence a repeat event refers to; the sequence is set in
 * the constructor and is read-only afterwards.
 */
using System;

namespace LanvaVan.Utils.Sequencer
{
    public class RepeatEventArgs : EventArgs
    {
        private readonly ExecCommandSequence _execCommandSequence;

        public RepeatEventArgs(ExecCommandSequence execCommandSequence)
        {
            _execCommandSequence = execCommandSequence;
        }

        public ExecCommandSequence ExecCommandSequence
        {
            get { return _execCommandSequence; }
        }
    }
}
