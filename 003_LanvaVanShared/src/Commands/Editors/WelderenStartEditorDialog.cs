using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.Commands.Editors
{
    /// <summary>
    /// Dialog with the settings of the spectrometer start command: the device, the wavelength
    /// range, integration, dark correction, smoothing and ADC choice.
    /// </summary>
    public class WelderenStartEditorDialog : Form
    {
        private readonly Settings _settings = new Settings();

        public WelderenStartEditorDialog()
        {
            Text = "Spectrometer settings";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 380);

            var grid = new PropertyGrid();
            grid.SetBounds(8, 8, 364, 328);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid.ToolbarVisible = false;
            grid.PropertySort = PropertySort.Categorized;
            grid.SelectedObject = _settings;

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(216, 345, 75, 25) };
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(297, 345, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { grid, okButton, cancelButton });
        }

        public string SerialNumber
        {
            get { return _settings.SerialNumber; }
            set { _settings.SerialNumber = value; }
        }

        public double StartWaveLength
        {
            get { return _settings.StartWaveLength; }
            set { _settings.StartWaveLength = value; }
        }

        public double StopWaveLength
        {
            get { return _settings.StopWaveLength; }
            set { _settings.StopWaveLength = value; }
        }

        public double IntegrationTime
        {
            get { return _settings.IntegrationTime; }
            set { _settings.IntegrationTime = value; }
        }

        public double IntegrationDelay
        {
            get { return _settings.IntegrationDelay; }
            set { _settings.IntegrationDelay = value; }
        }

        public int DarkCorrectionEnable
        {
            get { return _settings.DarkCorrectionEnable; }
            set { _settings.DarkCorrectionEnable = value; }
        }

        public int DarkCorrectionForgetPercentage
        {
            get { return _settings.DarkCorrectionForgetPercentage; }
            set { _settings.DarkCorrectionForgetPercentage = value; }
        }

        public int SmoothingSmoothModel
        {
            get { return _settings.SmoothingSmoothModel; }
            set { _settings.SmoothingSmoothModel = value; }
        }

        public int SmoothingSmoothPix
        {
            get { return _settings.SmoothingSmoothPix; }
            set { _settings.SmoothingSmoothPix = value; }
        }

        public bool UseHighResAdc
        {
            get { return _settings.UseHighResAdc; }
            set { _settings.UseHighResAdc = value; }
        }

        /// <summary>
        /// The values as the property grid shows them.
        /// </summary>
        private class Settings
        {
            [Category("Device"), DisplayName("Serial number")]
            public string SerialNumber { get; set; }

            [Category("Measurement"), DisplayName("Start wavelength (nm)")]
            public double StartWaveLength { get; set; }

            [Category("Measurement"), DisplayName("Stop wavelength (nm)")]
            public double StopWaveLength { get; set; }

            [Category("Measurement"), DisplayName("Integration time (ms)")]
            public double IntegrationTime { get; set; }

            [Category("Measurement"), DisplayName("Integration delay (ms)")]
            public double IntegrationDelay { get; set; }

            [Category("Measurement"), DisplayName("Use high resolution ADC")]
            public bool UseHighResAdc { get; set; }

            [Category("Dark correction"), DisplayName("Enable")]
            public int DarkCorrectionEnable { get; set; }

            [Category("Dark correction"), DisplayName("Forget percentage (%)")]
            public int DarkCorrectionForgetPercentage { get; set; }

            [Category("Smoothing"), DisplayName("Model")]
            public int SmoothingSmoothModel { get; set; }

            [Category("Smoothing"), DisplayName("Pixels")]
            public int SmoothingSmoothPix { get; set; }
        }
    }
}
