/*
 * Provides a dialog where the user enters a name, a unit and a math expression, and builds the
 * expression by double-clicking function templates in two list boxes. Init loads each template
 * dictionary, binds its sorted keys to a list box, and wires tooltips that look up a parallel
 * description array by list position. AddTextToExpression turns each [parameter] placeholder into
 * a numbered parameterN name not yet in use, and CheckHighlight selects the first one. Leaving the
 * expression box, pressing Enter in it, or closing with OK runs ExpressionParserArray.Variables
 * and stores the returned names in Keys, which FillParameters shows in the parameters list. A
 * parse error or an empty name cancels an OK close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using LanvaVan.Maths;
using LanvaVan.Utils;
using LanvaVan.Maths.Parser;
using LanvaVan.Shared.Properties;
namespace LanvaVan.Shared
{
	/// <summary>
	/// Expression, DestinationName, DestinationUnit and Single read and write the controls
	/// directly, so there is no second copy to keep in step. Keys changes only through SetKeys.
	/// </summary>
	public class MathParserEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Needed by Windows forms
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBoxUnit;
		private System.Windows.Forms.Label labelUnit;
		private System.Windows.Forms.ListBox listBoxTrigonometry;
		private System.Windows.Forms.Label lblTrigonometry;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Label labelOperators;
		private System.Windows.Forms.ListBox listBoxOperators;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Label labelExpression;
		private System.Windows.Forms.TextBox txtExpression;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private System.Windows.Forms.CheckBox cbSingle;
		/// <summary>
		/// Marker inside the templates that AddTextToExpression replaces with numbered names. Its
		/// length is also hard-coded there, so changing the text means changing that code too.
		/// </summary>
		const string _placeholder = "[parameter]";
		/// <summary>
		/// Maps the text shown in the functions list to the text inserted into the expression. Keys
		/// must be unique, because Dictionary.Add throws on a duplicate.
		/// </summary>
		readonly Dictionary<string, string> _operatorTemplates = new Dictionary<string, string>();
		readonly Dictionary<string, string> _trigonometryTemplates = new Dictionary<string, string>();
        private readonly ToolTip toolTipOperators = new ToolTip();
        /// <summary>
        /// Tooltip texts, looked up by the list box's SelectedIndex. The order must match the
        /// sorted operator keys one for one, and there must be as many entries as there are
        /// templates (30).
        /// </summary>
        private readonly string[] _operatorValuesDescriptions = {
            Properties.Resources.StringParserSubtract,
	    Properties.Resources.StringParserParenthesis,
	    Properties.Resources.StringParserMultiply,
	    Properties.Resources.StringParserDivide,
	    Properties.Resources.StringParserPower,
	    Properties.Resources.StringParserAdd,
	    Properties.Resources.StringParser10Log,
	    Properties.Resources.StringParserAbsolute,
	    Properties.Resources.StringParserComplexDivArg,
	    Properties.Resources.StringParserComplexDivImag,
	    Properties.Resources.StringParserComplexDivMod,
	    Properties.Resources.StringParserComplexDivReal,
	    Properties.Resources.StringParserComplexMultArg,
	    Properties.Resources.StringParserComplexMultImag,
	    Properties.Resources.StringParserComplexMultMod,
	    Properties.Resources.StringParserComplexMultReal,
	    Properties.Resources.StringParserEuler,
	    Properties.Resources.StringParserExp,
	    Properties.Resources.StringParserIndexer,
	    Properties.Resources.StringParserItem,
	    Properties.Resources.StringParserLength,
	    Properties.Resources.StringParserLn,
	    Properties.Resources.StringParserMax,
	    Properties.Resources.StringParserMean,
	    Properties.Resources.StringParserMin,
	    Properties.Resources.StringParserNLog,
	    Properties.Resources.StringParserPi,
	    Properties.Resources.StringParserSignificants,
	    Properties.Resources.StringParserSquareRoot,
        Properties.Resources.StringParserStddev
        };
        private readonly ToolTip toolTipTrigonometry = new ToolTip();
        /// <summary>
        /// Same scheme as the operator descriptions: one entry per trigonometry template (26), in
        /// the order of the sorted trigonometry keys.
        /// </summary>
        private readonly string[] _trigonometryValuesDescriptions = {
            Properties.Resources.StringParserTrigonomAcos,
	    Properties.Resources.StringParserTrigonomAcosec,
	    Properties.Resources.StringParserTrigonomAcosech,
	    Properties.Resources.StringParserTrigonomAcosh,
	    Properties.Resources.StringParserTrigonomAcot,
	    Properties.Resources.StringParserTrigonomAcoth,
	    Properties.Resources.StringParserTrigonomAsec,
	    Properties.Resources.StringParserTrigonomAsech,
	    Properties.Resources.StringParserTrigonomAsin,
	    Properties.Resources.StringParserTrigonomAsinh,
	    Properties.Resources.StringParserTrigonomAtan,
	    Properties.Resources.StringParserTrigonomAtanh,
	    Properties.Resources.StringParserTrigonomCos,
	    Properties.Resources.StringParserTrigonomCosec,
	    Properties.Resources.StringParserTrigonomCosech,
	    Properties.Resources.StringParserTrigonomCosh,
	    Properties.Resources.StringParserTrigonomCot,
	    Properties.Resources.StringParserTrigonomCoth,
	    Properties.Resources.StringParserTrigonomDegToRad,
	    Properties.Resources.StringParserTrigonomRadToDeg,
	    Properties.Resources.StringParserTrigonomSec,
	    Properties.Resources.StringParserTrigonomSech,
	    Properties.Resources.StringParserTrigonomSin,
	    Properties.Resources.StringParserTrigonomSinh,
	    Properties.Resources.StringParserTrigonomTan,
	    Properties.Resources.StringParserTrigonomTanh
        };
        /// <summary>
        /// Protected so a derived form can reach the list that FillParameters fills.
        /// </summary>
        protected System.Windows.Forms.ListBox listBoxParameters;

		/// <summary>
		/// Parameter names taken from the last successful parse. The Keys property returns this
		/// same list instead of a copy.
		/// </summary>
		private readonly List<string> _keys = new List<string>();


		/// <summary>
		/// InitializeComponent must run first, because InitializeStrings and Init both use the
		/// controls it creates.
		/// </summary>
		public MathParserEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            InitializeStrings();
			Init();
		}

	    /// <summary>
	    /// Replaces the designer's fixed captions with localized resource strings.
	    /// </summary>
	    private void InitializeStrings()
	    {
            Text = Resources.ExpressionBuilder;
            labelName.Text = Resources.Name;
            labelExpression.Text = Resources.Expression;
            labelUnit.Text = Resources.Unit;
            cmdOK.Text = Resources.ButtonOK;
            cmdCancel.Text = Resources.ButtonCancel;
            labelOperators.Text = Resources.Functions;
            btnClear.Text = Resources.Clear;
            lblTrigonometry.Text = Resources.TrigonometricFunctions;
	    }


        #region private methods
        /// <summary>
        /// Fills both template dictionaries, binds each list box to a sorted copy of the keys, and
        /// loads the unit choices. The list boxes show these copies, so changing a dictionary
        /// afterwards does not change what is listed.
        /// </summary>
        private void Init()
		{
			//initialize the operator templates
			_operatorTemplates.Add("^", "^"+_placeholder);
			_operatorTemplates.Add("/", "/"+_placeholder);
			_operatorTemplates.Add("*", "*"+_placeholder);
			_operatorTemplates.Add("+", "+"+_placeholder);
			_operatorTemplates.Add("-", "-" + _placeholder);
			_operatorTemplates.Add("()", "("+_placeholder+")");
			_operatorTemplates.Add("EXP", "EXP("+_placeholder+")");
			_operatorTemplates.Add("LN", "LN("+_placeholder+")");
			_operatorTemplates.Add("10LOG", "10LOG(" + _placeholder + ")");
			_operatorTemplates.Add("SQRT", "SQRT(" + _placeholder + ")");
			_operatorTemplates.Add("ABS", "ABS(" + _placeholder + ")");
			_operatorTemplates.Add("MAX", "MAX(" + _placeholder + ")");
			_operatorTemplates.Add("MIN", "MIN(" + _placeholder + ")");
			_operatorTemplates.Add("LENGTH", "LENGTH(" + _placeholder + ")");
			_operatorTemplates.Add("MEAN", "MEAN(" + _placeholder + ")");
            _operatorTemplates.Add("STDDEV", "STDDEV(" + _placeholder + ")");
            _operatorTemplates.Add("INDEXER", "INDEXER(" + _placeholder + ")");
			_operatorTemplates.Add("NLOG", "("+_placeholder+")NLOG(" + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXDIV_ARG", "COMPLEXDIV_ARG(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXDIV_IMAG", "COMPLEXDIV_IMAG(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXDIV_MOD", "COMPLEXDIV_MOD(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXDIV_REAL", "COMPLEXDIV_REAL(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXMULT_ARG", "COMPLEXMULT_ARG(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXMULT_IMAG", "COMPLEXMULT_IMAG(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXMULT_MOD", "COMPLEXMULT_MOD(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("COMPLEXMULT_REAL", "COMPLEXMULT_REAL(" + _placeholder + "," + _placeholder + "," + _placeholder + "," + _placeholder + ")");
            _operatorTemplates.Add("SIGNIFICANTS", "SIGNIFICANTS(" + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("ITEM", "ITEM(" + _placeholder + "," + _placeholder + ")");
			_operatorTemplates.Add("PI", "PI");
			_operatorTemplates.Add("EULER", "EULER");
			List<string> operatorKeys = new List<string>();
			foreach (string key in _operatorTemplates.Keys)
				operatorKeys.Add(key);
			operatorKeys.Sort();
			listBoxOperators.DataSource = operatorKeys;
			// Hovering and changing the selection both refresh the tooltip, so it shows the
			// description of the selected item.
			listBoxOperators.MouseHover += new EventHandler(listBoxOperators_MouseHoverOrSelectedIndexChanged);
            listBoxOperators.SelectedIndexChanged += new EventHandler(listBoxOperators_MouseHoverOrSelectedIndexChanged);

            // "Trigonometric functions" box --------------------------
            _trigonometryTemplates.Add("TAN", "TAN(" + _placeholder + ")");
			_trigonometryTemplates.Add("COS", "COS(" + _placeholder + ")");
			_trigonometryTemplates.Add("SIN", "SIN(" + _placeholder + ")");
			_trigonometryTemplates.Add("COT", "COT(" + _placeholder + ")");
			_trigonometryTemplates.Add("SEC", "SEC(" + _placeholder + ")");
			_trigonometryTemplates.Add("COSEC", "COSEC(" + _placeholder + ")");
			_trigonometryTemplates.Add("ATAN", "ATAN(" + _placeholder + ")");
			_trigonometryTemplates.Add("ACOS", "ACOS(" + _placeholder + ")");
			_trigonometryTemplates.Add("ASIN", "ASIN(" + _placeholder + ")");
			_trigonometryTemplates.Add("ACOT", "ACOT(" + _placeholder + ")");
			_trigonometryTemplates.Add("ASEC", "ASEC(" + _placeholder + ")");
			_trigonometryTemplates.Add("ACOSEC", "ACOSEC(" + _placeholder + ")");
			_trigonometryTemplates.Add("TANH",  "TANH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("COSH", "COSH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("SINH", "SINH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("COTH", "COTH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("SECH", "SECH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("COSECH", "COSECH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ATANH", "ATANH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ACOSH", "ACOSH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ASINH", "ASINH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ACOTH", "ACOTH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ASECH", "ASECH(" + _placeholder + ")" );
			_trigonometryTemplates.Add("ACOSECH", "ACOSECH(" + _placeholder + ")" );
            _trigonometryTemplates.Add("DEGTORAD", "DEGTORAD(" + _placeholder + ")");
            _trigonometryTemplates.Add("RADTODEG", "RADTODEG(" + _placeholder + ")");

            List<string> trigonometryKeys = new List<string>();
			foreach (String key in _trigonometryTemplates.Keys)
				trigonometryKeys.Add(key);
			trigonometryKeys.Sort();
			listBoxTrigonometry.DataSource = trigonometryKeys;
			listBoxTrigonometry.MouseHover += new System.EventHandler(listBoxTrigonometry_MouseHoverOrSelectedIndexChanged);
            listBoxTrigonometry.SelectedIndexChanged += new EventHandler(listBoxTrigonometry_MouseHoverOrSelectedIndexChanged);

            //------------- units ---------------------
            comboBoxUnit.Items.AddRange(new object[] {"V",
												 "A",
												 "s",
												 Symbols.Ohm, 
												 Symbols.Hertz, 
												 "S", 
												 "Mho", 
												 "H", 
												 "T", 
												 "C", 
												 "F", 
												 "N", 
												 Symbols.Radians, 
												 Symbols.Degrees, 
												 "J", 
												 "W", 
												 "kg", 
												 "m", 
												 "mol", 
												 "cd", 
												 Symbols.Kelvin, 
												 Symbols.DegreesCelcius, 
												 "Pa", 
												 "Wb", 
												 "lm", 
												 "lx", 
												 "Bq", 
												 "Gy", 
												 "Sv", 
												 "kat", 
												 "%"});
		}

        void listBoxOperators_MouseHoverOrSelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is a position in the sorted key list. It picks the matching description
            // only because _operatorValuesDescriptions is kept in the same order.
            int listBoxIndex = listBoxOperators.SelectedIndex;
            toolTipOperators.SetToolTip(listBoxOperators, _operatorValuesDescriptions[listBoxIndex]);
        }

        private void listBoxOperators_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			//don't allow when nothing is selected
			if(listBoxOperators.SelectedIndex == -1)
				return;
			// The list items are the dictionary keys themselves, so this lookup always finds the
			// template for the selected item.
			AddTextToExpression(_operatorTemplates[listBoxOperators.SelectedItem as string]);
		}

        void listBoxTrigonometry_MouseHoverOrSelectedIndexChanged(object sender, EventArgs e)
        {
            int listBoxIndex = listBoxTrigonometry.SelectedIndex;
            // Relies on _trigonometryValuesDescriptions having the same order as the sorted
            // trigonometry keys.
            toolTipTrigonometry.SetToolTip(listBoxTrigonometry, _trigonometryValuesDescriptions[listBoxIndex]);
        }

        private void listBoxTrigonometry_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			//don't allow when nothing is selected
			if(listBoxTrigonometry.SelectedIndex == -1)
				return;
			AddTextToExpression(_trigonometryTemplates[listBoxTrigonometry.SelectedItem as string]);
		}
		
#endregion

		#region Event handler
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			txtExpression.Text = string.Empty;
			// The cleared text cannot contain _placeholder, so this puts the caret at position 0 and
			// focuses the box.
			CheckHighlight(_placeholder);
		}
		#endregion

		#region Properties

		public string Expression
		{
			get { return txtExpression.Text; }
			set { txtExpression.Text = value; }
		}

		public string DestinationName
		{
			get { return txtName.Text; }
			set { txtName.Text = value; }
		}

		public string DestinationUnit
		{
			get { return comboBoxUnit.Text; }
			set { comboBoxUnit.Text = value; }
		}

		public List<string> Keys
		{
			get { return _keys; }
		}

		public void SetKeys(List<string> keys)
		{
			Keys.Clear();
			foreach (string key in keys)
				Keys.Add(key);
			FillParameters();
		}

		public bool Single
		{
			get { return cbSingle.Checked; }
			set { cbSingle.Checked = value; }
		}

		#endregion

		#region private methods

		/// <summary>
		/// Works on a copy of the text with the current selection removed, numbers every
		/// placeholder in the template, then inserts the result at the caret or in place of the
		/// selection. Example: with an empty box, NLOG's "([parameter])NLOG([parameter])" gets
		/// parameter1 for the first placeholder, and parameter2 for the second because parameter1
		/// is now in the text. The result is "(parameter1)NLOG(parameter2)", and firstNumber is 1.
		/// </summary>
		private void AddTextToExpression(string text)
		{
			string outputText = txtExpression.Text;
			if(txtExpression.SelectionLength != 0)
				outputText = outputText.Remove(txtExpression.SelectionStart, txtExpression.SelectionLength);
			int number = -1;
			int firstNumber = -1;
			while(text.Contains(_placeholder))
			{
				number = 1;
				// Looks for the lowest number not yet used in the box or in the template being
				// built. This is a substring test, so a "parameter12" already in the box also
				// rules out 1.
				while(outputText.Contains("parameter" + number) || text.Contains("parameter" + number))
					number++;
				int index = text.IndexOf(_placeholder);
				// 11 is the length of "[parameter]" in _placeholder, so this cuts out exactly one
				// placeholder. If _placeholder changes, this number must change too. Example: with
				// "parameter1" already in the box, "^[parameter]" becomes "^parameter2".
				text = text.Substring(0, index) + "parameter" + number + text.Substring(index + 11);
				if(firstNumber == -1)
					firstNumber = number;
			}
			// Tests the live selection length again. When it is nonzero, outputText no longer
			// holds the selected span, so inserting at SelectionStart puts the new text exactly
			// where the selection was.
			if(txtExpression.SelectionLength != 0)
				txtExpression.Text = outputText.Insert(txtExpression.SelectionStart, text);
			else if(outputText.IndexOf(_placeholder) != -1)
			{
				int index = outputText.IndexOf(_placeholder);
				txtExpression.Text.Insert(index, text);
			}
			else	if (txtExpression.SelectionStart >= 0)
                txtExpression.Text = outputText.Insert(txtExpression.SelectionStart, text);
			else
				txtExpression.Text += text;
			// Selects the first placeholder just inserted so the user can type over it. PI and
			// EULER have no placeholder, so firstNumber stays -1. "parameter-1" is then searched,
			// and if it is not found the caret goes to the end.
			CheckHighlight("parameter" + firstNumber);
		}

		/// <summary>
		/// Selects the first occurrence of the given text in the expression box. When the text is
		/// not found, it puts the caret at the end with nothing selected. Either way it gives the
		/// box the focus.
		/// </summary>
		private void CheckHighlight(string selection)
		{
			if(selection == null)
				return;
			int index = -1;
			if((index = txtExpression.Text.IndexOf(selection)) != -1)
			{
				txtExpression.SelectionStart = index;
				txtExpression.SelectionLength = selection.Length;
			}
			else
			{
				txtExpression.SelectionStart = txtExpression.Text.Length;
				txtExpression.SelectionLength = 0;
			}
			txtExpression.Focus();
		}

		#endregion
		/// <summary>
		/// Validation runs only for an OK close that nothing has cancelled yet. The name must not
		/// be empty, and the expression must parse; the parse also refreshes Keys, so Keys matches
		/// the final expression when the dialog closes.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if(DialogResult == DialogResult.OK && !e.Cancel)
			{
				if(string.IsNullOrEmpty(txtName.Text))
				{
					MessageBox.Show(Resources.FillInName, Resources.Error);
					txtName.Focus();
					e.Cancel = true;
					return;
				}
				// check if expression is correct
				try
				{
                    ExpressionParserArray mathParser = new ExpressionParserArray();
					// Variables throws on an invalid expression. That exception is caught below
					// and keeps the dialog open.
					SetKeys(mathParser.Variables(txtExpression.Text));
				}
				catch(Exception ex)
				{
					ErrorBox.Show(ex);
					e.Cancel = true;
					// Resets the cursor after the error box is shown.
					Cursor = Cursors.Default;
					return;
				}
			}
			// Called only when validation passed or was not needed. The early returns above skip
			// it, and e.Cancel is already set when they do.
			base.OnClosing (e);
		}

		/// <summary>
		/// Rebuilds the list from Keys and restores the previous selection by position, not by
		/// name, so the same index may now point to a different parameter.
		/// </summary>
		protected virtual void FillParameters()
		{
			int index = listBoxParameters.SelectedIndex;
			listBoxParameters.Items.Clear();
			foreach(string key in Keys)
				listBoxParameters.Items.Add(key);
			if(index != -1)
				listBoxParameters.SetSelected(index, true);
		}

		/// <summary>
		/// Double-clicking a parameter selects its first occurrence in the expression. Because this
		/// is a plain text search, the match can fall inside a longer name that contains it.
		/// </summary>
		private void listBoxParameters_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(listBoxParameters.SelectedItem is string)
				CheckHighlight((string)listBoxParameters.SelectedItem);
		}

 		// statusbar show a parse error
		//io expression changes
		private void txtExpression_Leave(object sender, EventArgs e)
		{
			try
			{
                ExpressionParserArray mathParser = new ExpressionParserArray();
				// A successful parse replaces Keys and the parameters list, and clears the old
				// error text.
				SetKeys(mathParser.Variables(txtExpression.Text));
				statusStrip.Items[0].Text = string.Empty;
			}
			catch(Exception ex)
			{
				// Items[0] is toolStripStatusLabel. Line breaks are removed so the parser's
				// message fits on the single status line.
				statusStrip.Items[0].Text = ex.Message.Replace(Environment.NewLine, string.Empty);
			}
		}

		// check for enter when editing expression
		private void txtExpression_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter runs the same parse as leaving the box, so the user can check the expression
			// without moving the focus.
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				txtExpression_Leave(sender, e);
				e.Handled = true;
			}
		}

		// consume return character in expression
		private void txtExpression_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// check for enter when editing expression
			if(e.KeyChar == '\r' || e.KeyChar == '\n')
				e.Handled = true;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is never assigned in the code shown, so this check keeps Dispose from
				// failing on null.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MathParserEditor));
			this.comboBoxUnit = new System.Windows.Forms.ComboBox();
			this.labelUnit = new System.Windows.Forms.Label();
			this.listBoxTrigonometry = new System.Windows.Forms.ListBox();
			this.lblTrigonometry = new System.Windows.Forms.Label();
			this.btnClear = new System.Windows.Forms.Button();
			this.labelOperators = new System.Windows.Forms.Label();
			this.listBoxOperators = new System.Windows.Forms.ListBox();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.labelExpression = new System.Windows.Forms.Label();
			this.txtExpression = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.listBoxParameters = new System.Windows.Forms.ListBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.cbSingle = new System.Windows.Forms.CheckBox();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxUnit
            // 
            this.comboBoxUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxUnit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxUnit.FormattingEnabled = true;
            this.comboBoxUnit.Location = new System.Drawing.Point(509, 21);
            this.comboBoxUnit.Name = "comboBoxUnit";
            this.comboBoxUnit.Size = new System.Drawing.Size(99, 21);
            this.comboBoxUnit.Sorted = true;
            this.comboBoxUnit.TabIndex = 28;
            // 
            // labelUnit
            // 
            this.labelUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUnit.Location = new System.Drawing.Point(471, 25);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(32, 17);
            this.labelUnit.TabIndex = 27;
            this.labelUnit.Text = "Unit";
            // 
            // listBoxTrigonometry
            // 
            this.listBoxTrigonometry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxTrigonometry.Location = new System.Drawing.Point(415, 403);
            this.listBoxTrigonometry.Name = "listBoxTrigonometry";
            this.listBoxTrigonometry.Size = new System.Drawing.Size(194, 134);
            this.listBoxTrigonometry.TabIndex = 21;
            this.listBoxTrigonometry.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxTrigonometry_MouseDoubleClick);
            // 
            // lblTrigonometry
            // 
            this.lblTrigonometry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTrigonometry.Location = new System.Drawing.Point(411, 385);
            this.lblTrigonometry.Name = "lblTrigonometry";
            this.lblTrigonometry.Size = new System.Drawing.Size(173, 15);
            this.lblTrigonometry.TabIndex = 26;
            this.lblTrigonometry.Text = "Trigonometric functions";
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClear.Location = new System.Drawing.Point(85, 551);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(69, 26);
            this.btnClear.TabIndex = 22;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // labelOperators
            // 
            this.labelOperators.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOperators.Location = new System.Drawing.Point(411, 151);
            this.labelOperators.Name = "labelOperators";
            this.labelOperators.Size = new System.Drawing.Size(172, 16);
            this.labelOperators.TabIndex = 25;
            this.labelOperators.Text = "Functions";
            // 
            // listBoxOperators
            // 
            this.listBoxOperators.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxOperators.Location = new System.Drawing.Point(415, 170);
            this.listBoxOperators.Name = "listBoxOperators";
            this.listBoxOperators.Size = new System.Drawing.Size(194, 212);
            this.listBoxOperators.TabIndex = 19;
            this.listBoxOperators.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxOperators_MouseDoubleClick);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdCancel.Location = new System.Drawing.Point(535, 551);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(73, 26);
            this.cmdCancel.TabIndex = 24;
            this.cmdCancel.Text = "Cancel";
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdOK.Location = new System.Drawing.Point(460, 551);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(69, 26);
            this.cmdOK.TabIndex = 23;
            this.cmdOK.Text = "OK";
            // 
            // labelExpression
            // 
            this.labelExpression.Location = new System.Drawing.Point(15, 62);
            this.labelExpression.Name = "labelExpression";
            this.labelExpression.Size = new System.Drawing.Size(62, 14);
            this.labelExpression.TabIndex = 20;
            this.labelExpression.Text = "Expression";
            // 
            // txtExpression
            // 
            this.txtExpression.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExpression.Location = new System.Drawing.Point(83, 62);
            this.txtExpression.Multiline = true;
            this.txtExpression.Name = "txtExpression";
            this.txtExpression.Size = new System.Drawing.Size(525, 86);
            this.txtExpression.TabIndex = 17;
            this.txtExpression.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtExpression_KeyPress);
            this.txtExpression.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtExpression_KeyUp);
            this.txtExpression.Leave += new System.EventHandler(this.txtExpression_Leave);
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(16, 25);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(43, 17);
            this.labelName.TabIndex = 18;
            this.labelName.Text = "Name";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(83, 22);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(278, 20);
            this.txtName.TabIndex = 16;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(82, 226);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 32;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(80, 151);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(326, 16);
            this.label2.TabIndex = 33;
            this.label2.Text = "Parameters";
            // 
            // listBoxParameters
            // 
            this.listBoxParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxParameters.FormattingEnabled = true;
            this.listBoxParameters.Location = new System.Drawing.Point(83, 170);
            this.listBoxParameters.Name = "listBoxParameters";
            this.listBoxParameters.Size = new System.Drawing.Size(323, 368);
            this.listBoxParameters.TabIndex = 36;
            this.listBoxParameters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxParameters_MouseDoubleClick);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 580);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(620, 22);
            this.statusStrip.TabIndex = 37;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // cbSingle
            // 
            this.cbSingle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSingle.AutoSize = true;
            this.cbSingle.Location = new System.Drawing.Point(367, 24);
            this.cbSingle.Name = "cbSingle";
            this.cbSingle.Size = new System.Drawing.Size(84, 17);
            this.cbSingle.TabIndex = 38;
            this.cbSingle.Text = "Single value";
            this.cbSingle.UseVisualStyleBackColor = true;
            // 
            // MathParserEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 602);
            this.Controls.Add(this.cbSingle);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.listBoxParameters);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxUnit);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.listBoxTrigonometry);
            this.Controls.Add(this.lblTrigonometry);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.labelOperators);
            this.Controls.Add(this.listBoxOperators);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.labelExpression);
            this.Controls.Add(this.txtExpression);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.txtName);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "MathParserEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MathParserEditor";
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
