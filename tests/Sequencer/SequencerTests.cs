/*
 * Tests of running procedures with the sequencer, built in memory from repeat, foreach,
 * console-write and blocking commands. Synchronous runs go through Run, which captures whatever
 * the commands write to the console and returns it as text. Tests also subscribe to the sequence's
 * events, link command parameters, and check each command's final CommandState. The stop and abort
 * tests start the sequence asynchronously. They wait on WaitUntilEnded.Running to know the worker
 * is inside its command, then call Stop or Abort from the test thread and wait for Finished.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using Xunit;

namespace Tests.Sequencer
{
    /// <summary>Tests that write to or capture the process-wide console run alone, after the others.</summary>
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleReadingTests { }

    /// <summary>A procedure run by the sequencer: order, events, links, validation, stop and abort.</summary>
    [Collection("Console")]
    public class SequencerTests
    {
        /// <summary>Runs until it is stopped or aborted from outside.</summary>
        [Serializable]
        private class WaitUntilEnded : ExecCommandBase
        {
            /// <summary>
            /// Set once the command is inside OnStart, so the test knows a command is running
            /// before it calls Stop or Abort; without it the call could arrive before the command
            /// starts.
            /// </summary>
            public readonly ManualResetEvent Running = new ManualResetEvent(false);

            public override EnumCommandType Type => EnumCommandType.Other;

            protected override void OnStart(object[] args)
            {
                // The base start runs before the signal, so the command's state is already set
                // when the test wakes up.
                base.OnStart(args);
                Running.Set();
                // Polls every 10 ms until Stop or Abort, called from another thread, moves
                // CommandState out of Running and Paused; nothing else ends this loop.
                while (CommandState == CommandState.Running || CommandState == CommandState.Paused)
                    Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter around the run, so each console write made by the
        /// commands lands in the returned string. The finally restores the previous writer even
        /// when Start throws, since the console is shared by the whole process.
        /// </summary>
        private static string Run(ExecCommandSequence sequence)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { sequence.Start(); }
            finally { Console.SetOut(console); }
            // The output is read after Start returns, so the commands' writes must have happened
            // by then.
            return output.ToString();
        }

        [Fact]
        public void ARepeatAroundAConsoleWriteRunsToFinishedWithItsEventsInOrder()
        {
            var sequence = new ExecCommandSequence("procedure");
            // Three passes of "x" followed by "|end" give the expected "xxx|end".
            var repeat = new ExecCommandRepeatCount(3);
            repeat.Commands.Add(new ExecCommandConsoleWrite("x"));
            sequence.Commands.Add(repeat);
            sequence.Commands.Add(new ExecCommandConsoleWrite("|end"));
            var events = new List<string>();
            sequence.CommandBeforeStart += (s, e) => events.Add("before " + e.ExecCommand.Name);
            sequence.CommandAfterFinished += (s, e) => events.Add("after " + e.ExecCommand.Name);
            sequence.Finished += (s, e) => events.Add("finished");

            Assert.Equal("xxx|end", Run(sequence));
            // Finished is raised after every per-command event, so it is the last entry.
            Assert.Equal("finished", events[events.Count - 1]);
            // IndexOf finds the first occurrence, so this checks the repeat's first "before"
            // precedes its first "after".
            Assert.True(events.IndexOf("before " + repeat.Name) < events.IndexOf("after " + repeat.Name));
            Assert.Equal(CommandState.Done, sequence.CommandState);
        }

        [Fact]
        public void ARepeatFromAnOlderFileWithoutItsTotalRunsItsCount()
        {
            // An older saved step has its counter but no NrOfRepeats parameter.
            var repeat = new ExecCommandRepeatCount(3);
            // With the total parameter gone, the repeat still makes three passes of "x".
            repeat.CommandParameters13.Remove(repeat.CommandParameters13["NrOfRepeats"]);
            repeat.Commands.Add(new ExecCommandConsoleWrite("x"));
            var sequence = new ExecCommandSequence("procedure");
            sequence.Commands.Add(repeat);

            Assert.Equal("xxx", Run(sequence));
            Assert.Equal(CommandState.Done, sequence.CommandState);
        }

        [Fact]
        public void ALinkedParameterFollowsItsSourceUntilUnlinked()
        {
            var source = new ExecCommandConsoleWrite("A");
            var target = new ExecCommandConsoleWrite("B");
            // The target's Message parameter now follows the source's.
            target.CommandParameters13["Message"].LinkTo(source.CommandParameters13["Message"]);

            source.Message = "linked";
            Assert.Equal("linked", target.Message);

            target.CommandParameters13["Message"].UnLink();
            source.Message = "apart";
            // After UnLink the target keeps the last value it received, "linked", rather than
            // reverting or following "apart".
            Assert.Equal("linked", target.Message);
        }

        [Fact]
        public void ValidationReportsAnErrorForAnEmptyCellAndNoneForAFullTable()
        {
            var table = new DataTable();
            table.Columns.Add("E");
            table.Rows.Add(0.1);
            // The same command is simulated twice, first over the full table and again after an
            // empty cell is added.
            var foreachCommand = new ExecCommandMultiParamForeach { Table = table };
            var good = new SimulatedData();
            foreachCommand.GetSimulator().Simulate(good);

            table.Rows.Add(DBNull.Value);
            var bad = new SimulatedData();
            foreachCommand.GetSimulator().Simulate(bad);

            Assert.DoesNotContain(good.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error);
            // The error must name the foreach command as its source.
            Assert.Contains(bad.ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error && r.Source == foreachCommand);
        }

        [Fact]
        public void AForeachCountsItsPassesAndHandsItsChildrenTheEnumValuesOfItsRows()
        {
            var table = new DataTable();
            table.Columns.Add("Delimiter", typeof(DelimiterType));
            table.Rows.Add(DelimiterType.Tab);
            table.Rows.Add(DelimiterType.Colon);
            var foreachCommand = new ExecCommandMultiParamForeach { Table = table };
            var write = new ExecCommandConsoleWrite();
            // The write's Message is linked to the foreach parameter named after the table's
            // column, so each pass hands the row's enum value to the write.
            write.CommandParameters13["Message"].LinkTo(foreachCommand.CommandParameters13["Delimiter"]);
            foreachCommand.Commands.Add(write);
            var sequence = new ExecCommandSequence("procedure");
            sequence.Commands.Add(foreachCommand);

            // Two rows written with no separator give "TabColon", the enum names concatenated.
            Assert.Equal("TabColon", Run(sequence));
            // RepeatNumber ends at 2, one count per row.
            Assert.Equal(2, foreachCommand.RepeatNumber);
        }

        [Fact]
        public void AbortEndsTheRunningCommandAndSkipsTheRest()
        {
            // AsyncStart lets Start return while the sequence runs on another thread, so this test
            // can call Abort.
            var sequence = new ExecCommandSequence("abort") { AsyncStart = true };
            var waiting = new WaitUntilEnded { Name = "waiting" };
            var next = new ExecCommandConsoleWrite("never");
            sequence.Commands.Add(waiting);
            sequence.Commands.Add(next);
            var finished = new ManualResetEvent(false);
            sequence.Finished += (s, e) => finished.Set();

            sequence.Start();
            // Bounded waits make the test fail instead of hanging if the command never starts.
            Assert.True(waiting.Running.WaitOne(5000));
            sequence.Abort();

            Assert.True(finished.WaitOne(5000));
            Assert.Equal(CommandState.Aborted, waiting.CommandState);
            // Only that the next command did not complete is required, not which state it was left
            // in.
            Assert.NotEqual(CommandState.Done, next.CommandState);
        }

        [Fact]
        public void StopEndsTheRunningCommandAndTheRunGoesOn()
        {
            var sequence = new ExecCommandSequence("stop") { AsyncStart = true };
            var waiting = new WaitUntilEnded { Name = "waiting" };
            // Empty message: the command prints nothing, and its Done state is what shows the run
            // went on.
            var next = new ExecCommandConsoleWrite("");
            sequence.Commands.Add(waiting);
            sequence.Commands.Add(next);
            var finished = new ManualResetEvent(false);
            sequence.Finished += (s, e) => finished.Set();

            sequence.Start();
            Assert.True(waiting.Running.WaitOne(5000));
            // Unlike Abort, Stop ends only the running command, and the sequence continues to the
            // next one.
            sequence.Stop();

            Assert.True(finished.WaitOne(5000));
            Assert.Equal(CommandState.Stopped, waiting.CommandState);
            Assert.Equal(CommandState.Done, next.CommandState);
        }
    }
}
