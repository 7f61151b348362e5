using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Validation
{
    /// <summary>
    /// Shows the validation results of the procedures before a run, grouped by the key they were
    /// added under (an instrument or the whole configuration). OK continues the run; with errors
    /// only Cancel is offered.
    /// </summary>
    public class ValidationForm : Form
    {
        private readonly int _timeOut;
        private readonly ListView _resultsListView;
        private readonly Button _okButton;
        private Timer _timer;

        /// <param name="timeOut">How long the form stays open: below 0 until the user closes it, 0
        /// not shown at all, above 0 that many milliseconds.</param>
        public ValidationForm(int timeOut)
        {
            _timeOut = timeOut;

            Text = "Validation";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(600, 400);

            _resultsListView = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                Bounds = new Rectangle(8, 8, 584, 350),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            _resultsListView.Columns.Add("Source", 140);
            _resultsListView.Columns.Add("Level", 90);
            _resultsListView.Columns.Add("Message", 340);

            _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(436, 366, 75, 25) };
            _okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(517, 366, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = _okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { _resultsListView, _okButton, cancelButton });
        }

        public int NrOfErrors { get; private set; }

        public int NrOfWarnings { get; private set; }

        /// <summary>
        /// Adds the results of one key and a line with its estimated memory use.
        /// </summary>
        public void AddValidationResults(string key, List<ResultInfo> results, ulong memoryFootPrint)
        {
            foreach (ResultInfo result in results)
            {
                if (result.Level == ResultInfo.ResultLevel.Error)
                    NrOfErrors++;
                else if (result.Level == ResultInfo.ResultLevel.Warning)
                    NrOfWarnings++;

                var item = new ListViewItem(new[] { key, result.Level.ToString(), result.Message });
                if (result.Level == ResultInfo.ResultLevel.Error)
                    item.ForeColor = Color.Red;
                else if (result.Level == ResultInfo.ResultLevel.Warning)
                    item.ForeColor = Color.DarkOrange;
                _resultsListView.Items.Add(item);
            }

            _resultsListView.Items.Add(new ListViewItem(new[] { key, ResultInfo.ResultLevel.Information.ToString(),
                string.Format("Estimated memory use: {0} kB", memoryFootPrint / 1024) }));

            // A run with errors cannot go on.
            _okButton.Enabled = NrOfErrors == 0;
        }

        /// <summary>
        /// With a time out the form closes by itself: the run goes on when there are no errors.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_timeOut == 0)
            {
                DialogResult = NrOfErrors == 0 ? DialogResult.OK : DialogResult.Cancel;
            }
            else if (_timeOut > 0)
            {
                _timer = new Timer { Interval = _timeOut };
                _timer.Tick += (sender, args) =>
                {
                    _timer.Stop();
                    DialogResult = NrOfErrors == 0 ? DialogResult.OK : DialogResult.Cancel;
                };
                _timer.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            base.Dispose(disposing);
        }
    }
}
