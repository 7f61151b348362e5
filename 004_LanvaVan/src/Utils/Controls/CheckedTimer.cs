/*
 * Wraps a Windows Forms timer in a user control: a check box switches it on and off, and a numeric
 * field sets its interval in milliseconds, from 1000 by default up to 100000. The constructor
 * hooks the child controls' events after InitializeComponent has created them, so user edits flow
 * straight into the timer. The timer's Tick and the check box's CheckedChanged are raised again
 * with this control as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	public class CheckedTimer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox chkOnOff;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		public event EventHandler Tick;
		public event EventHandler CheckedChanged;

		public CheckedTimer()
		{
			InitializeComponent();

			numericUpDown1.ValueChanged += new EventHandler(numericUpDown1_ValueChanged);
			chkOnOff.CheckedChanged += new EventHandler(chkOnOff_CheckedChanged);
			timer1.Tick += new EventHandler(timer1_Tick);
		}

		public bool Checked
		{
			get { return chkOnOff.Checked; }
			set { chkOnOff.Checked = value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				timer1.Dispose();
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkOnOff = new System.Windows.Forms.CheckBox();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.SuspendLayout();
			// 
			// chkOnOff
			// 
			this.chkOnOff.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkOnOff.Dock = System.Windows.Forms.DockStyle.Left;
			this.chkOnOff.Location = new System.Drawing.Point(0, 0);
			this.chkOnOff.Name = "chkOnOff";
			this.chkOnOff.Size = new System.Drawing.Size(16, 24);
			this.chkOnOff.TabIndex = 0;
			this.chkOnOff.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.numericUpDown1.Location = new System.Drawing.Point(16, 0);
			this.numericUpDown1.Maximum = new decimal(new int[] {
																	100000,
																	0,
																	0,
																	0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(88, 20);
			this.numericUpDown1.TabIndex = 1;
			this.numericUpDown1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numericUpDown1.Value = new decimal(new int[] {
																  1000,
																  0,
																  0,
																  0});
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			// 
			// CheckedTimer
			// 
			this.Controls.Add(this.numericUpDown1);
			this.Controls.Add(this.chkOnOff);
			this.Name = "CheckedTimer";
			this.Size = new System.Drawing.Size(104, 24);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public int IntervalTime
		{
			get { return timer1.Interval; }
			set 
			{ 
				timer1.Interval = value;
				// Assigning Value raises ValueChanged, whose handler writes the same interval to
				// the timer again.
				numericUpDown1.Value = Convert.ToDecimal(value);
			}
		}
		public bool TimerEnabled
		{
			get { return timer1.Enabled; }
			// Changing the check box runs its CheckedChanged handler, which also raises this
			// control's CheckedChanged event.
			set { timer1.Enabled = value; chkOnOff.Checked = value; }
		}
		private void numericUpDown1_ValueChanged(object sender, EventArgs e)
		{
			timer1.Interval = Convert.ToInt32(numericUpDown1.Value);
		}

		private void chkOnOff_CheckedChanged(object sender, EventArgs e)
		{
			// Subscribers run before the timer's Enabled state is updated.
			OnCheckedChanged(EventArgs.Empty);
			timer1.Enabled = chkOnOff.Checked;
		}
		protected void OnCheckedChanged(EventArgs e)
		{
			if(CheckedChanged != null)
				CheckedChanged(this, e);
		}
		private void timer1_Tick(object sender, EventArgs e)
		{
			OnTick(e);
		}
		protected void OnTick(EventArgs e)
		{
			if(Tick != null)
				Tick(this, e);
		}
	}
}
