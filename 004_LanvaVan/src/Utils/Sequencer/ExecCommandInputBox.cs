/*
 * Shows a text prompt as a sequence step and blocks the sequence until the prompt is answered,
 * closed, stopped or aborted. OnStart can hand the request to a static InputBoxProvider and wait
 * on its task. Without a provider, it builds an InputBox owned by the WinForms main form, or by
 * the WPF main window when there is none, and then waits on a handle that the box's closing
 * handler sets. The Value parameter works both ways: it seeds the box and receives the typed text
 * when the box closes with OK or the provider returns non-null. OnStop and OnAbortTotal close
 * whichever one is showing, which releases the waiting OnStart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using LanvaVan.Utils.Controls;
using Application = System.Windows.Application;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    public class ExecCommandInputBox : ExecCommandBase
    {
        /// <summary>
        /// Set by ShowInputBox and cleared after OnStart's wait ends; it is not serialized, so a
        /// deserialized command starts with no box, and OnStop and OnAbortTotal read it to close a
        /// box that is still open.
        /// </summary>
        [NonSerialized]
        private InputBox _inputBox;

        public ExecCommandInputBox()
        {
            LocalizedText = Name = "ExecCommandInputBox";

            // Every value lives in CommandParameters13 under a ParameterNames key, and the
            // properties below read and write through those keys, so the keys used here, in the
            // properties and in Fixup must stay the same.
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Message, "Message",
                new ParameterObject(LanvaVan.Properties.Resource.Message)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Title, "Title",
                new ParameterObject(LanvaVan.Properties.Resource.Title)));
            // Marked InOut, so the text entered in the box is written back into this parameter
            // after the step.
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Value, "Value",
                new ParameterObject(LanvaVan.Properties.Resource.DefaultValue), IParameterDirection.InOut));
            // The limit defaults to 30 but has no effect until UseTimeLimit, which starts false,
            // is set.
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_TimeLimit, "TimeLimit",
                new ParameterObject(30)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_UseTimeLimit, "UseTimeLimit",
                new ParameterObject(false)));
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Static, so when it is set every input box command sends its prompt through this provider
        /// instead of opening a form.
        /// </summary>
        public static IInputBoxProvider InputBoxProvider { get; set; }

        [Editor(typeof (MessageTypeEditor), typeof (UITypeEditor))]
        public string Message
        {
            get { return CommandParameters13[ParameterNames.param_Message].ValueAsString; }
            set { CommandParameters13[ParameterNames.param_Message].Value = value; }
        }

        public string Title
        {
            get { return CommandParameters13[ParameterNames.param_Title].ValueAsString; }
            set { CommandParameters13[ParameterNames.param_Title].Value = value; }
        }

        public string Value
        {
            get { return CommandParameters13[ParameterNames.param_Value].ValueAsString; }
            set { CommandParameters13[ParameterNames.param_Value].Value = value; }
        }

        public int TimeLimit
        {
            get { return CommandParameters13[ParameterNames.param_TimeLimit].ValueAsInt; }
            set { CommandParameters13[ParameterNames.param_TimeLimit].Value = value; }
        }

        [TypeConverter(typeof (BooleanTypeConverter))]
        public bool UseTimeLimit
        {
            get { return CommandParameters13[ParameterNames.param_UseTimeLimit].ValueAsBoolean; }
            set { CommandParameters13[ParameterNames.param_UseTimeLimit].Value = value; }
        }

        /// <summary>
        /// Creates and shows a modeless form, so it has to run on the thread that owns owner; an
        /// empty or null Title is shown as "-". The closing handler copies InputText into Value
        /// only when DialogResult is OK and then sets waitHandle so OnStart can continue; it hooks
        /// FormClosing so the text is read while the form is still open.
        /// </summary>
        private void ShowInputBox(Icon icon, EventWaitHandle waitHandle, IWin32Window owner)
        {
            _inputBox = new InputBox
            {
                Text = String.IsNullOrEmpty(Title) ? "-" : Title,
                Message = EcoConvert.InterpretEscapeCharacters(Message),
                InputText = Value,
                Icon = icon
            };
            // Without UseTimeLimit, TimeLimit is ignored and the box keeps its own TimeOut.
            if (UseTimeLimit)
            {
                _inputBox.TimeOut = TimeLimit;
            }
            _inputBox.FormClosing += (a, b) =>
            {
                if (_inputBox.DialogResult == DialogResult.OK)
                {
                    Value = _inputBox.InputText;
                }
                waitHandle.Set();
            };
            _inputBox.Show(owner);
        }

        /// <summary>
        /// Kept out of OnStart: where WPF does not run (Mono), a method that names WPF types cannot
        /// be compiled, and OnStart must still run for the WinForms main form.
        /// </summary>
        private void ShowOnWpfMainWindow(EventWaitHandle waitHandle)
        {
            // Dispatcher.Invoke runs the lambda synchronously on the WPF UI thread; the main
            // window's HWND is wrapped so the WinForms box can use it as owner, and no icon is
            // passed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var mainWindow = Application.Current.MainWindow;
                ShowInputBox(null, waitHandle, new WpfWindowWrapper(new WindowInteropHelper(mainWindow).Handle));
            }));
        }

        /// <summary>
        /// Blocks the calling thread until the prompt has finished on one of the two paths.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            
            if (InputBoxProvider != null)
            {
                // Uses the same title and message handling as ShowInputBox, and passes the current
                // Value as the default text together with both timing settings.
                Task<string> results = InputBoxProvider.Show(this, 
                    String.IsNullOrEmpty(Title) ? "-" : Title, 
                    EcoConvert.InterpretEscapeCharacters(Message), 
                    Value, 
                    UseTimeLimit,
                    TimeLimit);

                // Blocks until the provider's task completes; a null result leaves Value as it
                // was.
                results.Wait();
                if (results.Result != null)
                {
                    Value = results.Result;
                }
            }
            else
            {
                // AutoReset and initially unset, so the WaitOne below returns only after the box's
                // closing handler calls Set.
                var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                var mainForm = EcoEnvironment.MainForm;
                if (mainForm != null)
                {
                    // The box gets the main form's icon and the main form as its owner.
                    Threadsafe.CallMethod(mainForm, () => ShowInputBox(mainForm.Icon, waitHandle, mainForm));
                }
                else
                {
                    // With no WinForms main form, the WPF application's main window is used
                    // instead.
                    ShowOnWpfMainWindow(waitHandle);
                }

                // The handle is closed only after the closing handler has signalled it, and
                // _inputBox is then cleared so a later OnStop finds no box to close.
                waitHandle.WaitOne();
                waitHandle.Close();

                _inputBox = null;
            }
        }

        /// <summary>
        /// Closing the box fires its closing handler, which sets the wait handle and lets a blocked
        /// OnStart return; with a provider, Close asks the provider to end its prompt for this
        /// command.
        /// </summary>
        protected override void OnStop()
        {
            if (InputBoxProvider != null)
            {
                InputBoxProvider.Close(this);
            }
            else
            {
                if (_inputBox != null)
                {
                    _inputBox.CallMethod(_inputBox.Close);
                }
            }
            base.OnStop();
        }

        /// <summary>
        /// Closes the prompt the same way as OnStop when the whole run is aborted, before the base
        /// abort handling runs.
        /// </summary>
        protected override void OnAbortTotal()
        {
            if (InputBoxProvider != null)
            {
                InputBoxProvider.Close(this);
            }
            else
            {
                if (_inputBox != null)
                {
                    _inputBox.CallMethod(_inputBox.Close);
                }
            }
            base.OnAbortTotal();
        }

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Other; }
        }

        #region HACK Fixup for versions greater than 1.7 less 2.0

        /// <summary>
        /// Runs after deserialization and adds TimeLimit and UseTimeLimit with the constructor's
        /// defaults (30 and false) when the stored command lacks them, so the properties never look
        /// up a missing key.
        /// </summary>
        [Obsolete("Fixup between different versions of 1.7. Remove for version 1.8")]
        [OnDeserialized]
        private void Fixup(StreamingContext context)
        {
            const string timeLimitName = ParameterNames.param_TimeLimit;
            if (!CommandParameters13.Contains(timeLimitName))
            {
                CommandParameters13.Add(new CommandParameter(timeLimitName, "TimeLimit", new ParameterObject(30)));
                CommandParameters13[timeLimitName].Parent = this;
            }

            const string useTimeLimitName = ParameterNames.param_UseTimeLimit;
            if (!CommandParameters13.Contains(useTimeLimitName))
            {
                CommandParameters13.Add(new CommandParameter(useTimeLimitName, "UseTimeLimit", new ParameterObject(false)));
                CommandParameters13[useTimeLimitName].Parent = this;
            }
        }

        #endregion

        /// <summary>
        /// Key strings for CommandParameters13; each equals the display name passed alongside it in
        /// the constructor.
        /// </summary>
        public class ParameterNames
        {
            public const string param_Message = "Message";
            public const string param_Title = "Title";
            public const string param_Value = "Value";
            public const string param_TimeLimit = "TimeLimit";
            public const string param_UseTimeLimit = "UseTimeLimit";
        }
    }
}
