using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    /// <summary>
    /// The live view of one instrument of a multi-instrument run (role "MultiAutolabControl"): the
    /// front-panel display of its electrochemical interface under a caption naming the
    /// instrument, with start, hold and stop buttons that MARealtimeBehavior wires to the running
    /// procedure.
    /// </summary>
    public class MAAutolabDisplay : UserControl
    {
        private readonly GroupBox _groupBox;
        private readonly PGDisplayLcdHei _pgDisplay;
        private bool _monitoring;

        public Button startButton;
        public Button holdButton;
        public Button stopButton;

        public MAAutolabDisplay()
        {
            _groupBox = new GroupBox { Dock = DockStyle.Fill };
            _pgDisplay = new PGDisplayLcdHei { Dock = DockStyle.Fill };

            startButton = new Button { Text = "Start", Enabled = false, AutoSize = true };
            holdButton = new Button { Text = "Hold", Enabled = false, AutoSize = true };
            stopButton = new Button { Text = "Stop", Enabled = false, AutoSize = true };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(startButton);
            buttons.Controls.Add(holdButton);
            buttons.Controls.Add(stopButton);

            _groupBox.Controls.Add(_pgDisplay);
            _groupBox.Controls.Add(buttons);
            Controls.Add(_groupBox);
        }

        /// <summary>
        /// The caption: the instrument the display shows.
        /// </summary>
        public override string Text
        {
            get { return _groupBox.Text; }
            set { _groupBox.Text = value; }
        }

        /// <summary>
        /// The electrochemical interface shown; null detaches the display.
        /// </summary>
        public HEI Hei
        {
            get { return _pgDisplay.HEI; }
            set
            {
                _pgDisplay.HEI = value;
                UpdateMonitoring();
            }
        }

        /// <summary>
        /// Whether the display polls the interface for its values.
        /// </summary>
        public bool Monitoring
        {
            get { return _monitoring; }
            set
            {
                _monitoring = value;
                UpdateMonitoring();
            }
        }

        private void UpdateMonitoring()
        {
            if (_pgDisplay.EIUpdater != null)
                _pgDisplay.EIUpdater.Enabled = _monitoring && _pgDisplay.HEI != null;
        }
    }
}
