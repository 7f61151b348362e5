/*
 * A Windows Forms panel that edits a ConvolutionCommand: its type and four numeric settings. Every
 * edit writes straight to the command, then UpdateControl rereads all values from it, so the boxes
 * show exactly what the command holds. Which boxes are enabled follows whichever settings the
 * command reports as NaN after each change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Maths.Convolution
{
	/// <summary>
	/// Editor for a convolution: the kind of convolution and the settings that kind uses (order;
	/// radius and diffusion; rate constant). Boxes of settings the chosen kind does not use are
	/// disabled.
	/// </summary>
	public class ConvolutionEditorControl : AnalysisEditorUserControl
	{
		private readonly ConvolutionCommand _command;
		private ComboBox typeComboBox;
		private Label typeLabel;
		private Label orderLabel;
		private Label radiusLabel;
		private Label diffusionLabel;
		private Label rateConstantLabel;
		private TextBox orderTextBox;
		private TextBox radiusTextBox;
		private TextBox diffusionTextBox;
		private TextBox rateConstantTextBox;

		public ConvolutionEditorControl(ConvolutionCommand command)
			: base(command)
		{
			_command = command;
			InitializeComponent();
			// The list is filled before the first UpdateControl, because SelectedItem can only
			// pick an item already in the list.
			foreach (ConvolutionCommand.ConvolutionTypes type in Enum.GetValues(typeof(ConvolutionCommand.ConvolutionTypes)))
			{
				typeComboBox.Items.Add(type);
			}
			UpdateControl();
		}

		public override void Initialize()
		{
			UpdateControl();
		}

		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SuspendEvents || typeComboBox.SelectedItem == null)
			{
				return;
			}
			ConvolutionCommand.ConvolutionTypes newType = (ConvolutionCommand.ConvolutionTypes)typeComboBox.SelectedItem;
			// Selecting the same type again does nothing. A new type refreshes the boxes before
			// the event, so their enabled state already matches the new type.
			if (newType != _command.ConvolutionType)
			{
				_command.ConvolutionType = newType;
				UpdateControl();
				OnValueChangedEvent(new ValueChangeEventArgs(newType), true);
			}
		}

		private void textBox_Leave(object sender, EventArgs e)
		{
			if (SuspendEvents)
			{
				return;
			}
			TextBox textBox = (TextBox)sender;
			double newValue;
			// Text that does not parse is ignored; UpdateControl then shows the stored value again.
			if (double.TryParse(textBox.Text, out newValue))
			{
				// An equal value raises no event, but UpdateControl still rewrites the text. For
				// example, typing "3.0" over a stored 3 shows "3" again.
				double oldValue = GetValue(textBox);
				if (oldValue != newValue)
				{
					SetValue(textBox, newValue);
					UpdateControl();
					OnValueChangedEvent(new ValueChangeEventArgs(newValue), true);
					return;
				}
			}
			UpdateControl();
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Enter reuses the leave logic, so a value is committed without leaving the box.
				textBox_Leave(sender, EventArgs.Empty);
			}
		}

		private double GetValue(TextBox textBox)
		{
			// Any box other than the first three maps to RateConstant.
			if (textBox == orderTextBox) return _command.Order;
			if (textBox == radiusTextBox) return _command.Radius;
			if (textBox == diffusionTextBox) return _command.Diffusion;
			return _command.RateConstant;
		}

		private void SetValue(TextBox textBox, double value)
		{
			if (textBox == orderTextBox) _command.Order = value;
			else if (textBox == radiusTextBox) _command.Radius = value;
			else if (textBox == diffusionTextBox) _command.Diffusion = value;
			else _command.RateConstant = value;
		}

		private void UpdateControl()
		{
			// Events are suspended so that setting SelectedItem and the texts does not re-enter
			// the handlers.
			SuspendEvents = true;
			typeComboBox.SelectedItem = _command.ConvolutionType;
			ShowValue(orderTextBox, _command.Order);
			ShowValue(radiusTextBox, _command.Radius);
			ShowValue(diffusionTextBox, _command.Diffusion);
			ShowValue(rateConstantTextBox, _command.RateConstant);
			SuspendEvents = false;
		}

		/// <summary>
		/// A setting the chosen kind does not have reads as NaN: its box is empty and disabled.
		/// </summary>
		private static void ShowValue(TextBox textBox, double value)
		{
			textBox.Enabled = !double.IsNaN(value);
			// G6 keeps six significant digits, so 0.123456789 is shown as 0.123457.
			textBox.Text = double.IsNaN(value) ? string.Empty : value.ToString("G6");
		}

		private TextBox AddRow(Label label, string text, int row)
		{
			label.AutoSize = true;
			// Rows are 27 pixels apart. Row 0 holds the type combo, so the settings take rows 1 to
			// 4, and each box's tab index equals its row.
			label.Location = new Point(3, 6 + row * 27);
			label.Text = text;
			TextBox textBox = new TextBox();
			textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			textBox.Location = new Point(104, 3 + row * 27);
			textBox.Size = new Size(185, 20);
			textBox.TabIndex = row;
			textBox.Leave += new EventHandler(this.textBox_Leave);
			textBox.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
			this.Controls.Add(label);
			this.Controls.Add(textBox);
			return textBox;
		}

		private void InitializeComponent()
		{
			this.typeLabel = new Label();
			this.orderLabel = new Label();
			this.radiusLabel = new Label();
			this.diffusionLabel = new Label();
			this.rateConstantLabel = new Label();
			this.typeComboBox = new ComboBox();
			this.SuspendLayout();
			// 
			// typeLabel, typeComboBox
			// 
			this.typeLabel.AutoSize = true;
			this.typeLabel.Location = new Point(3, 6);
			this.typeLabel.Text = "Convolution type";
			this.typeComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Formatting shows each type through its type converter (the localized names).
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Location = new Point(104, 3);
			this.typeComboBox.Size = new Size(185, 21);
			this.typeComboBox.TabIndex = 0;
			this.typeComboBox.SelectedIndexChanged += new EventHandler(this.typeComboBox_SelectedIndexChanged);
			this.Controls.Add(this.typeLabel);
			this.Controls.Add(this.typeComboBox);
			// 
			// one row per setting
			// 
			this.orderTextBox = AddRow(this.orderLabel, "Order", 1);
			this.radiusTextBox = AddRow(this.radiusLabel, "Radius", 2);
			this.diffusionTextBox = AddRow(this.diffusionLabel, "Diffusion", 3);
			this.rateConstantTextBox = AddRow(this.rateConstantLabel, "Rate constant", 4);
			// 
			// ConvolutionEditorControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "ConvolutionEditorControl";
			this.Size = new Size(292, 150);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
