using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// Tests that open windows on a thread of their own run alone: Mono's Windows Forms and GDI+
    /// crash when windows are made on several threads at once.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WindowTests
    {
        public const string Name = "Windows";
    }

    /// <summary>
    /// The message and input box commands in a running procedure: they show their window on the
    /// main form's thread, the procedure waits, and the operator's OK on the window lets it go on.
    /// </summary>
    [Collection(WindowTests.Name)]
    public class DialogCommandTests : IDisposable
    {
        private readonly Form _main;
        private readonly Thread _ui;

        public DialogCommandTests()
        {
            var shown = new ManualResetEvent(false);
            Form main = null;
            _ui = new Thread(() =>
            {
                main = new Form();
                main.Shown += (s, e) => shown.Set();
                Application.Run(main);
            });
            _ui.IsBackground = true;
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            Assert.True(shown.WaitOne(10000));
            _main = main;
            EcoEnvironment.MainForm = _main;
        }

        public void Dispose()
        {
            EcoEnvironment.MainForm = null;
            _main.Invoke(new Action(_main.Close));
            _ui.Join(5000);
        }

        /// <summary>Starts the procedure, waits for the window it opens and lets the operator act on it.</summary>
        private void RunAndAnswer<TWindow>(IExecCommand command, Action<TWindow> operatorAction) where TWindow : Form
        {
            var sequence = new ExecCommandSequence("procedure") { AsyncStart = true };
            sequence.Commands.Add(command);
            var finished = new ManualResetEvent(false);
            sequence.Finished += (s, e) => finished.Set();
            Exception error = null;
            sequence.ExceptionOccured += (s, e) => error = error ?? e.Exception;
            sequence.Start();

            TWindow window = null;
            for (int i = 0; i < 200 && window == null; i++)
            {
                Thread.Sleep(50);
                _main.Invoke(new Action(() => window = Application.OpenForms.OfType<TWindow>().FirstOrDefault()));
            }
            Assert.Null(error);
            Assert.NotNull(window);
            Assert.False(finished.WaitOne(200));
            _main.Invoke(new Action(() => operatorAction(window)));

            Assert.True(finished.WaitOne(5000));
            Assert.Equal(CommandState.Done, sequence.CommandState);
        }

        [Fact]
        public void AMessageBoxHoldsTheProcedureUntilTheOperatorPressesOK()
        {
            var message = Catalogue.Create<ExecCommandMessageBox>("ExecCommandMessageBox");
            message.Title = "Cell";
            message.Message = "Fill the cell\\nthen press OK";

            RunAndAnswer<MessageWindow>(message, window =>
            {
                Assert.Equal("Cell", window.Text);
                Assert.Equal("Fill the cell\nthen press OK", window.MessageText);
                ((Button)window.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void AnInputBoxTakesTheValueTheOperatorConfirms()
        {
            var input = Catalogue.Create<ExecCommandInputBox>("ExecCommandInputBox");
            input.Message = "Sample name";
            input.Value = "none";

            RunAndAnswer<InputBox>(input, box =>
            {
                Assert.Equal("none", box.InputText);
                box.InputText = "S-42";
                ((Button)box.AcceptButton).PerformClick();
            });

            Assert.Equal("S-42", input.Value);
        }
    }
}
