/*
 * Window showing a message and a progress bar that a worker can update from any thread. Closing it
 * before Finish has been called does not close it: it disables the cancel button and raises
 * Cancel. Only Finish actually closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace LanvaVan.Utils.General
{
    
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow
    {
        private bool _finished;

        public ProgressWindow(string message, int minimum, int maximum)
        {
            InitializeComponent();
            textBlock.Text = message;
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_finished)
            {
                cancelButton.IsEnabled = false;
                OnCancel();
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        public void SetProgress(int value)
        {
            // Calls from other threads are sent to the window's dispatcher and wait until the bar
            // has been updated.
            if (Dispatcher.CheckAccess())
            {
                progressBar.Value = value;
            }
            else
            {
                Dispatcher.Invoke(new Action<int>(SetProgress), value);
            }
        }

        public void Finish()
        {
            _finished = true;
            Close();
        }

        public event EventHandler Cancel;

        protected void OnCancel()
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty);
            }
        }
    }
}
