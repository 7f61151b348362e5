/*
 * Shows a message as a sequence step and blocks the sequence until the message is closed, times
 * out, or the command is stopped or aborted. OnStart can pass the title and message to a static
 * MessageBoxProvider and wait for its task. Otherwise it opens a MessageWindow owned by the
 * WinForms main form, or by the WPF main window when there is no main form, and waits on a handle
 * that is set once the window has closed. OnStop and OnAbortTotal close whichever one is showing,
 * which releases OnStart, and nothing is read back from the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using LanvaVan.Utils.Controls;
using Application = System.Windows.Application;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    public class ExecCommandMessageBox : ExecCommandBase
    {
        /// <summary>
        /// Holds the open window from ShowMessageWindow until the end of OnStart so OnStop and
        /// OnAbortTotal can close it; it is not serialized.
        /// </summary>
        [NonSerialized]
        private MessageWindow _messageWindow;

        /// <summary>
        /// The default message text is the string "Message".
        /// </summary>
        public ExecCommandMessageBox()
            : this("Message")
        {
        }

        /// <summary>
        /// Each parameter is first created with its key name as its value, then Title is set to
        /// "Title" and Message to the argument; for example, new ExecCommandMessageBox("Done") has
        /// title "Title" and message "Done".
        /// </summary>
        public ExecCommandMessageBox(string message)
        {
            LocalizedText = Name = "ExecCommandMessageBox";

            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Message, "Message",
                new ParameterObject(ParameterNames.param_Message)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_Title, "Title",
                new ParameterObject(ParameterNames.param_Title)));
            // The 30 only takes effect once UseTimeLimit is set to true.
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_TimeLimit, "TimeLimit",
                new ParameterObject(30)));
            CommandParameters13.Add(new CommandParameter(ParameterNames.param_UseTimeLimit, "UseTimeLimit",
                new ParameterObject(false)));

            Title = ParameterNames.param_Title;
            Message = message;

            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Static, so when it is set every message box command is shown through this provider
        /// instead of a form.
        /// </summary>
        public static IMessageBoxProvider MessageBoxProvider { get; set; }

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
        /// Builds and shows a modeless window, so it has to run on the thread that owns owner, and
        /// an empty Title is shown as "-". The wait handle is set in FormClosed, after the window
        /// has fully closed, since no value needs to be read from it.
        /// </summary>
        private void ShowMessageWindow(Icon icon, EventWaitHandle waitHandle, IWin32Window owner)
        {
            _messageWindow 
                = new MessageWindow
                {
                    Text = String.IsNullOrEmpty(Title) ? "-" : Title,
                    MessageText = EcoConvert.InterpretEscapeCharacters(Message),
                    Icon = icon
                };
            // Without UseTimeLimit, the window keeps its own TimeOut and TimeLimit is ignored.
            if (UseTimeLimit)
            {
                _messageWindow.TimeOut = TimeLimit;
            }
            _messageWindow.FormClosed += (a, b) =>
            {
                waitHandle.Set();
            };
            _messageWindow.Show(owner);
        }

        /// <summary>
        /// Kept out of OnStart: where WPF does not run (Mono), a method that names WPF types cannot
        /// be compiled, and OnStart must still run for the WinForms main form.
        /// </summary>
        private void ShowOnWpfMainWindow(EventWaitHandle waitHandle)
        {
            // Runs synchronously on the WPF UI thread and wraps the WPF main window's handle as
            // the WinForms owner, without an icon.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var mainWindow = Application.Current.MainWindow;
                ShowMessageWindow(null, waitHandle, new WpfWindowWrapper(new WindowInteropHelper(mainWindow).Handle));
            }));
        }

        /// <summary>
        /// Blocks the calling thread until the message is finished.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            base.OnStart(args);
            
            if (MessageBoxProvider != null)
            {
                // Wait blocks until the provider's task completes, and any result it carries is
                // not used.
                MessageBoxProvider.Show(this, 
                    String.IsNullOrEmpty(Title) ? "-" : Title, 
                    EcoConvert.InterpretEscapeCharacters(Message), 
                    UseTimeLimit,
                    TimeLimit).Wait();
                return;
            }
            else
            {
                // AutoReset and starting unset, so only the FormClosed handler releases the
                // WaitOne below.
                var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                var mainForm = EcoEnvironment.MainForm;
                if (mainForm != null)
                {
                    // The window is shown with the main form's icon and is owned by the main form.
                    Threadsafe.CallMethod(mainForm, () => ShowMessageWindow(mainForm.Icon, waitHandle, mainForm));
                }
                else
                {
                    // With no WinForms main form, the WPF main window is used instead.
                    ShowOnWpfMainWindow(waitHandle);
                }

                // The handle is closed only after the window has signalled it, and _messageWindow
                // is then cleared below on both paths.
                waitHandle.WaitOne();
                waitHandle.Close();
            }
            _messageWindow = null;
        }

        /// <summary>
        /// Closing the window raises FormClosed, which sets the handle and lets OnStart return;
        /// with a provider, the provider is asked to close its message for this command.
        /// </summary>
        protected override void OnStop()
        {
            if (MessageBoxProvider != null)
            {
                MessageBoxProvider.Close(this);
            }
            else
            {
                if (_messageWindow != null)
                {
                    _messageWindow.CallMethod(_messageWindow.Close);
                }
            }
            base.OnStop();
        }

        /// <summary>
        /// Closes the message the same way as OnStop when the whole run is aborted, then runs the
        /// base abort handling.
        /// </summary>
        protected override void OnAbortTotal()
        {
            if (MessageBoxProvider != null)
            {
                MessageBoxProvider.Close(this);
            }
            else
            {
                if (_messageWindow != null)
                {
                    _messageWindow.CallMethod(_messageWindow.Close);
                }
            }
            base.OnAbortTotal();
        }

        public override EnumCommandType Type
        {
            get { return EnumCommandType.Other; }
        }

        #region IProgress Member

        /// <summary>
        /// Returns a fixed estimate of 5 whatever TimeLimit and UseTimeLimit are set to.
        /// </summary>
        public override double GetEstimatedDuration()
        {
            return 5;
        }

        #endregion

        #region HACK Fixup for versions greater than 1.7 less 2.0

        /// <summary>
        /// After deserialization, adds TimeLimit and UseTimeLimit with the constructor's defaults
        /// (30 and false) for any the stored command lacks, and makes this command their parent.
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
        /// Keys for CommandParameters13; the Message and Title keys also serve as the default
        /// texts.
        /// </summary>
        public class ParameterNames
        {
            public const string param_Message = "Message";
            public const string param_Title = "Title";
            public const string param_TimeLimit = "TimeLimit";
            public const string param_UseTimeLimit = "UseTimeLimit";
        }
    }
}
