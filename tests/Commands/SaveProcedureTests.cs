/*
 * Checks that a save step in a running procedure writes the procedure to a file whose name is
 * built during the run, and that the file loads back with the run's values. A console-write step
 * holds a value, a second write step takes it by link, a text parser builds the path from a folder
 * and that value, and the save step takes its file name by link from the parser's result. The
 * loaded file is then compared on title, step count, linked message and file name.
 */
using System;
using System.IO;
using LanvaVan.Shared;
using LanvaVan.Shared.Commands;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The save command in a running procedure: it writes the procedure with the values of the run
    /// to the file name given to it, here built by a text parser earlier in the procedure.
    /// </summary>
    // Runs apart from other tests that write to or capture the console.
    [Collection("Console")]
    public class SaveProcedureTests
    {
        [Fact]
        public void SaveProcedureWritesTheRunningProcedureWithItsDataAndTheFileLoadsBack()
        {
            // A new folder under the temp path for each run, named by a GUID without hyphens, so
            // runs never meet each other's files; the finally block removes it.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var sequence = new ExecCommandSequence("procedure") { Text = "Saved run" };
                var source = new ExecCommandConsoleWrite("0.125");
                var data = new ExecCommandConsoleWrite { Name = "data" };
                // The data step's Message follows the source's Message, so the saved data step is
                // expected to carry the value the source had during the run.
                data.CommandParameters13["Message"].LinkTo(source.CommandParameters13["Message"]);
                var name = Catalogue.Create<TextParserCommand>("TextParserCommand");
                // With the folder as {0} and the source message as {1}, the parser yields
                // folder/run 0.5.nox, which the test expects to match Path.Combine(folder, "run
                // 0.5.nox").
                name.Format = "{0}/run {1}.nox";
                name.CommandParameters13["{0}"].Value = folder;
                name.CommandParameters13["{1}"].LinkTo(source.CommandParameters13["Message"]);
                var save = new ExecCommandSaveProcedure { Automatic = false };
                save.CommandParameters13["FileName"].LinkTo(name.CommandParameters13[TextParserCommand.ParameterNames.Value]);
                sequence.Commands.Add(source);
                sequence.Commands.Add(data);
                sequence.Commands.Add(name);
                sequence.Commands.Add(save);
                // Set after the links are made and before Start, so the file name and saved data
                // expected below use 0.5, not the constructor's 0.125.
                source.Message = "0.5";
                Exception error = null;
                // Keeps only the first exception raised during the run; the checks read results
                // straight after Start, which has no AsyncStart here.
                sequence.ExceptionOccured += (s, e) => error = error ?? e.Exception;

                sequence.Start();

                Assert.Null(error);
                var file = Path.Combine(folder, "run 0.5.nox");
                var loaded = ProcedureDescription.Load(file, true, null);
                var saved = (ExecCommandSequence)loaded.ExecCommand;
                Assert.Equal("Saved run", loaded.Text);
                // Four steps in the order added: index 1 is the data step and index 3 the save
                // step.
                Assert.Equal(4, saved.Commands.Count);
                Assert.Equal("0.5", ((ExecCommandConsoleWrite)saved.Commands[1]).Message);
                Assert.Equal(file, ((ExecCommandSaveProcedure)saved.Commands[3]).FileName);
            }
            finally
            {
                // Recursive delete takes the saved file with the folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
