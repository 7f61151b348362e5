// Stand-in for the embedded hold function handler (group 0, create 30; its values those of a
// function handler, group 6 get 37/set 36) that a procedure step waiting for the operator (e.g.
// the EQCM offset dialog) runs in the sequencer: the sequencer stops at it, the hold running and
// the sequencer's active function handler, until the host triggers it to resume (value 30); then
// the hold is done and the sequencer runs on with the function handlers after it. A stop of the
// sequencer while it holds ends it in the state asked.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short HoldCreate = 30;
        private const int HoldResume = 30, HoldRelease = 202, SequencerStop = 33;
        private const int CommandStateRunning = 1;

        // The sequencer holding and the position of its hold.
        private EmbeddedObject _heldSequencer;
        private int _heldAt;

        private void AddHoldFunctions()
        {
            AddCreate(0, HoldCreate, 0);
        }

        private static bool IsHold(EmbeddedObject o)
        {
            return o != null && o.Group == 0 && o.CreateFunction == HoldCreate;
        }

        private EmbeddedObject HeldHold()
        {
            return _heldSequencer == null ? null : Find(_heldSequencer.Items[_heldAt]);
        }

        /// <summary>Runs a sequencer's function handlers from a position on: each at once, up to a
        /// hold, where the sequencer stops (its list before done); at the end it is idle.</summary>
        private void RunSequencerFrom(EmbeddedObject sequencer, int position)
        {
            for (int i = position; i < sequencer.Items.Count; i++)
            {
                EmbeddedObject fh = Find(sequencer.Items[i]);
                if (IsHold(fh))
                {
                    ExecuteList(Find(fh.IntValue(HandlerPreList)));
                    _heldSequencer = sequencer;
                    _heldAt = i;
                    return;
                }
                if (fh != null)
                    RunFunctionHandler(fh);
            }
            sequencer.Values[SequencerState] = Pad(BitConverter.GetBytes(StateIdle));
        }

        /// <summary>The hold's command state (running while held, done after), the sequencer's
        /// active function handler (the hold while held) and a stop of the holding sequencer.</summary>
        private bool GetHoldValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (IsHold(o) && index == HandlerCommandState)
                value = Pad(BitConverter.GetBytes(o == HeldHold() ? CommandStateRunning : o.Values.ContainsKey(-HandlerCommandState) ? CommandStateEmbeddedDone : 0));
            else if (IsHold(o) && index == HoldRelease)
                Release(o.Handle);
            else if (o == _heldSequencer && o != null && index == SequencerActiveFunctionHandler)
                value = Pad(BitConverter.GetBytes(HeldHold() == null ? 0 : HeldHold().Handle));
            else if (o == _heldSequencer && o != null && index == SequencerStop)
            {
                o.Values[SequencerState] = Pad(BitConverter.GetBytes(BitConverter.ToInt32(value, 0)));
                _heldSequencer = null;
            }
            else
                return false;
            return true;
        }

        /// <summary>The host resumes a held sequencer: the hold's list after, the hold done, the
        /// function handlers after it.</summary>
        private bool SetHoldValue(EmbeddedObject o, int index)
        {
            if (!IsHold(o) || index != HoldResume)
                return false;
            if (o == HeldHold())
            {
                EmbeddedObject sequencer = _heldSequencer;
                _heldSequencer = null;
                ExecuteList(Find(o.IntValue(HandlerPostList)));
                o.Values[-HandlerCommandState] = new byte[8];
                RunSequencerFrom(sequencer, _heldAt + 1);
            }
            return true;
        }
    }
}
