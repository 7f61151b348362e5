/*
 * Edits the coefficient list of a Function<double, double> in a dialog, keeping a private list, a
 * list box and the function's Coefficients in step. Setting DataSource appends the function's
 * coefficients to the private list and redraws the description box, list box and radio buttons.
 * The Add button, the Return key, the Delete key and the Clear button each change the private list
 * and the list box, then assign the list back as Coefficients and show the function's ToString
 * again. Checking a radio button replaces the function with a new one of the chosen kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Summary description for MathFunction.
	/// </summary>
	public class MathFunctionDialog : System.Windows.Forms.Form
	{
		#region Private members



		/// <summary>
		/// Null until DataSource is set; the add, clear and delete handlers dereference it without
		/// a check, so it must be set before they run.
		/// </summary>
		private Functions.Function<double, double> _datasource;

		private System.ComponentModel.IContainer components;

		#region Controls

		private System.Windows.Forms.TextBox tbFunctionDescription;
		private System.Windows.Forms.Label circuitDescriptionLabel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button buttonOK;
		private ListBox lbCoefficients;
		private Button buttonAdd;
		private Button buttonClear;
		private TextBox textBoxValue;
		private RadioButton radioCircle;
		private RadioButton radioExponential;
		private RadioButton radioPolynomial;
		#endregion

		/// <summary>
		/// Working list of coefficients; after every edit this same list object is assigned to
		/// DataSource.Coefficients.
		/// </summary>
		private readonly List<double> _polynoms = new List<double>();
		#endregion

		#region Constructor

		public MathFunctionDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Here is where we get the strings
			//
			InitializeStrings();
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the controls exist before the setter
		/// calls ShowDataSource.
		/// </summary>
		public MathFunctionDialog(Functions.Function<double, double> dataSource)
			: this()
		{
			DataSource = dataSource;
		}

		private void InitializeStrings()
		{
			// These strings don't need ability to localize, becouse fo them used .Resx files
			circuitDescriptionLabel.Text =Properties.Resource.FunctionDescription;
			cancelButton.Text = Properties.Resource.ButtonCancel;
			buttonOK.Text = Properties.Resource.ButtonOK;
			buttonClear.Text = Properties.Resource.ButtonClear;
			buttonAdd.Text = Properties.Resource.Add;
			radioCircle.Text = Properties.Resource.Circle;
			Text = Properties.Resource.FunctionDialog;
		}
		#endregion

		#region Public properties Data Source

		public Functions.Function<double, double> DataSource
		{
			get
			{
				return _datasource;
			}

			set
			{
				_datasource = value;
				// Appends to whatever the list already holds rather than replacing it.
				_polynoms.AddRange(value.Coefficients);
				ShowDataSource();
			}
		}
		#endregion

		#region Private methods

		private void Form_Load(object sender, System.EventArgs e)
		{
			ShowDataSource();
			// These key handlers are attached on Load, not in InitializeComponent.
			textBoxValue.KeyDown += textBoxValue_KeyDown;
			KeyDown += form_KeyDown;
			lbCoefficients.KeyDown += lbCoefficients_KeyDown;
		}

		private void lbCoefficients_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Delete:
					var item = lbCoefficients.SelectedItem;
					if (item != null)
					{
						lbCoefficients.Items.Remove(item);
						// List.Remove drops the first equal value, so with coefficients 2, 5, 2
						// deleting either 2 leaves 5, 2.
						_polynoms.Remove(Convert.ToDouble(item));
					}
					// Runs even with no selection, reassigning the unchanged list.
					DataSource.Coefficients = _polynoms;
					tbFunctionDescription.Text = DataSource.ToString();
					break;
			}
		}
		private void form_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					AddTextBoxValue();
					break;
				case Keys.Delete:
					var item = lbCoefficients.SelectedItem;
					if (item != null)
					{
						lbCoefficients.Items.Remove(item);
						_polynoms.Remove(Convert.ToDouble(item));
					}
					DataSource.Coefficients = _polynoms;
					tbFunctionDescription.Text = DataSource.ToString();
					break;
			}
		}
		void textBoxValue_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					AddTextBoxValue();
					break;
			}
		}
		private void ShowDataSource()
		{
			// With no function set, nothing is shown and the controls keep their current contents.
			if (DataSource != null)
			{
				tbFunctionDescription.Text = DataSource.ToString();
				if (DataSource.Coefficients != null)
				{
					// The list box is rebuilt only when Coefficients is non-null; otherwise its
					// old items stay.
					lbCoefficients.Items.Clear();
					foreach (var item in DataSource.Coefficients)
					{
						lbCoefficients.Items.Add(item);
					}
				}
				// Each button is set by a type test, so a function of another type leaves all
				// three unchecked.
				radioCircle.Checked = DataSource is CircleTopHalf<double>;
				radioExponential.Checked = DataSource is Exponential<double>;
				radioPolynomial.Checked = DataSource is Polynomial<double>;
			}
		}

		private void buttonClear_Click(object sender, EventArgs e)
		{
			lbCoefficients.Items.Clear();
			_polynoms.Clear();
			// Clears to an empty list but keeps the same function object.
			DataSource.Coefficients = _polynoms;
			tbFunctionDescription.Text = DataSource.ToString();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			AddTextBoxValue();
		}

		private void AddTextBoxValue()
		{
			double newValue;

			try
			{
				// Text that does not parse as a double clears the box and returns without touching
				// the list or the function.
				newValue = Convert.ToDouble(textBoxValue.Text);
			}

			catch
			{
				textBoxValue.Text = string.Empty;
				return;
			}

			_polynoms.Add(newValue);
			textBoxValue.Text = string.Empty;
			textBoxValue.Focus();
			lbCoefficients.Items.Add(newValue);
			// Selects the new entry so a following Delete removes it.
			lbCoefficients.SelectedIndex = lbCoefficients.Items.Count - 1;
			DataSource.Coefficients = _polynoms;
			tbFunctionDescription.Text = DataSource.ToString();
		}

		/// <summary>
		/// CheckedChanged fires for the button losing its check as well as the one gaining it; only
		/// the checked branch acts, and the type test skips replacement when the function is
		/// already that kind, as when ShowDataSource sets Checked.
		/// </summary>
		private void radio_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCircle.Checked)
			{
				if (!(DataSource is CircleTopHalf<double>))
				{
					// Each kind starts from fixed coefficients passed to its constructor, and the
					// DataSource setter then refreshes the display.
					DataSource = new CircleTopHalf<double>(new[] { 1.0, 0.0, 0.0 });
				}
			}
			else if (radioPolynomial.Checked)
			{
				if (!(DataSource is Polynomial<double>))
				{
					DataSource = new Polynomial<double>(new[] { 0.0, 1.0 });
				}
			}
			else if (radioExponential.Checked)
			{
				if (!(DataSource is Exponential<double>))
				{
					DataSource = new Exponential<double>(new[] { 0.0, 1.0, 1.0 });
				}
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			// Lets the base Form release its own resources after the designer components.
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			tbFunctionDescription = new System.Windows.Forms.TextBox();
			circuitDescriptionLabel = new System.Windows.Forms.Label();
			cancelButton = new System.Windows.Forms.Button();
			buttonOK = new System.Windows.Forms.Button();
			lbCoefficients = new ListBox();
			buttonAdd = new Button();
			buttonClear = new Button();
			textBoxValue = new TextBox();
			radioCircle = new RadioButton();
			radioExponential = new RadioButton();
			radioPolynomial = new RadioButton();
			SuspendLayout();
			//
			// tbFunctionDescription
			//
			tbFunctionDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbFunctionDescription.Location = new System.Drawing.Point(140, 20);
			tbFunctionDescription.Name = "tbFunctionDescription";
			tbFunctionDescription.ReadOnly = true;
			tbFunctionDescription.Size = new System.Drawing.Size(191, 20);
			tbFunctionDescription.TabIndex = 2;
			//
			// circuitDescriptionLabel
			//
			circuitDescriptionLabel.AutoSize = true;
			circuitDescriptionLabel.Location = new System.Drawing.Point(14, 23);
			circuitDescriptionLabel.Name = "circuitDescriptionLabel";
			circuitDescriptionLabel.Size = new Size(102, 13);
			circuitDescriptionLabel.TabIndex = 3;
			circuitDescriptionLabel.Text = "Function description";
			//
			// cancelButton
			//
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(256, 219);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 6;
			cancelButton.Text = "Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			//
			// buttonOK
			//
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(175, 219);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(75, 23);
			buttonOK.TabIndex = 7;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = true;
			//
			// lbCoefficients
			//
			lbCoefficients.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbCoefficients.Location = new Point(117, 65);
			lbCoefficients.Name = "lbCoefficients";
			lbCoefficients.Size = new Size(217, 121);
			lbCoefficients.TabIndex = 8;
			//
			// buttonAdd
			//
			buttonAdd.FlatStyle = FlatStyle.System;
			buttonAdd.Location = new Point(18, 106);
			buttonAdd.Name = "buttonAdd";
			buttonAdd.Size = new Size(78, 24);
			buttonAdd.TabIndex = 9;
			buttonAdd.Text = "Add";
			buttonAdd.Click += buttonAdd_Click;
			//
			// buttonClear
			//
			buttonClear.FlatStyle = FlatStyle.System;
			buttonClear.Location = new Point(18, 149);
			buttonClear.Name = "buttonClear";
			buttonClear.Size = new Size(78, 24);
			buttonClear.TabIndex = 10;
			buttonClear.Text = "Clear";
			buttonClear.Click += buttonClear_Click;
			//
			// textBoxValue
			//
			textBoxValue.Location = new Point(18, 65);
			textBoxValue.Name = "textBoxValue";
			textBoxValue.Size = new Size(78, 20);
			textBoxValue.TabIndex = 11;
			//
			// radioCircle
			//
			radioCircle.AutoSize = true;
			radioCircle.Location = new Point(188, 194);
			radioCircle.Name = "radioCircle";
			radioCircle.Size = new Size(51, 17);
			radioCircle.TabIndex = 12;
			radioCircle.Text = "Circle";
			radioCircle.UseVisualStyleBackColor = true;
			radioCircle.Visible = false;
			radioCircle.CheckedChanged += radio_CheckedChanged;
			//
			// radioExponential
			//
			radioExponential.AutoSize = true;
			radioExponential.Location = new Point(102, 194);
			radioExponential.Name = "radioExponential";
			radioExponential.Size = new Size(80, 17);
			radioExponential.TabIndex = 13;
			radioExponential.Text = "Exponential";
			radioExponential.UseVisualStyleBackColor = true;
			radioExponential.Visible = false;
			radioExponential.CheckedChanged += radio_CheckedChanged;
			//
			// radioPolynomial
			//
			radioPolynomial.AutoSize = true;
			radioPolynomial.Location = new Point(21, 194);
			radioPolynomial.Name = "radioPolynomial";
			radioPolynomial.Size = new Size(75, 17);
			radioPolynomial.TabIndex = 14;
			radioPolynomial.Text = "Polynomial";
			radioPolynomial.UseVisualStyleBackColor = true;
			radioPolynomial.Visible = false;
			radioPolynomial.CheckedChanged += radio_CheckedChanged;
			//
			// MathFunctionDialog
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(343, 254);
			Controls.Add(radioPolynomial);
			Controls.Add(radioExponential);
			Controls.Add(radioCircle);
			Controls.Add(textBoxValue);
			Controls.Add(buttonClear);
			Controls.Add(buttonAdd);
			Controls.Add(lbCoefficients);
			Controls.Add(buttonOK);
			Controls.Add(cancelButton);
			Controls.Add(circuitDescriptionLabel);
			Controls.Add(tbFunctionDescription);
			MinimumSize = new System.Drawing.Size(260, 263);
			Name = "MathFunctionDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Function Dialog";
			Load += Form_Load;
			ResumeLayout(false);
			PerformLayout();

		}

	}
}
