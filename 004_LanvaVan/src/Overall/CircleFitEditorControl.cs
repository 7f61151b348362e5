/*
 * A Windows Forms panel that sets how points are picked for a circle fit and resets the picked
 * points. Initialize copies the command's selection style into the two radios, then calls the
 * base. Checking a radio writes the new style back and raises one value change. Reset passes
 * straight to the base's ResetClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using CurveFitting = LanvaVan.Maths.CurveFitting;

namespace LanvaVan.Overall
{
	/// <summary>
	/// Editor for circle fits: the points are picked on the plot (see the base); here the way they
	/// are picked (snapped to the data or free) is chosen and the selection reset.
	/// </summary>
	public class CircleFitEditorControl : BaselineFitAnalysisEditorControl
	{
		private RadioButton radioSnap;
		private RadioButton radioFree;
		private Label labelSelection;
		private Button btnReset;

		public CircleFitEditorControl(IExecCommand command)
			: base(command)
		{
			InitializeComponent();
		}

		public override void Initialize()
		{
			// Events are suspended so that setting the radios here does not echo the style back to
			// the command.
			this.SuspendEvents = true;
			radioFree.Checked = BaselineFitBaseCommand.PointSelectionStyle == CurveFitting.PointSelection.SelectFreely;
			radioSnap.Checked = BaselineFitBaseCommand.PointSelectionStyle == CurveFitting.PointSelection.SnapToDataset;
			this.SuspendEvents = false;

			base.Initialize();
		}

		private void radio_CheckedChanged(object sender, EventArgs e)
		{
			// A switch fires CheckedChanged for both radios; only the newly checked one goes on,
			// so each change is handled once.
			if (this.SuspendEvents || !((RadioButton)sender).Checked)
			{
				return;
			}
			CurveFitting.PointSelection style = radioFree.Checked ? CurveFitting.PointSelection.SelectFreely : CurveFitting.PointSelection.SnapToDataset;
			if (BaselineFitBaseCommand.PointSelectionStyle != style)
			{
				BaselineFitBaseCommand.PointSelectionStyle = style;
				this.OnValueChangedEvent(new LanvaVan.Utils.ValueChangeEventArgs(null), true);
			}
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			ResetClicked();
		}

		private void InitializeComponent()
		{
			this.labelSelection = new Label();
			this.radioSnap = new RadioButton();
			this.radioFree = new RadioButton();
			this.btnReset = new Button();
			this.SuspendLayout();
			// 
			// labelSelection
			// 
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(13, 12);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.Text = "Data selection method";
			// 
			// radioSnap
			// 
			this.radioSnap.AutoSize = true;
			this.radioSnap.Location = new Point(162, 10);
			this.radioSnap.Name = "radioSnap";
			this.radioSnap.TabIndex = 0;
			this.radioSnap.Text = "Snap to data";
			this.radioSnap.UseVisualStyleBackColor = true;
			this.radioSnap.CheckedChanged += new EventHandler(this.radio_CheckedChanged);
			// 
			// radioFree
			// 
			this.radioFree.AutoSize = true;
			this.radioFree.Location = new Point(162, 33);
			this.radioFree.Name = "radioFree";
			this.radioFree.TabIndex = 1;
			this.radioFree.Text = "Free selection";
			this.radioFree.UseVisualStyleBackColor = true;
			this.radioFree.CheckedChanged += new EventHandler(this.radio_CheckedChanged);
			// 
			// btnReset
			// 
			this.btnReset.Location = new Point(16, 60);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new Size(57, 23);
			this.btnReset.TabIndex = 2;
			this.btnReset.Text = "Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new EventHandler(this.btnReset_Click);
			// 
			// CircleFitEditorControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.labelSelection);
			this.Controls.Add(this.radioSnap);
			this.Controls.Add(this.radioFree);
			this.Controls.Add(this.btnReset);
			this.Name = "CircleFitEditorControl";
			this.Size = new Size(348, 120);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
