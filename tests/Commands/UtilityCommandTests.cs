/*
 * Runs the sequencer's utility commands (foreach over values and table rows, counted and timed
 * repeats, increment, delay, text parser and procedure info) inside a sequence and checks their
 * results. Each test builds commands from the catalogue or directly, links parameters as the
 * editor would, starts the sequence, then reads parameter values. The Run helper records the write
 * step's message each time that step reaches Done, so a test sees a linked value on every pass as
 * one semicolon-separated string.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using LanvaVan;
using LanvaVan.Maths.Commands;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.Commands;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The procedure's utility commands run as a procedure runs them: put in a sequence, parameters
    /// linked as the editor links them, the sequence started, then the results read.
    /// </summary>
    // Runs apart from other tests that write to or capture the console.
    [Collection("Console")]
    public class UtilityCommandTests
    {
        /// <summary>Runs the procedure and gives the message the write command had at each of its runs.</summary>
        private static string Run(ExecCommandSequence sequence, ExecCommandConsoleWrite write)
        {
            var seen = new StringBuilder();
            // Subscribed before Start so no pass is missed; three passes with 1.5, 2.5 and 4 give
            // "1.5;2.5;4;".
            write.CommandStateChanged += (s, e) =>
            {
                if (e.CommandState == CommandState.Done)
                    seen.Append(write.Message).Append(';');
            };
            // The text is read right after Start, so the helper relies on a sequence without
            // AsyncStart having finished inside Start.
            sequence.Start();
            return seen.ToString();
        }

        [Fact]
        public void AForeachRunsItsInnerCommandOncePerValueWithTheValueLinkedIn()
        {
            var sequence = new ExecCommandSequence("procedure");
            var values = new ObjectCollectionWithEvents();
            values.Add(1.5);
            values.Add(2.5);
            values.Add(4.0);
            var foreachCommand = Catalogue.Create<ExecCommandForeach>("ExecCommandForeach");
            // The values are wrapped in a Range; the foreach's ParameterToSet parameter takes each
            // in turn and passes it to the linked write step.
            foreachCommand.Values = new Range(values);
            var write = new ExecCommandConsoleWrite();
            write.CommandParameters13["Message"].LinkTo(foreachCommand.CommandParameters13[ExecCommandForeach.ParameterNames.ParameterToSet]);
            foreachCommand.Commands.Add(write);
            sequence.Commands.Add(foreachCommand);

            // The 4.0 shows as "4", since the message holds the value's string form.
            Assert.Equal("1.5;2.5;4;", Run(sequence, write));
            Assert.Equal(CommandState.Done, sequence.CommandState);
        }

        [Fact]
        public void IncrementParameterStepsALinkedValueEachPass()
        {
            var sequence = new ExecCommandSequence("procedure");
            var repeat = Catalogue.Create<ExecCommandRepeatCount>("ExecCommandRepeatCount");
            repeat.NrOfRepeats = 3;
            var write = new ExecCommandConsoleWrite("0");
            var increment = Catalogue.Create<ExecCommandIncrementParameter>("ExecCommandIncrementParameter");
            increment.IncrementValue = 0.5;
            increment.CommandParameters13[ExecCommandIncrementParameter.ParameterNames.Parameter1ToIncrement]
                .LinkTo(write.CommandParameters13["Message"]);
            repeat.Commands.Add(write);
            repeat.Commands.Add(increment);
            sequence.Commands.Add(repeat);

            // Each pass writes, then increments by 0.5: 0 then 0.5, 0.5 then 1, 1 then 1.5, so
            // three passes log "0;0.5;1;" and leave 1.5.
            Assert.Equal("0;0.5;1;", Run(sequence, write));
            Assert.Equal("1.5", write.Message);
        }

        [Fact]
        public void DelayWaitsAboutItsTimeAndIsEndedByStop()
        {
            var timed = new ExecCommandSequence("timed");
            timed.Commands.Add(new ExecCommandDelay(100, 3));
            var watch = Stopwatch.StartNew();
            timed.Start();
            // The lower bound of 280 ms fits 100 × 3 = 300 with some slack; the upper bound leaves
            // room for a slow machine.
            Assert.InRange(watch.ElapsedMilliseconds, 280, 2000);

            var stopped = new ExecCommandSequence("stopped") { AsyncStart = true };
            // Left alone, 100 × 100 would take about 10 s; AsyncStart makes Start return at once
            // so the test can stop it.
            var delay = new ExecCommandDelay(100, 100);
            stopped.Commands.Add(delay);
            var finished = new ManualResetEvent(false);
            stopped.Finished += (s, e) => finished.Set();
            watch.Restart();
            stopped.Start();
            // The sleep lets the delay get under way before Stop, so ElapsedCount is expected to
            // be at least 1 and the run to end well before 3 s.
            Thread.Sleep(300);
            stopped.Stop();

            Assert.True(finished.WaitOne(5000));
            Assert.InRange(watch.ElapsedMilliseconds, 250, 3000);
            Assert.InRange(delay.ElapsedCount, 1, 20);
        }

        [Fact]
        public void TextParserFillsItsFormatWithTheValuesOfItsPlaceholders()
        {
            var sequence = new ExecCommandSequence("procedure");
            var source = new ExecCommandConsoleWrite("0.25");
            var parser = Catalogue.Create<TextParserCommand>("TextParserCommand");
            parser.Format = "E = {0} V, run {1}";
            parser.CommandParameters13["{0}"].LinkTo(source.CommandParameters13["Message"]);
            // {0} follows the source's "0.25" while {1} is a fixed "7", giving "E = 0.25 V, run
            // 7".
            parser.CommandParameters13["{1}"].Value = "7";
            sequence.Commands.Add(source);
            sequence.Commands.Add(parser);

            sequence.Start();

            Assert.Equal("E = 0.25 V, run 7", parser.CommandParameters13[TextParserCommand.ParameterNames.Value].ValueAsString);
        }

        [Fact]
        public void AMultiParameterForeachRunsOncePerRowWithTheRowsValuesLinkedIn()
        {
            var sequence = new ExecCommandSequence("procedure");
            var table = new DataTable();
            table.Columns.Add("E", typeof(double));
            table.Columns.Add("Sample", typeof(string));
            table.Rows.Add(0.1, "A");
            table.Rows.Add(0.2, "B");
            var foreachCommand = Catalogue.Create<ExecCommandMultiParamForeach>("ExecCommandMultiParamForeach");
            foreachCommand.Table = table;
            var write = new ExecCommandConsoleWrite();
            // The foreach is expected to offer a parameter named after each table column; linking
            // to "Sample" gives A on the first row and B on the second.
            write.CommandParameters13["Message"].LinkTo(foreachCommand.CommandParameters13["Sample"]);
            foreachCommand.Commands.Add(write);
            sequence.Commands.Add(foreachCommand);

            Assert.Equal("A;B;", Run(sequence, write));
        }

        [Fact]
        public void ATimedRepeatStartsItsPassesAtItsInterval()
        {
            var sequence = new ExecCommandSequence("procedure");
            var repeat = Catalogue.Create<ExecCommandTimedRepeat>("ExecCommandTimedRepeat");
            repeat.Duration = 0.6;
            // With a duration of 0.6 and an interval of 0.2, three passes start at about 0, 0.2
            // and 0.4, each read from the Time parameter.
            repeat.IntervalTime = 0.2;
            var write = new ExecCommandConsoleWrite();
            write.CommandParameters13["Message"].LinkTo(repeat.CommandParameters13[ExecCommandTimedRepeat.ParameterNames.Time]);
            repeat.Commands.Add(write);
            sequence.Commands.Add(repeat);

            var times = Run(sequence, write).TrimEnd(';').Split(';');

            Assert.Equal(3, times.Length);
            for (int i = 0; i < 3; i++)
                Assert.InRange(double.Parse(times[i], CultureInfo.CurrentCulture), 0.2 * i, 0.2 * i + 0.15);
        }

        [Fact]
        public void ProcedureInfoGivesTheProceduresNameAndKeepsTheRemarks()
        {
            // ExtendedSequence carries the Text and Remarks the info step works with: the step is
            // expected to copy Text into its name parameter and split the remarks on new lines
            // into Remarks.
            var procedure = new ExtendedSequence { Text = "Corrosion test" };
            var info = Catalogue.Create<ProcedureInfoCommand>("ProcedureInfoCommand");
            info.CommandParameters13[ProcedureInfoCommand.RemarksParameter].Value = "Sample A" + Environment.NewLine + "pH 7";
            procedure.Commands.Add(info);

            procedure.Start();

            Assert.Equal("Corrosion test", info.CommandParameters13[ProcedureInfoCommand.ProcedureNameParameter].Value);
            Assert.Equal(DateTime.Now.ToShortDateString(), info.CommandParameters13[ProcedureInfoCommand.DateParameter].Value);
            Assert.Equal(new[] { "Sample A", "pH 7" }, procedure.Remarks);
        }

        [Fact]
        public void ProcedureInfoInAPlainSequenceStillGivesTheDate()
        {
            // A plain ExecCommandSequence has no Remarks; the step is expected still to finish
            // Done and fill the date.
            var sequence = new ExecCommandSequence("procedure");
            var info = Catalogue.Create<ProcedureInfoCommand>("ProcedureInfoCommand");
            sequence.Commands.Add(info);

            sequence.Start();

            Assert.Equal(CommandState.Done, sequence.CommandState);
            Assert.Equal(DateTime.Now.ToShortDateString(), info.CommandParameters13[ProcedureInfoCommand.DateParameter].Value);
        }
    }
}
