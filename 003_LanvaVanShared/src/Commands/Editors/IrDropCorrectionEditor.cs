using System;
using System.Globalization;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Shared.Commands.Editors
{
    /// <summary>
    /// Analysis editor of the iR drop correction: the solution resistance Ru. A valid value is
    /// written to the command, which then runs again so the corrected potential follows.
    /// </summary>
    public class IrDropCorrectionEditor : AnalysisEditorUserControl
    {
        private readonly IrDropCorrection _irDropCorrection;
        private readonly TextBox _ruTextBox;

        public IrDropCorrectionEditor(IrDropCorrection command)
            : base(command)
        {
            _irDropCorrection = command;

            var ruLabel = new Label { Text = "Ru (" + Symbols.Ohm + ")", AutoSize = true, Left = 6, Top = 9 };
            _ruTextBox = new TextBox { Left = 80, Top = 6, Width = 100 };
            _ruTextBox.Validating += RuTextBox_Validating;
            _ruTextBox.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    ApplyRu();
            };
            Controls.Add(ruLabel);
            Controls.Add(_ruTextBox);
            Height = 32;
        }

        public override void Initialize()
        {
            _ruTextBox.Text = _irDropCorrection.Ru.ToString(CultureInfo.CurrentCulture);
            base.Initialize();
        }

        private void RuTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ApplyRu();
        }

        /// <summary>
        /// Text that is no number shows the command's value again.
        /// </summary>
        private void ApplyRu()
        {
            double ru;
            if (!double.TryParse(_ruTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out ru))
            {
                _ruTextBox.Text = _irDropCorrection.Ru.ToString(CultureInfo.CurrentCulture);
                return;
            }

            if (ru != _irDropCorrection.Ru)
            {
                _irDropCorrection.Ru = ru;
                OnValueChangedEvent(new ValueChangeEventArgs(ru), true);
            }
        }
    }
}
