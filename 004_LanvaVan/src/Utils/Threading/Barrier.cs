using System.Collections.Generic;
using System.Threading;

namespace LanvaVan.Utils.Threading
{
    /// <summary>
    /// A named meeting point for a number of participants: each one signals and waits until all
    /// have signalled, then all go on and the barrier is ready for the next round. Barriers are
    /// kept by name, so everything that asks for the same name shares one.
    /// </summary>
    public class Barrier
    {
        private static readonly Dictionary<string, Barrier> _barriers = new Dictionary<string, Barrier>();

        private readonly object _lock = new object();
        private int _participants;
        private int _arrived;
        private ManualResetEvent _roundDone = new ManualResetEvent(false);

        private Barrier(int participants)
        {
            _participants = participants;
        }

        /// <summary>
        /// Gets the barrier of this name, made for the given number of participants when there is
        /// none yet.
        /// </summary>
        public static Barrier GetBarrier(string name, int participants)
        {
            lock (_barriers)
            {
                Barrier barrier;
                if (!_barriers.TryGetValue(name, out barrier))
                {
                    barrier = new Barrier(participants);
                    _barriers.Add(name, barrier);
                }
                return barrier;
            }
        }

        /// <summary>
        /// Drops the barrier of this name, so the next GetBarrier starts a fresh one.
        /// </summary>
        public static void ResetBarrier(string name)
        {
            lock (_barriers)
            {
                _barriers.Remove(name);
            }
        }

        /// <summary>
        /// One participant leaves; when all the others have already signalled, they go on.
        /// </summary>
        public void RemoveParticipant()
        {
            lock (_lock)
            {
                _participants--;
                if (_arrived > 0 && _arrived >= _participants)
                {
                    CompleteRound();
                }
            }
        }

        /// <summary>
        /// Signals and waits for the others until cancel is set.
        /// </summary>
        public bool SignalAndWait(WaitHandle cancel)
        {
            return SignalAndWait(Timeout.Infinite, cancel);
        }

        /// <summary>
        /// Signals and waits for the others.
        /// </summary>
        /// <returns>True when all participants arrived; false on time out or when cancel was set
        /// (the signal is then taken back).</returns>
        public bool SignalAndWait(int millisecondsTimeout, WaitHandle cancel)
        {
            ManualResetEvent roundDone;
            lock (_lock)
            {
                _arrived++;
                if (_arrived >= _participants)
                {
                    CompleteRound();
                    return true;
                }
                roundDone = _roundDone;
            }

            WaitHandle[] handles = cancel == null ? new WaitHandle[] { roundDone } : new WaitHandle[] { roundDone, cancel };
            int index = WaitHandle.WaitAny(handles, millisecondsTimeout);
            if (index == 0)
            {
                return true;
            }

            lock (_lock)
            {
                if (roundDone.WaitOne(0))
                {
                    // The round completed while giving up.
                    return true;
                }
                _arrived--;
            }
            return false;
        }

        private void CompleteRound()
        {
            _arrived = 0;
            _roundDone.Set();
            _roundDone = new ManualResetEvent(false);
        }
    }
}
