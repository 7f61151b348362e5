/*
 * A Windows Forms panel that edits a MovingAverageFitCommand's window size with a numeric up-down.
 * Initialize loads the value with events suspended, and user edits are written back and announced
 * only when they differ.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Maths.Fit.MovingAverage
{
	/// <summary>
	/// Editor for a moving average fit: the number of points averaged per block (the window size).
	/// </summary>
	public class MovingAverageControl : AnalysisEditorUserControl
	{
		private readonly MovingAverageFitCommand _command;
		private Label windowSizeLabel;
		private NumericUpDown windowSizeUpDown;

		public MovingAverageControl(MovingAverageFitCommand command)
			: base(command)
		{
			_command = command;
			InitializeComponent();
		}

		public override void Initialize()
		{
			SuspendEvents = true;
			// The stored value is clamped to 1..int.MaxValue for display. A stored 0 shows as 1,
			// but the command keeps 0 until the user edits.
			windowSizeUpDown.Value = Math.Max(windowSizeUpDown.Minimum, Math.Min(windowSizeUpDown.Maximum, _command.WindowSize));
			SuspendEvents = false;
		}

		private void windowSizeUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (SuspendEvents)
			{
				return;
			}
			// The decimal fits in an int because Maximum is int.MaxValue.
			int windowSize = (int)windowSizeUpDown.Value;
			if (_command.WindowSize != windowSize)
			{
				_command.WindowSize = windowSize;
				OnValueChangedEvent(new ValueChangeEventArgs(windowSize), true);
			}
		}

		private void InitializeComponent()
		{
			this.windowSizeLabel = new Label();
			this.windowSizeUpDown = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.windowSizeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// windowSizeLabel
			// 
			this.windowSizeLabel.AutoSize = true;
			this.windowSizeLabel.Location = new Point(3, 6);
			this.windowSizeLabel.Name = "windowSizeLabel";
			this.windowSizeLabel.Text = "Window size";
			// 
			// windowSizeUpDown
			// 
			this.windowSizeUpDown.Location = new Point(104, 3);
			this.windowSizeUpDown.Minimum = 1;
			this.windowSizeUpDown.Maximum = int.MaxValue;
			this.windowSizeUpDown.Name = "windowSizeUpDown";
			this.windowSizeUpDown.Size = new Size(100, 20);
			this.windowSizeUpDown.TabIndex = 0;
			this.windowSizeUpDown.Value = 2;
			this.windowSizeUpDown.ValueChanged += new EventHandler(this.windowSizeUpDown_ValueChanged);
			// 
			// MovingAverageControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.windowSizeLabel);
			this.Controls.Add(this.windowSizeUpDown);
			this.Name = "MovingAverageControl";
			this.Size = new Size(292, 60);
			((System.ComponentModel.ISupportInitialize)(this.windowSizeUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
