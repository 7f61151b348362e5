/*
 * Looks up an FIA scan command in a procedure and hands out the last measurement inside that scan
 * as an FraCommand. The first lookup by name caches the scan and subscribes to its
 * repeat-iteration event, which raises the Event flag for one second.
 */
using System;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;
using System.Threading;

namespace LanvaVan.Renteria.Sdk
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FraCommandList : ProcedureCommandList, IFraCommandList
    {
        private FIAScan _fiaScan;

        public FraCommandList(ProcedureDescription procedure)
            : base(procedure)
        {
        }

        /// <summary>
        /// Once FiaScan is cached, name is no longer used: every later call returns a new
        /// FraCommand over the last FIAMeasurement of the first scan found, whatever the name. With
        /// measurements collected as [m0, m1, m2], the result wraps m2.
        /// </summary>
        public override Command this[string name]
        {
            get
            {
                if (FiaScan == null)
                {
                    var command = base[name];
                    if (command == null)
                    {
                        throw new ApplicationException(string.Format("Command {0} not found.", name));
                    }
                    var fiaScan = command.EcoObject as FIAScan;
                    if (fiaScan == null)
                    {
                        throw new ApplicationException(string.Format("FIAScan {0} not found.", name));
                    }
                    FiaScan = fiaScan;
                }
                var measurements = CommandModel.CollectCommands<FIAMeasurement>(FiaScan);
                if (measurements.Count == 0)
                {
                    throw new ApplicationException(string.Format("FIA measurement basic not found in {0}", name));
                }
                return new FraCommand(measurements[measurements.Count - 1]);
            }
        }

        private FIAScan FiaScan
        {
            get
            {
                return _fiaScan;
            }
            // Moves the event subscription from the old scan to the new one, so the handler is
            // never attached to two scans at once.
            set
            {
                if (_fiaScan != null)
                {
                    _fiaScan.RepeatIterationFinished -= RepeatIterationFinished;
                }
                _fiaScan = value;
                if (_fiaScan != null)
                {
                    _fiaScan.RepeatIterationFinished += RepeatIterationFinished;
                }
            }
        }

        private bool _event;
        /// <summary>
        /// Is set to true for 1 sec after each repeat iteration.
        /// </summary>
        public bool Event
        {
            get 
            {
                return _event;
            }
            private set
            {
                _event = value;
            }
        }

        /// <summary>
        /// Runs on whichever thread raises the event and blocks that thread for the full second
        /// before clearing the flag.
        /// </summary>
        private void RepeatIterationFinished(object sender, EventArgs e)
        {
            Event = true;
            Thread.Sleep(1000);
            Event = false;
        }

        /// <summary>
        /// Accepts only FIAScan commands.
        /// </summary>
        protected override bool Match(IExecCommand c)
        {
            return c is FIAScan;
        }
    }
}
