/*
 * A Windows Forms editor for a corrosion rate command. It holds four input fields and a picking
 * sequence for four plot points: two anodic, then two cathodic. The fields are copied into the
 * command when focus leaves them, and only if all four parse. Points arrive through ValueChanged,
 * snap to the command's input data and fill the first empty slot in order. The private State
 * mirrors how many slots are filled, and Initialize rebuilds it from the command. A context menu
 * lets a selected point be moved by subscribing to the value provider until it reports NaN.
 */
using System.Windows.Forms;

namespace LanvaVan.Overall
{
	using System;

	using LanvaVan.Graphics.ContextMenus;
	using LanvaVan.Maths;
	using LanvaVan.Maths.Functions;
	using LanvaVan.Maths.Commands;
	using LanvaVan.Maths.Commands.CorrosionRate;
    using LanvaVan.Utils;
	using LanvaVan.Utils.Sequencer;
	using LanvaVan.Utils.Sequencer.Editing;
	using LanvaVan.NPlot;

	using System.Drawing;
	using System.Windows.Forms;
	using System.Data;

	public class CorrosionRateEditorControl : AnalysisEditorUserControl
	{
		/// <summary>
		/// Counts filled point slots: Point1 and Point2 are the anodic points, Point3 and Point4
		/// the cathodic ones.
		/// </summary>
		private enum State
		{
			Initial,
			Point1Selected,
			Point2Selected,
			Point3Selected,
			Point4Selected
		}
		private State _state;
		/// <summary>
		/// Index in SelectedPoints of the point being moved; -1 when the clicked arrow matched
		/// none.
		/// </summary>
		private int _pointIndex;
		/// <summary>
		/// True while a move started from the context menu is in progress; blocks a second move
		/// from starting.
		/// </summary>
		private bool _editPoint;

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CorrosionRateEditorControl"/> class.
		/// </summary>
		/// <param name="command">The command.</param>
		public CorrosionRateEditorControl(IExecCommand command)
			: base(command)
		{
			// InitializeComponent must run first, because InitializeComponentCustom uses the
			// controls it creates.
			this.InitializeComponent();
			this.InitializeComponentCustom();
		}

		#endregion

		private CorrosionRateBaseCommand CorrosionRateBaseCommand
		{
			// Yields null for any other command type, and the members below dereference it
			// unchecked, so the control only works with a CorrosionRateBaseCommand.
			get { return Command as CorrosionRateBaseCommand; }
		}

		private void InitializeComponentCustom()
		{
			// Replaces the designer label texts with resource texts that carry their units.
			labelDensity.Text = Properties.Resource.Density + " (g/cm" + Symbols.Power3 + ")";
			labelSurfaceArea.Text = Properties.Resource.SurfaceArea + " (cm" + Symbols.Power2 + ")";
			labelEquivalentWeight.Text = Properties.Resource.EquivalentWeight + " (g/mol)";

			// Values are taken on Leave, not on each keystroke, so a half-typed number is never
			// written to the command.
			this.textBoxDensity.Leave += new EventHandler(this.corrosionRate_Changed);
			this.textBoxEquivalentWeight.Leave += new EventHandler(this.corrosionRate_Changed);
			this.textBoxSurfaceArea.Leave += new EventHandler(this.corrosionRate_Changed);
			this.textBoxSigDigits.Leave += new EventHandler(this.corrosionRate_Changed);
			this.textBoxSigDigits.KeyUp += new KeyEventHandler(this.textBoxSigDigits_KeyUp);
		}

		/// <summary>
		/// Clamps the digit count while typing: "0", "-3" or "abc" (Convert throws and the value
		/// stays 0) all become "1". Empty text is left alone so the field can be cleared and
		/// retyped.
		/// </summary>
		private void textBoxSigDigits_KeyUp(object sender, KeyEventArgs e)
		{
			if (String.IsNullOrEmpty(textBoxSigDigits.Text))
				return;

			int nrOfSignificants = 0;
			try { nrOfSignificants = Convert.ToInt32(textBoxSigDigits.Text); }
			catch { }
			if (nrOfSignificants < 1) {
				nrOfSignificants = 1;
				textBoxSigDigits.Text = "1";
			}
		}
		/// <summary>
		/// Makes only the first Initialize call raise a value-changed event.
		/// </summary>
		private bool _once = true;
		/// <summary>
		/// Initializes the editor with the command/experiment properties
		/// </summary>
		public override void Initialize()
		{
			// Handlers that check SuspendEvents return early while the fields are filled from the
			// command.
			SuspendEvents = true;

			this.textBoxDensity.Text = (this.CorrosionRateBaseCommand.Density).ToString();
			this.textBoxEquivalentWeight.Text = (this.CorrosionRateBaseCommand.EquivalentWeight).ToString();
			this.textBoxSurfaceArea.Text = (this.CorrosionRateBaseCommand.SurfaceArea).ToString();
			this.textBoxSigDigits.Text = (this.CorrosionRateBaseCommand.NrOfSignificants).ToString();

			// Takes the last slot that is not NaN, checked from last to first. With both anodic
			// points set and both cathodic points NaN, the state is Point2Selected.
			_state = State.Initial;
			if (!XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointCathodic2.Point)) {
				_state = State.Point4Selected;
			}
			else if (!XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointCathodic1.Point)) {
				_state = State.Point3Selected;
			}
			else if (!XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointAnodic2.Point)) {
				_state = State.Point2Selected;
			}
			else if (!XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointAnodic1.Point)) {
				_state = State.Point1Selected;
			}

			// Until all four points exist, the provider is asked for another point; after that,
			// its pending requests are cleared. The context menu is replaced on every call.
			if (this.ValueProvider != null) {
				if (_state != State.Point4Selected) {
					this.ValueProvider.RequestPoint();
				}
				else {
					this.ValueProvider.ResetRequests();
				}
				this.ValueProvider.SetContextMenu(GetContextMenu());
			}

			// Only a fit command has a function to show in the results grid.
			if (this.CorrosionRateBaseCommand is CorrosionRateFitCommand) {
				CorrosionRateFitCommand command = this.CorrosionRateBaseCommand as CorrosionRateFitCommand;
				this.datagridViewResults.DataSource = GetDataTable(command, command.NrOfSignificants);
			}

			SuspendEvents = false;

			if (_once) {
				_once = false;
				this.OnValueChangedEvent(new ValueChangeEventArgs(null), false);
			}
		}

		/// <summary>
		/// Builds a one-column, one-row table holding the fitted function as text with
		/// nrOfSignificants digits. Returns null while no fit exists, which leaves the grid without
		/// a data source.
		/// </summary>
		public DataTable GetDataTable(CorrosionRateFitCommand cmd, int nrOfSignificants)
		{
			if (cmd.PlotFunctionFit == null) return null;

            DataTable dataTable = new DataTable("Corrosion rate");
			object[] array = new System.Object[1];
			dataTable.Columns.Add("Function", typeof(string));

			// Load mode suspends the table's notifications and index upkeep while the row is
			// added.
			dataTable.BeginLoadData();
			array[0] = cmd.PlotFunctionFit.Function.ToString(nrOfSignificants);
			dataTable.Rows.Add(array); 
			dataTable.EndLoadData();

			return dataTable;
		}
		#region Event Handler

		/// <summary>
		/// Handles the Leave event of the corrosion rate input text boxes.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void corrosionRate_Changed(object sender, EventArgs e)
		{
			if (this.SuspendEvents) {
				return;
			}

			bool changed = false;
			double parsedDouble;
			int parsedInt;
			// All four fields must parse before any is written, so one bad field leaves the
			// command unchanged. TryParse and Convert both use the current culture, so the re-read
			// below yields the same values.
			if (!Double.TryParse(this.textBoxDensity.Text, out parsedDouble)
				|| !Double.TryParse(this.textBoxEquivalentWeight.Text, out parsedDouble)
				|| !Double.TryParse(this.textBoxSurfaceArea.Text, out parsedDouble)
				|| !Int32.TryParse(this.textBoxSigDigits.Text, out parsedInt)) {
				return;
			}
			double val = Convert.ToDouble(this.textBoxDensity.Text);
			if (this.CorrosionRateBaseCommand.Density != val) {
				this.CorrosionRateBaseCommand.Density = val;
				changed = true;
			}

			val = Convert.ToDouble(this.textBoxEquivalentWeight.Text);
			if (this.CorrosionRateBaseCommand.EquivalentWeight != val) {
				this.CorrosionRateBaseCommand.EquivalentWeight = val;
				changed = true;
			}

			val = Convert.ToDouble(this.textBoxSurfaceArea.Text);
			if (this.CorrosionRateBaseCommand.SurfaceArea != val) {
				changed = true;
				this.CorrosionRateBaseCommand.SurfaceArea = val;
			}

			int ival = Convert.ToInt32(this.textBoxSigDigits.Text);
			if (this.CorrosionRateBaseCommand.NrOfSignificants != ival) {
				changed = true;
				this.CorrosionRateBaseCommand.NrOfSignificants = ival;
			}

			// The event is raised only when at least one value differs, so leaving an unchanged
			// box causes no update.
			if (changed) {
				OnValueChangedEvent(new ValueChangeEventArgs(null), true);
			}
		}
		#endregion Event Handler

		#region Event Handler
		/// <summary>
		/// Handles a changed value.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void value_Changed(object sender, EventArgs e)
		{
			if (this.SuspendEvents) {
				return;
			}

			// With all four points present, requests stop; otherwise the next point is requested.
			if (_state == State.Point4Selected) {
				ValueProvider.ResetRequests();
				if (this.CorrosionRateBaseCommand is CorrosionRateFitCommand) {
					CorrosionRateFitCommand command = this.CorrosionRateBaseCommand as CorrosionRateFitCommand;
					this.datagridViewResults.DataSource = command.PlotFunctionFit.Function.ToString();
				}
			}
			else {
				ValueProvider.RequestPoint();
			}
		}
		#endregion

		#region ValueProvider

		/// <summary>
		/// Handles new values from the plot or the cmd toolbar
		/// </summary>
		/// <param name="args">The event arguments.</param>
		public override void ValueChanged(ValueChangeEventArgs args)
		{
			// Each non-NaN position is snapped through FindCoordinatesClosestToX to the command's
			// input data, then fills the first NaN slot. One array can fill several slots. A
			// snapped point equal to an already-set one returns from the whole method, dropping
			// the rest of the array. For example, two clicks that snap to the same sample set only
			// one point.
			if (args.Value != null && args.Value is XYPosition[]) {
				foreach (XYPosition xy in (XYPosition[])args.Value) {
					if (XYPosition.IsNaN(xy))
						continue;

					XYPosition actualPoint = Trigonometry.FindCoordinatesClosestToX(this.CorrosionRateBaseCommand.InputX, this.CorrosionRateBaseCommand.InputY, xy);
					if (XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointAnodic1.Point)) {
						this.CorrosionRateBaseCommand.PointAnodic1.Point = actualPoint.XYZPosition;
						// The command reads its points back from the "X n"/"Y n" parameters when it runs, so
						// they follow each change of the points.
						this.CorrosionRateBaseCommand.SelectedPoints.Add(actualPoint);
						this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
						this.OnValueChangedEvent(new ValueChangeEventArgs(this.CorrosionRateBaseCommand.PointAnodic1), false);

						_state = State.Point1Selected;
					}
					else if (XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointAnodic2.Point)) {
						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointAnodic1.Point))
							return;

						this.CorrosionRateBaseCommand.PointAnodic2.Point = actualPoint.XYZPosition;
						this.CorrosionRateBaseCommand.SelectedPoints.Add(actualPoint);
						this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
						this.OnValueChangedEvent(new ValueChangeEventArgs(this.CorrosionRateBaseCommand.PointAnodic2), true);

						_state = State.Point2Selected;
					}
					else if (XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointCathodic1.Point)) {
						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointAnodic1.Point))
							return;

						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointAnodic2.Point))
							return;

						this.CorrosionRateBaseCommand.PointCathodic1.Point = actualPoint.XYZPosition;
						this.CorrosionRateBaseCommand.SelectedPoints.Add(actualPoint);
						this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
						this.OnValueChangedEvent(new ValueChangeEventArgs(this.CorrosionRateBaseCommand.PointCathodic1), false);

						_state = State.Point3Selected;
					}
					else if (XYZPosition.IsNaN(this.CorrosionRateBaseCommand.PointCathodic2.Point)) {
						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointAnodic1.Point))
							return;

						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointAnodic2.Point))
							return;

						if (actualPoint.XYZPosition.Equals(this.CorrosionRateBaseCommand.PointCathodic1.Point))
							return;

						this.CorrosionRateBaseCommand.PointCathodic2.Point = actualPoint.XYZPosition;
						this.CorrosionRateBaseCommand.SelectedPoints.Add(actualPoint);
						this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
						this.OnValueChangedEvent(new ValueChangeEventArgs(this.CorrosionRateBaseCommand.PointCathodic2), true);

						_state = State.Point4Selected;
						// Once the fourth point is set, further positions match no branch and are
						// ignored.
						ValueProvider.ResetRequests();
					}
				}
			}
			else {
				// A value that is not a point array re-reads the command, but only while no point
				// is set.
				if (_state == State.Initial)
					Initialize();
			}
		}

		#endregion

		/// <summary>
		/// The list is cleared before the parameters are updated, so the "X n"/"Y n" parameters end
		/// up with no points. Then all four slots return to NaN, matching State.Initial.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			this.CorrosionRateBaseCommand.SelectedPoints.Clear();
			this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
			this.CorrosionRateBaseCommand.PointAnodic1.Point = XYZPosition.NaN;
			this.CorrosionRateBaseCommand.PointAnodic2.Point = XYZPosition.NaN;
			this.CorrosionRateBaseCommand.PointCathodic1.Point = XYZPosition.NaN;
			this.CorrosionRateBaseCommand.PointCathodic2.Point = XYZPosition.NaN;
			_state = State.Initial;
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		//
		//	NPlot chart events
		//
		#region context menu control events

		private ContextMenuStrip GetContextMenu()
		{
			NPlotContextMenuStripObject cms = new NPlotContextMenuStripObject();

			AddIconImageList();
			// Action === Move
			ToolStripMenuItem menuText = new System.Windows.Forms.ToolStripMenuItem(Properties.Resource.SelectionPoint);
			menuText.Enabled = false;
			cms.Items.Add(menuText);
			cms.Items.Add(new System.Windows.Forms.ToolStripSeparator());
			cms.Items.Add(new System.Windows.Forms.ToolStripMenuItem(Properties.Resource.MoveSelectionPoint, null,
				new EventHandler(this.PeldaDor_OnMenuItemMoveClick)));

			return cms;
		}

		private void PeldaDor_OnMenuItemMoveClick(object sender, EventArgs e)
		{
			// Only one move at a time; the flag is cleared in ResetMove, or at once when no point is found.
			if (_editPoint)
				return;

			_editPoint = true;
			// Assumes the clicked item is owned by an NPlotContextMenuStripObject whose Drawable
			// is an ArrowTextItem. The arrow's To position is matched by exact X and Y against
			// SelectedPoints, and the last match wins.
			NPlot.ArrowTextItem arrowText = (NPlot.ArrowTextItem)((NPlotContextMenuStripObject)((ToolStripMenuItem)sender).Owner).Drawable;
			XYPosition position = new XYPosition(-1, arrowText.To.X, arrowText.To.Y);

			_pointIndex = -1;
			for (int i = 0; i < this.CorrosionRateBaseCommand.SelectedPoints.Count; i++) {
				XYPosition pos = this.CorrosionRateBaseCommand.SelectedPoints[i];
				if (pos.X == position.X && pos.Y == position.Y) {
					_pointIndex = i;
				}
			}

			// When no point matched, the flag is cleared at once so another move can start.
			_editPoint = _pointIndex >= 0;
			if (_pointIndex >= 0) {
				XYPosition xyPos = position;
				double xMaxVal = Double.NaN;
				double yMaxVal = Double.NaN;

				// The edit position is published before subscribing. The subscription is added
				// only on a successful match, and _editPoint prevents it from being added twice.
				this.CorrosionRateBaseCommand.EditPosition = xyPos;
				OnValueChangedEvent(new ValueChangeEventArgs(null), true);

				this.ValueProvider.NewPositionOnPlot += new ValueChangeEventHandler<XYPosition>(ValueProvider_NewPositionOnPlot);
				this.ValueProvider.EditValue(xyPos, true, 0, xMaxVal, yMaxVal, Direction.Forward);
			}
		}

		/// <summary>
		/// Each reported position replaces the SelectedPoints entry at _pointIndex and refreshes
		/// the parameters. A NaN position ends the move.
		/// </summary>
		private void ValueProvider_NewPositionOnPlot(object sender, ValueChangeEventArgs<XYPosition> e)
		{
			XYPosition pos = e.Value;
			if (XYPosition.IsNaN(pos)) {
				this.ResetMove();
				return;
			}

			this.CorrosionRateBaseCommand.EditPosition = pos;
			this.CorrosionRateBaseCommand.SelectedPoints[_pointIndex] = pos;
			this.CorrosionRateBaseCommand.UpdateXandYCommandParameters();
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		private void ResetMove()
		{
			// A new delegate instance removes the earlier one, because delegates compare equal by
			// target and method.
			this.ValueProvider.NewPositionOnPlot -= new ValueChangeEventHandler<XYPosition>(ValueProvider_NewPositionOnPlot);
			this.CorrosionRateBaseCommand.EditPosition = XYPosition.NaN;
			_editPoint = false;
			OnValueChangedEvent(new ValueChangeEventArgs(null), true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the designer container's components before the base control is disposed.
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion context menu control events

		/// <summary>
		/// Designer-created container and child controls; only InitializeComponent assigns them.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private Panel panel1;
        private TextBox textBoxEquivalentWeight;
        private Label labelEquivalentWeight;
        private Label labelDensity;
        private TextBox textBoxDensity;
        private Panel panelResults;
        private DataGridView datagridViewResults;
        private TextBox textBoxSurfaceArea;
        private Label labelSurfaceArea;
        private Button btnReset;
        private Label labelSigDigits;
        private TextBox textBoxSigDigits;


        /// <summary>
        /// Designer layout: the input panel sits above a results grid that fills the remaining
        /// space. Only btnReset's Click is wired here; the text box handlers are attached in
        /// InitializeComponentCustom.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelSigDigits = new System.Windows.Forms.Label();
            this.textBoxSigDigits = new System.Windows.Forms.TextBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.textBoxSurfaceArea = new System.Windows.Forms.TextBox();
            this.labelSurfaceArea = new System.Windows.Forms.Label();
            this.textBoxEquivalentWeight = new System.Windows.Forms.TextBox();
            this.labelEquivalentWeight = new System.Windows.Forms.Label();
            this.labelDensity = new System.Windows.Forms.Label();
            this.textBoxDensity = new System.Windows.Forms.TextBox();
            this.panelResults = new System.Windows.Forms.Panel();
            this.datagridViewResults = new System.Windows.Forms.DataGridView();
            this.panel1.SuspendLayout();
            this.panelResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.datagridViewResults)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.labelSigDigits);
            this.panel1.Controls.Add(this.textBoxSigDigits);
            this.panel1.Controls.Add(this.btnReset);
            this.panel1.Controls.Add(this.textBoxSurfaceArea);
            this.panel1.Controls.Add(this.labelSurfaceArea);
            this.panel1.Controls.Add(this.textBoxEquivalentWeight);
            this.panel1.Controls.Add(this.labelEquivalentWeight);
            this.panel1.Controls.Add(this.labelDensity);
            this.panel1.Controls.Add(this.textBoxDensity);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(340, 135);
            this.panel1.TabIndex = 0;
            // 
            // labelSigDigits
            // 
            this.labelSigDigits.AutoSize = true;
            this.labelSigDigits.Location = new System.Drawing.Point(11, 90);
            this.labelSigDigits.Name = "labelSigDigits";
            this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
            this.labelSigDigits.TabIndex = 14;
            this.labelSigDigits.Text = "Number of significant digits";
            // 
            // textBoxSigDigits
            // 
            this.textBoxSigDigits.Location = new System.Drawing.Point(184, 87);
            this.textBoxSigDigits.Name = "textBoxSigDigits";
            this.textBoxSigDigits.Size = new System.Drawing.Size(100, 20);
            this.textBoxSigDigits.TabIndex = 15;
            // 
            // btnReset
            // 
            this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReset.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnReset.Location = new System.Drawing.Point(14, 109);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(57, 23);
            this.btnReset.TabIndex = 13;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // textBoxSurfaceArea
            // 
            this.textBoxSurfaceArea.Location = new System.Drawing.Point(184, 61);
            this.textBoxSurfaceArea.Name = "textBoxSurfaceArea";
            this.textBoxSurfaceArea.Size = new System.Drawing.Size(100, 20);
            this.textBoxSurfaceArea.TabIndex = 12;
            // 
            // labelSurfaceArea
            // 
            this.labelSurfaceArea.AutoSize = true;
            this.labelSurfaceArea.Location = new System.Drawing.Point(11, 64);
            this.labelSurfaceArea.Name = "labelSurfaceArea";
            this.labelSurfaceArea.Size = new System.Drawing.Size(68, 13);
            this.labelSurfaceArea.TabIndex = 11;
            this.labelSurfaceArea.Text = "Surface area";
            // 
            // textBoxEquivalentWeight
            // 
            this.textBoxEquivalentWeight.Location = new System.Drawing.Point(184, 34);
            this.textBoxEquivalentWeight.Name = "textBoxEquivalentWeight";
            this.textBoxEquivalentWeight.Size = new System.Drawing.Size(100, 20);
            this.textBoxEquivalentWeight.TabIndex = 10;
            // 
            // labelEquivalentWeight
            // 
            this.labelEquivalentWeight.AutoSize = true;
            this.labelEquivalentWeight.Location = new System.Drawing.Point(11, 37);
            this.labelEquivalentWeight.Name = "labelEquivalentWeight";
            this.labelEquivalentWeight.Size = new System.Drawing.Size(91, 13);
            this.labelEquivalentWeight.TabIndex = 9;
            this.labelEquivalentWeight.Text = "Equivalent weight";
            // 
            // labelDensity
            // 
            this.labelDensity.AutoSize = true;
            this.labelDensity.Location = new System.Drawing.Point(11, 11);
            this.labelDensity.Name = "labelDensity";
            this.labelDensity.Size = new System.Drawing.Size(42, 13);
            this.labelDensity.TabIndex = 7;
            this.labelDensity.Text = "Density";
            // 
            // textBoxDensity
            // 
            this.textBoxDensity.Location = new System.Drawing.Point(184, 8);
            this.textBoxDensity.Name = "textBoxDensity";
            this.textBoxDensity.Size = new System.Drawing.Size(100, 20);
            this.textBoxDensity.TabIndex = 8;
            // 
            // panelResults
            // 
            this.panelResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelResults.AutoSize = true;
            this.panelResults.Controls.Add(this.datagridViewResults);
            this.panelResults.Location = new System.Drawing.Point(3, 141);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(337, 100);
            this.panelResults.TabIndex = 4;
            // 
            // datagridViewResults
            // 
            this.datagridViewResults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.datagridViewResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.datagridViewResults.Location = new System.Drawing.Point(0, 0);
            this.datagridViewResults.Name = "datagridViewResults";
			this.datagridViewResults.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			this.datagridViewResults.Size = new System.Drawing.Size(337, 100);
            this.datagridViewResults.TabIndex = 0;
            // 
            // CorrosionRateEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelResults);
            this.Controls.Add(this.panel1);
            this.Name = "CorrosionRateEditorControl";
            this.Size = new System.Drawing.Size(343, 244);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.datagridViewResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
