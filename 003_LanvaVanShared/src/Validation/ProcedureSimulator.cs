/*
 * Validates and simulates a tree of commands, recording problems in the shared SimulatedData
 * result list instead of throwing them. For each command that will be executed, the command's own
 * simulator runs pre-simulation, validation (or post-validation) and simulation. The command's
 * sub-commands are then handled recursively, and its post-simulation runs last, after all of its
 * children. End commands of an ExtendedSequence are handled after the main tree. Results about a
 * missing instrument connection are then stripped for those end commands. A memory estimate and
 * flat simulate-only passes over the collected commands are also offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;



namespace LanvaVan.Shared.Validation
{
    public class ProcedureSimulator : SimFHSimulatorBase
    {
        #region constructor

        public ProcedureSimulator(IExecCommand sequence)
            : base(sequence)
        {
            DoPostValidation = false;
        }

        #endregion

        #region properties

       
        public IExecSequence Sequence
        {
            // Yields null when the wrapped command is not an IExecSequence; every method below
            // passes this value on as the root of its work.
            get { return ExecCommand as IExecSequence; }
        }

        #endregion

        internal bool DoPostValidation { get; set; }


        /// <summary>
        /// Check memory usage 
        /// </summary>
        /// <returns>Estimated memory usage in KBytes</returns>
        public ulong CheckMemoryUsage(ulong availableMemory, SimulatedData simulatorData)
        {
            GC.Collect();  // Do a garbage collect to get the best results possible
            try
            {
                ulong bytesUsed = CommandHelper.GetEstimatedMemoryUsage(Sequence);

                // The percentage uses integer arithmetic: 600 used of 1000 available gives 60. If
                // availableMemory is zero, the division throws and the catch below turns that into
                // a warning.
                string resultMessage = string.Format("Memory usage: {0:#0}% [{1}:{2}(MB)]",
                    bytesUsed * 100 / availableMemory,
                    bytesUsed / 1024,
                    availableMemory / 1024);

                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Information,resultMessage, Sequence);
                simulatorData.ResultInfoList.Add(resultInfo);


                // The Information line is always added first; this adds a Warning on top once
                // usage passes 75 percent, e.g. above 750 of 1000.
                if (bytesUsed > Convert.ToUInt64(availableMemory * 0.75))
                {
                 
                    resultInfo = new ResultInfo(ResultInfo.ResultLevel.Warning, "Not enough memory available to run this procedure.", Sequence);
                    simulatorData.ResultInfoList.Add(resultInfo);

                }
                return bytesUsed;
            }
            catch (Exception exception)
            {
                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Warning, exception.Message, Sequence);
                simulatorData.ResultInfoList.Add(resultInfo);
            }
            // Reached only after an exception, so 0 here means no estimate could be made, not zero
            // usage.
            return 0;
        }


        /// <summary>
        /// Validate and simulate
        /// </summary>
        public void ValidateAndSimulate(SimulatedData simulatorData, bool fix = true)
        {
            // The main tree runs in normal validation mode, so each simulator's Validate receives
            // the fix flag.
            ValidateAndSimulate(Sequence, simulatorData, false, fix);

            // Call also the endcommand (as they are not part of the control structure)
            if (Sequence is ExtendedSequence)
            {
                IList<IExecCommand> endCommandList = ((ExtendedSequence)Sequence).EndCommands;
                if (endCommandList != null)
                {
                    // Iterates a copy, so the loop does not work on the EndCommands list itself.
                    new List<IExecCommand>(endCommandList).ForEach(
                        c =>
                        {
                            ValidateAndSimulate(c, simulatorData, false, fix);

                            // remove warning errors => the endcomands cannot be added to the structure, thus no info 
                            //                          about used instruments is available.
                            InstrumentSimulator simulator = simulatorData["Instrument"] as InstrumentSimulator;
                            // Works on a copy so entries can be removed from the live list inside
                            // ForEach; only results whose Source is this end command are dropped.
                            new List<ResultInfo>(simulator.ResultInfoList).FindAll(
                                r => r.Source != null && r.Source.Equals(c) && r.Message != null && r.Message.Contains("No Autolab instrument connected")).ForEach(@remove =>
                            {
                                   simulator.ResultInfoList.Remove(@remove);
                            });
                        });
                }
            }

        }

        /// <summary>
        /// Recursive worker: a parent's Simulate runs before its children and its PostSimulate
        /// after them, so the post step sees the children's effects on simulatorData.
        /// </summary>
        private void ValidateAndSimulate(IExecCommand command, SimulatedData simulatorData, bool postValidate, bool fix)
        {

            // A command that will not be executed is skipped along with its whole subtree.
            if (!command.WillBeExecuted())
            {
                return;
            }

            SimulatorBase simulator = null;
            if (command != null)
            {
                simulator = ((ISimulatable)command).GetSimulator();

                DoPreSimulation(simulator, simulatorData, command);
                DoValidate(simulator, simulatorData, command, postValidate, fix);
                DoSimulation(simulator, simulatorData, command);
            }

            // Children are processed in list order with the same postValidate and fix flags as
            // their parent.
            foreach (IExecCommand subCommand in command.Commands)
            {
                ValidateAndSimulate(subCommand, simulatorData, postValidate, fix);
            }

            if (simulator != null)
            {
                DoPostSimulation(simulator, simulatorData, command);
            }
        }

        /// <summary>
        /// Each Do* wrapper turns an exception into an Error result tied to the command, so one
        /// failing step does not stop the other steps or the traversal.
        /// </summary>
        private void DoPreSimulation(SimulatorBase simulator, SimulatedData simulatorData, IExecCommand command)
        {
            try
            {
                simulator.PreSimulate(simulatorData);
            }
            catch (Exception exception)
            {
                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Error, exception.Message, command);
                simulatorData.ResultInfoList.Add(resultInfo);

            }
        }

        private void DoValidate(SimulatorBase simulator, SimulatedData simulatorData, IExecCommand command, bool postValidate, bool fix)
        {
            try
            {
                // In post-validation mode the fix flag is not passed on, because PostValidate
                // takes only the data.
                if (postValidate)
                {
                    simulator.PostValidate(simulatorData);
                }
                else
                {
                    simulator.Validate(simulatorData,fix);
                }
            }
            catch (Exception exception)
            {
                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Error, exception.Message, command);
                simulatorData.ResultInfoList.Add(resultInfo);

            }
        }

        private void DoSimulation(SimulatorBase simulator, SimulatedData simulatorData, IExecCommand command)
        {
            try
            {
                simulator.Simulate(simulatorData);

            }
            catch (Exception exception)
            {
                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Error, exception.Message, command);
                simulatorData.ResultInfoList.Add(resultInfo);
            }
        }


        private void DoPostSimulation(SimulatorBase simulator, SimulatedData simulatorData, IExecCommand command)
        {
            try
            {
                simulator.PostSimulate(simulatorData);
            }
            catch (Exception exception)
            {
                ResultInfo resultInfo = new ResultInfo(ResultInfo.ResultLevel.Error, exception.Message, command);
                simulatorData.ResultInfoList.Add(resultInfo);

            }
        }

        public override void PostValidate(SimulatedData simulatorData)
        {
            // Re-walks the main tree with post-validation; end commands are not visited on this
            // path.
            ValidateAndSimulate(Sequence, simulatorData, true, true);
        }

        /// <summary>
        /// Simulate all (sub) commands until the given command.
        /// If no command is given simulate all commands. 
        /// Only the WillBeExecuted(ignore) = true simulation are done
        /// </summary>
        /// <param name="command"></param><param name="data"></param>
        public void SimulateUntil( IExecCommand command, SimulatedData data)
        {
            // CollectCommands flattens the tree; TakeWhile stops just before the given command, so
            // it is excluded. A null or absent command lets every command through.
            foreach (ISimulatable sim in CommandModel.CollectCommands<IExecCommand>(Sequence, null, null)
                .TakeWhile(c => c != command).Where(c => c.WillBeExecuted()).OfType<ISimulatable>())
            {
                // Only Simulate is called here, with no pre, post or validation step, and failures
                // become Warnings rather than Errors.
                try { sim.GetSimulator().Simulate(data); }
                catch (Exception ex)
                {
                    data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, ex.Message, sim));
                }
            }
        }

        /// <summary>
        /// Simulate all (sub) commands.
        /// Only the WillBeExecuted(ignore) = true simulation are done
        /// </summary>
        /// <param name="data"></param>
        public void SimulateAll(SimulatedData data)
        {
            // Same flat pass as SimulateUntil but without a stopping command; any command that is
            // not ISimulatable is dropped by OfType.
            foreach (ISimulatable sim in CommandModel.CollectCommands<IExecCommand>(Sequence, null, null)
                .Where(c => c.WillBeExecuted()).OfType<ISimulatable>())
            {
                try
                {
                    sim.GetSimulator().Simulate(data);
                }
                catch (Exception ex)
                {
                    data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, ex.Message, sim));
                }
            }
        }
    }
}
