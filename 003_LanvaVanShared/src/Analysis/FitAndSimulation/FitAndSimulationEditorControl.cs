/*
 * Edits the settings of a fit-and-simulation command and reruns the command whenever a setting
 * actually changes. Initialize copies the command's values into the controls with SuspendEvents
 * set, so filling them does not trigger value_Changed. value_Changed reads every control back,
 * writes only the values that differ to the command, and asks for one rerun if any differed.
 * RunFitAndSimulationCommand runs the command on a BackgroundWorker behind a modal progress
 * window, refreshes the view every tenth iteration and shows error results when it finishes. The
 * Edit button opens a circuit editor that can run the command itself or, on OK, replace the input
 * circuit and rerun.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using System.Windows.Interop;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
	public class FitAndSimulationEditorControl : AnalysisEditorUserControl
	{
		#region GUI

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ComboBox comboBoxFittingStyle;
		private System.Windows.Forms.Label labelFittingStyle;
		private System.Windows.Forms.TextBox textBoxMaxNumberOfIterations;
		private System.Windows.Forms.Label labelMaxNumberOfIterations;
		private System.Windows.Forms.Label labelCircuit;
		private System.Windows.Forms.TextBox textBoxCircuit;
		private System.Windows.Forms.Button buttonCircuit;
		private System.Windows.Forms.TextBox textBoxMaxChangeChiSquare;
		private System.Windows.Forms.Label labelMaxChangeChiSquare;
		private System.Windows.Forms.TextBox textBoxMaxIterationsNoImprovement;
		private System.Windows.Forms.Label labelMaxIterationsNoImprovement;
		private System.Windows.Forms.Label labelUseWeightFactor;
		private System.Windows.Forms.CheckBox checkBoxUseWeightFactors;
		private System.Windows.Forms.ComboBox comboBoxFitOrSimulation;
		private System.Windows.Forms.Label labelFitOrSimulation;
		private System.Windows.Forms.ComboBox comboBoxDataFormat;
		private System.Windows.Forms.Label labelDataFormat;
		private System.Windows.Forms.Label labelSigDigits;
		private System.Windows.Forms.TextBox textBoxSigDigits;

		#endregion

		/// <summary>
		/// The designer controls must exist before InitializeComponentCustom fills the combo boxes
		/// and attaches handlers, so these two calls must stay in this order.
		/// </summary>
		public FitAndSimulationEditorControl(IExecCommand command)
			: base(command)
		{
			InitializeComponent();
			InitializeComponentCustom();
		}

		/// <summary>
		/// With as, this is null when the command given to the constructor is not a
		/// FitAndSimulationCommand, and every member access below would then throw, so only that
		/// command type fits here.
		/// </summary>
		private FitAndSimulationCommand FitAndSimulationCommand
		{
			get
			{
				return Command as FitAndSimulationCommand;
			}
		}

		/// <summary>
		/// Any reported value change reloads every control from the command, not only the one that
		/// changed.
		/// </summary>
		public override void ValueChanged(ValueChangeEventArgs args)
		{
			this.Initialize();
		}

		/// <summary>
		/// The combo boxes hold the enum values themselves, so Initialize can find them with
		/// Items.IndexOf and value_Changed can cast Items back to the enum directly.
		/// </summary>
		private void InitializeComponentCustom()
		{
			comboBoxFittingStyle.SuspendLayout();
			comboBoxFittingStyle.Items.Clear();
			comboBoxFittingStyle.Items.Add(FitAndSimulationCommand.EnumAdmittanceOrImpedance.Admittance);
			comboBoxFittingStyle.Items.Add(FitAndSimulationCommand.EnumAdmittanceOrImpedance.Impedance);
			comboBoxFittingStyle.ResumeLayout();

			comboBoxFitOrSimulation.SuspendLayout();
			comboBoxFitOrSimulation.Items.Clear();
			comboBoxFitOrSimulation.Items.Add(FitAndSimulationCommand.EnumFitOrSimulation.Fit);
			comboBoxFitOrSimulation.Items.Add(FitAndSimulationCommand.EnumFitOrSimulation.Simulation);
			comboBoxFitOrSimulation.ResumeLayout();

			comboBoxDataFormat.SuspendLayout();
			comboBoxDataFormat.Items.Clear();
			comboBoxDataFormat.Items.Add(FitAndSimulationCommand.EnumAdmittanceOrImpedance.Admittance);
			comboBoxDataFormat.Items.Add(FitAndSimulationCommand.EnumAdmittanceOrImpedance.Impedance);
			comboBoxDataFormat.ResumeLayout();

			// Text boxes commit on Leave rather than on every keystroke, so a half-typed number is
			// never parsed or run; combo boxes and the check box commit at once.
			textBoxMaxNumberOfIterations.Leave += new EventHandler(value_Changed);
			textBoxMaxChangeChiSquare.Leave += new EventHandler(value_Changed);
			textBoxMaxIterationsNoImprovement.Leave += new EventHandler(value_Changed);
			comboBoxFittingStyle.SelectedIndexChanged += new EventHandler(value_Changed);
			checkBoxUseWeightFactors.CheckedChanged += new EventHandler(value_Changed);
			comboBoxFitOrSimulation.SelectedIndexChanged += new EventHandler(value_Changed);
			comboBoxDataFormat.SelectedIndexChanged += new EventHandler(value_Changed);
			buttonCircuit.Click += new EventHandler(buttonCircuit_Click);
			textBoxSigDigits.Leave += new EventHandler(value_Changed);
            // KeyUp only keeps the significant-digit box at 1 or more; the value reaches the
            // command later, on Leave.
            textBoxSigDigits.KeyUp += new KeyEventHandler(textBoxSigDigits_KeyUp);
		}

		public override void Initialize()
		{
			// Setting the combo indices and Checked below raises SelectedIndexChanged and
			// CheckedChanged; the flag makes value_Changed return early so loading does not rerun
			// the command.
			SuspendEvents = true;

			// Commonly shared parameter names
			labelMaxChangeChiSquare.Text = "Maximum change in " + FitAndSimulationCommand.ParameterNames.ChiSquare + " (scaled)";

			textBoxMaxNumberOfIterations.Text = FitAndSimulationCommand.MaxNumberOfIterations.ToString();
			textBoxCircuit.Text = FitAndSimulationCommand.InConnection.BuildStringRepresentation();

			textBoxMaxChangeChiSquare.Text = FitAndSimulationCommand.MaxChangeChiSquare.ToString();
			textBoxMaxIterationsNoImprovement.Text = FitAndSimulationCommand.MaxNumberOfIterationNoImprovement.ToString();
			// IndexOf returns -1 if the command holds a value not in the list, and index -1 leaves
			// nothing selected.
			comboBoxFittingStyle.SelectedIndex = comboBoxFittingStyle.Items.IndexOf(FitAndSimulationCommand.AdmittanceOrImpedanceFit);

			checkBoxUseWeightFactors.Checked = FitAndSimulationCommand.UseWeightFactor;
			comboBoxFitOrSimulation.SelectedIndex = comboBoxFitOrSimulation.Items.IndexOf(FitAndSimulationCommand.FitOrSimulation);
			comboBoxDataFormat.SelectedIndex = comboBoxDataFormat.Items.IndexOf(FitAndSimulationCommand.AdmittanceOrImpedanceData);

            textBoxSigDigits.Text = FitAndSimulationCommand.NrOfSignificants.ToString();

			if (ValueProvider != null)
			{
				ValueProvider.ResetRequests();
			}

			SuspendEvents = false;
		}

        /// <summary>
        /// Empty text is left alone so the user can clear the box and retype. Text that does not
        /// parse, including an overflowing number, leaves sig at 0, so it is reset the same way:
        /// "0", "-3" and "abc" all become "1", while "5" stays.
        /// </summary>
        private void textBoxSigDigits_KeyUp(object sender, KeyEventArgs e)
        {
            if (String.IsNullOrEmpty(textBoxSigDigits.Text))
            {
                return;
            }

            int sig = 0;
            try
            {
                sig = Convert.ToInt32(textBoxSigDigits.Text);
            }
            catch
            { }

            if (sig < 1)
            {
                sig = 1;
                textBoxSigDigits.Text = "1";
            }
        }

		/// <summary>
		/// Every control is read on each call, whatever the sender. A text box that fails to parse
		/// is put back to the command's current value: with 200 iterations stored and "2x" typed,
		/// the box shows "200" again and that field triggers no rerun.
		/// </summary>
		private void value_Changed(object sender, EventArgs e)
		{
			if (SuspendEvents)
			{
				return;
			}

			// Several changed fields still lead to a single rerun at the end.
			bool shouldRunCommand = false;

			int maxIterations;
			if (!Int32.TryParse(textBoxMaxNumberOfIterations.Text, out maxIterations))
			{
				textBoxMaxNumberOfIterations.Text = FitAndSimulationCommand.MaxNumberOfIterations.ToString();
			}
			else if (FitAndSimulationCommand.MaxNumberOfIterations != maxIterations)
			{
				FitAndSimulationCommand.MaxNumberOfIterations = maxIterations;
				shouldRunCommand = true;
			}

			double maxChangeChiSquare;
			// Double.TryParse uses the current culture, and the comparison below is exact, so only
			// a real difference in the parsed value counts as a change.
			if (!Double.TryParse(textBoxMaxChangeChiSquare.Text, out maxChangeChiSquare))
			{
				textBoxMaxChangeChiSquare.Text = FitAndSimulationCommand.MaxChangeChiSquare.ToString();
			}
			else if (FitAndSimulationCommand.MaxChangeChiSquare != maxChangeChiSquare)
			{
				FitAndSimulationCommand.MaxChangeChiSquare = maxChangeChiSquare;
				shouldRunCommand = true;
			}

			int maxIterationsNoImprovement;
			if (!Int32.TryParse(textBoxMaxIterationsNoImprovement.Text, out maxIterationsNoImprovement))
			{
				textBoxMaxIterationsNoImprovement.Text = FitAndSimulationCommand.MaxNumberOfIterationNoImprovement.ToString();
			}
			else if (FitAndSimulationCommand.MaxNumberOfIterationNoImprovement != maxIterationsNoImprovement)
			{
				FitAndSimulationCommand.MaxNumberOfIterationNoImprovement = maxIterationsNoImprovement;
				shouldRunCommand = true;
			}

			// The cast works because the combo items are the enum values added in
			// InitializeComponentCustom.
			if (FitAndSimulationCommand.AdmittanceOrImpedanceFit != (FitAndSimulationCommand.EnumAdmittanceOrImpedance)comboBoxFittingStyle.Items[comboBoxFittingStyle.SelectedIndex])
			{
				FitAndSimulationCommand.AdmittanceOrImpedanceFit = (FitAndSimulationCommand.EnumAdmittanceOrImpedance)comboBoxFittingStyle.Items[comboBoxFittingStyle.SelectedIndex];
				shouldRunCommand = true;
			}

			if (FitAndSimulationCommand.UseWeightFactor != checkBoxUseWeightFactors.Checked)
			{
				FitAndSimulationCommand.UseWeightFactor = checkBoxUseWeightFactors.Checked;
				shouldRunCommand = true;
			}

			if (FitAndSimulationCommand.FitOrSimulation != (FitAndSimulationCommand.EnumFitOrSimulation)comboBoxFitOrSimulation.Items[comboBoxFitOrSimulation.SelectedIndex])
			{
				FitAndSimulationCommand.FitOrSimulation = (FitAndSimulationCommand.EnumFitOrSimulation)comboBoxFitOrSimulation.Items[comboBoxFitOrSimulation.SelectedIndex];
				shouldRunCommand = true;
			}

			if (FitAndSimulationCommand.AdmittanceOrImpedanceData != (FitAndSimulationCommand.EnumAdmittanceOrImpedance)comboBoxDataFormat.Items[comboBoxDataFormat.SelectedIndex])
			{
				FitAndSimulationCommand.AdmittanceOrImpedanceData = (FitAndSimulationCommand.EnumAdmittanceOrImpedance)comboBoxDataFormat.Items[comboBoxDataFormat.SelectedIndex];
				shouldRunCommand = true;
			}

			int nrOfSignificants;
			// Values normally reach here already clamped to 1 or more by textBoxSigDigits_KeyUp.
			if (!Int32.TryParse(textBoxSigDigits.Text, out nrOfSignificants))
			{
				textBoxSigDigits.Text = FitAndSimulationCommand.NrOfSignificants.ToString();
			}
			else if (FitAndSimulationCommand.NrOfSignificants != nrOfSignificants)
			{
				FitAndSimulationCommand.NrOfSignificants = nrOfSignificants;
				shouldRunCommand = true;
			}

			if (shouldRunCommand)
			{
				RunFitAndSimulationCommand(ParentForm);
			}
		}

		/// <summary>
		/// The form is the progress window's owner and supplies its icon. The progress range runs
		/// from 0 to MaxNumberOfIterations, and ShowDialog is called only after the worker has
		/// started, so this method returns only once the dialog closes.
		/// </summary>
		private void RunFitAndSimulationCommand(Form form)
		{
			var progressWindow = new ProgressWindow("Fitting circuit...", 0, FitAndSimulationCommand.MaxNumberOfIterations);
			progressWindow.Icon = Imaging.CreateBitmapSourceFromHIcon(form.Icon.Handle,
															   System.Windows.Int32Rect.Empty,
															   System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

			// The WPF progress window gets the WinForms window as its owner through its handle, so
			// it stays in front of that window.
			WindowInteropHelper windowHelper = new WindowInteropHelper(progressWindow);
			windowHelper.Owner = form.Handle;

			// Cancel only asks the command to abort; the completion handler below still does the
			// cleanup.
			progressWindow.Cancel += delegate
			{
				FitAndSimulationCommand.Abort();
			};

			// The handler is attached for this run and detached when it completes. Every tenth
			// iteration (0, 10, 20, …) refreshes the results, and Invoke waits until the UI thread
			// has redrawn them.
			ValueEventHandler<int> nextIteration = delegate(object sender, ValueEventArgs<int> e)
			{
				progressWindow.SetProgress(e.Value);

				// Update the UI once in a while to keep it up to date while the simulation is running.
				if (e.Value % 10 == 0)
				{
					// Results are recalculated before the Invoke so that the refreshed view reads
					// the current state of the fit.
					FitAndSimulationCommand.CalculateResults();
					
					Invoke(new Action(() => OnValueChangedEvent(new ValueChangeEventArgs(null), throwEvent:false)));
				}
			};
			FitAndSimulationCommand.NextIteration += nextIteration;

			// RunWorkerCompleted is raised on the thread that started the worker when that thread
			// has a synchronization context, so the handler can touch the UI and the progress
			// window.
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += delegate(object sender, DoWorkEventArgs e)
			{
				// The completion handler reads this result as a List<ResultInfo>; any other type
				// or null skips the error check.
				e.Result = CommandModel.ReRun(FitAndSimulationCommand, false);
			};
			worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
			{
				// Detaching here keeps later runs from driving this finished progress window.
				FitAndSimulationCommand.NextIteration -= nextIteration;
				progressWindow.Finish();

				// Check for errors
				List<ResultInfo> results = e.Result as List<ResultInfo>;
				if (results != null)
				{
					foreach (ResultInfo result in results)
					{
						if (result.Level == ResultInfo.ResultLevel.Error)
						{
							// One error box appears for each error-level result, in list order.
							ErrorBox.Show(this.Command.Text, result.Message);
						}
					}
				}
				// A final refresh shows the results of the finished run.
				OnValueChangedEvent(new ValueChangeEventArgs(null), throwEvent: false);
			};
			worker.RunWorkerAsync();

			progressWindow.ShowDialog();
		}

		/// <summary>
		/// Opens the circuit editor on the current input connection. Its RunCommand lets the user
		/// run the command from inside the editor, with the editor as owner of the progress window,
		/// and then shows the new chi-square. A NaN chi-square is never shown.
		/// </summary>
		private void buttonCircuit_Click(object sender, EventArgs e)
		{
			EquivalentCircuitEditor.CircuitEditorForm circuitEditor = new EquivalentCircuitEditor.CircuitEditorForm(FitAndSimulationCommand.InConnection);
			circuitEditor.RunCommand += delegate(object sender2, ValueEventArgs<Connection> e2)
			{
				FitAndSimulationCommand.InConnection = e2.Value;
				RunFitAndSimulationCommand(circuitEditor);

				// Show the Chi square value
				if (!Double.IsNaN(FitAndSimulationCommand.ChiSquare))
				{
					circuitEditor.ChiSquare = FitAndSimulationCommand.ChiSquare;
				}
			};

			// Show the Chi square value
			if (!Double.IsNaN(FitAndSimulationCommand.ChiSquare))
			{
				circuitEditor.ChiSquare = FitAndSimulationCommand.ChiSquare;
			}
			
			// On OK the command reruns only if the connection returned by the editor differs from
			// the stored one; other outcomes change nothing.
			if (circuitEditor.ShowDialog() == DialogResult.OK)
			{
				Connection inCircuit = circuitEditor.GetConnection();
				if (!Connection.Equals(FitAndSimulationCommand.InConnection, inCircuit))
				{
					FitAndSimulationCommand.InConnection = inCircuit;
					RunFitAndSimulationCommand(ParentForm);
				}
			}
		}

		#region Completely different part ...

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is disposed only on an explicit dispose, not from a finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer component --- very ugly ---

		/// <summary>
		/// Designer layout. The combo boxes use DropDownList, so only the enum items added in
		/// InitializeComponentCustom can be selected, and the circuit text box is read-only, so the
		/// circuit changes only through the Edit button.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
            this.labelSigDigits = new System.Windows.Forms.Label();
            this.textBoxSigDigits = new System.Windows.Forms.TextBox();
            this.comboBoxDataFormat = new System.Windows.Forms.ComboBox();
            this.labelDataFormat = new System.Windows.Forms.Label();
            this.comboBoxFitOrSimulation = new System.Windows.Forms.ComboBox();
            this.labelFitOrSimulation = new System.Windows.Forms.Label();
            this.labelUseWeightFactor = new System.Windows.Forms.Label();
            this.checkBoxUseWeightFactors = new System.Windows.Forms.CheckBox();
            this.textBoxMaxIterationsNoImprovement = new System.Windows.Forms.TextBox();
            this.labelMaxIterationsNoImprovement = new System.Windows.Forms.Label();
            this.textBoxMaxChangeChiSquare = new System.Windows.Forms.TextBox();
            this.labelMaxChangeChiSquare = new System.Windows.Forms.Label();
            this.buttonCircuit = new System.Windows.Forms.Button();
            this.textBoxCircuit = new System.Windows.Forms.TextBox();
            this.comboBoxFittingStyle = new System.Windows.Forms.ComboBox();
            this.labelFittingStyle = new System.Windows.Forms.Label();
            this.textBoxMaxNumberOfIterations = new System.Windows.Forms.TextBox();
            this.labelMaxNumberOfIterations = new System.Windows.Forms.Label();
            this.labelCircuit = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.labelSigDigits);
            this.panel1.Controls.Add(this.textBoxSigDigits);
            this.panel1.Controls.Add(this.comboBoxDataFormat);
            this.panel1.Controls.Add(this.labelDataFormat);
            this.panel1.Controls.Add(this.comboBoxFitOrSimulation);
            this.panel1.Controls.Add(this.labelFitOrSimulation);
            this.panel1.Controls.Add(this.labelUseWeightFactor);
            this.panel1.Controls.Add(this.checkBoxUseWeightFactors);
            this.panel1.Controls.Add(this.textBoxMaxIterationsNoImprovement);
            this.panel1.Controls.Add(this.labelMaxIterationsNoImprovement);
            this.panel1.Controls.Add(this.textBoxMaxChangeChiSquare);
            this.panel1.Controls.Add(this.labelMaxChangeChiSquare);
            this.panel1.Controls.Add(this.buttonCircuit);
            this.panel1.Controls.Add(this.textBoxCircuit);
            this.panel1.Controls.Add(this.comboBoxFittingStyle);
            this.panel1.Controls.Add(this.labelFittingStyle);
            this.panel1.Controls.Add(this.textBoxMaxNumberOfIterations);
            this.panel1.Controls.Add(this.labelMaxNumberOfIterations);
            this.panel1.Controls.Add(this.labelCircuit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(366, 232);
            this.panel1.TabIndex = 8;
            // 
            // labelSigDigits
            // 
            this.labelSigDigits.AutoSize = true;
            this.labelSigDigits.Location = new System.Drawing.Point(3, 212);
            this.labelSigDigits.Name = "labelSigDigits";
            this.labelSigDigits.Size = new System.Drawing.Size(133, 13);
            this.labelSigDigits.TabIndex = 32;
            this.labelSigDigits.Text = "Number of significant digits";
            // 
            // textBoxSigDigits
            // 
            this.textBoxSigDigits.Location = new System.Drawing.Point(210, 209);
            this.textBoxSigDigits.Name = "textBoxSigDigits";
            this.textBoxSigDigits.Size = new System.Drawing.Size(100, 20);
            this.textBoxSigDigits.TabIndex = 33;
            // 
            // comboBoxDataFormat
            // 
            this.comboBoxDataFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataFormat.FormattingEnabled = true;
            this.comboBoxDataFormat.Location = new System.Drawing.Point(210, 182);
            this.comboBoxDataFormat.Name = "comboBoxDataFormat";
            this.comboBoxDataFormat.Size = new System.Drawing.Size(121, 21);
            this.comboBoxDataFormat.TabIndex = 28;
            // 
            // labelDataFormat
            // 
            this.labelDataFormat.AutoSize = true;
            this.labelDataFormat.Location = new System.Drawing.Point(3, 186);
            this.labelDataFormat.Name = "labelDataFormat";
            this.labelDataFormat.Size = new System.Drawing.Size(127, 13);
            this.labelDataFormat.TabIndex = 27;
            this.labelDataFormat.Text = "Measurement data format";
            // 
            // comboBoxFitOrSimulation
            // 
            this.comboBoxFitOrSimulation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFitOrSimulation.FormattingEnabled = true;
            this.comboBoxFitOrSimulation.Location = new System.Drawing.Point(210, 155);
            this.comboBoxFitOrSimulation.Name = "comboBoxFitOrSimulation";
            this.comboBoxFitOrSimulation.Size = new System.Drawing.Size(121, 21);
            this.comboBoxFitOrSimulation.TabIndex = 26;
            // 
            // labelFitOrSimulation
            // 
            this.labelFitOrSimulation.AutoSize = true;
            this.labelFitOrSimulation.Location = new System.Drawing.Point(3, 160);
            this.labelFitOrSimulation.Name = "labelFitOrSimulation";
            this.labelFitOrSimulation.Size = new System.Drawing.Size(81, 13);
            this.labelFitOrSimulation.TabIndex = 25;
            this.labelFitOrSimulation.Text = "Fit or Simulation";
            // 
            // labelUseWeightFactor
            // 
            this.labelUseWeightFactor.AutoSize = true;
            this.labelUseWeightFactor.Location = new System.Drawing.Point(3, 135);
            this.labelUseWeightFactor.Name = "labelUseWeightFactor";
            this.labelUseWeightFactor.Size = new System.Drawing.Size(90, 13);
            this.labelUseWeightFactor.TabIndex = 24;
            this.labelUseWeightFactor.Text = "Use weight factor";
            // 
            // checkBoxUseWeightFactors
            // 
            this.checkBoxUseWeightFactors.AutoSize = true;
            this.checkBoxUseWeightFactors.Location = new System.Drawing.Point(210, 135);
            this.checkBoxUseWeightFactors.Name = "checkBoxUseWeightFactors";
            this.checkBoxUseWeightFactors.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBoxUseWeightFactors.Size = new System.Drawing.Size(15, 14);
            this.checkBoxUseWeightFactors.TabIndex = 23;
            this.checkBoxUseWeightFactors.UseVisualStyleBackColor = true;
            // 
            // textBoxMaxIterationsNoImprovement
            // 
            this.textBoxMaxIterationsNoImprovement.Location = new System.Drawing.Point(210, 82);
            this.textBoxMaxIterationsNoImprovement.MaximumSize = new System.Drawing.Size(200, 4);
            this.textBoxMaxIterationsNoImprovement.Name = "textBoxMaxIterationsNoImprovement";
            this.textBoxMaxIterationsNoImprovement.Size = new System.Drawing.Size(100, 20);
            this.textBoxMaxIterationsNoImprovement.TabIndex = 22;
            // 
            // labelMaxIterationsNoImprovement
            // 
            this.labelMaxIterationsNoImprovement.AutoSize = true;
            this.labelMaxIterationsNoImprovement.Location = new System.Drawing.Point(3, 85);
            this.labelMaxIterationsNoImprovement.Name = "labelMaxIterationsNoImprovement";
            this.labelMaxIterationsNoImprovement.Size = new System.Drawing.Size(175, 13);
            this.labelMaxIterationsNoImprovement.TabIndex = 21;
            this.labelMaxIterationsNoImprovement.Text = "Max. iterations without improvement";
            // 
            // textBoxMaxChangeChiSquare
            // 
            this.textBoxMaxChangeChiSquare.Location = new System.Drawing.Point(210, 56);
            this.textBoxMaxChangeChiSquare.MaximumSize = new System.Drawing.Size(200, 4);
            this.textBoxMaxChangeChiSquare.Name = "textBoxMaxChangeChiSquare";
            this.textBoxMaxChangeChiSquare.Size = new System.Drawing.Size(100, 20);
            this.textBoxMaxChangeChiSquare.TabIndex = 20;
            // 
            // labelMaxChangeChiSquare
            // 
            this.labelMaxChangeChiSquare.AutoSize = true;
            this.labelMaxChangeChiSquare.Location = new System.Drawing.Point(3, 59);
            this.labelMaxChangeChiSquare.Name = "labelMaxChangeChiSquare";
            this.labelMaxChangeChiSquare.Size = new System.Drawing.Size(193, 13);
            this.labelMaxChangeChiSquare.TabIndex = 19;
            this.labelMaxChangeChiSquare.Text = "Maximum change in chi-square (scaled)";
            // 
            // buttonCircuit
            // 
            this.buttonCircuit.Location = new System.Drawing.Point(163, 29);
            this.buttonCircuit.Name = "buttonCircuit";
            this.buttonCircuit.Size = new System.Drawing.Size(41, 20);
            this.buttonCircuit.TabIndex = 18;
            this.buttonCircuit.Text = "Edit";
            this.buttonCircuit.UseVisualStyleBackColor = true;
            // 
            // textBoxCircuit
            // 
            this.textBoxCircuit.Location = new System.Drawing.Point(210, 30);
            this.textBoxCircuit.Name = "textBoxCircuit";
            this.textBoxCircuit.ReadOnly = true;
            this.textBoxCircuit.Size = new System.Drawing.Size(100, 20);
            this.textBoxCircuit.TabIndex = 17;
            // 
            // comboBoxFittingStyle
            // 
            this.comboBoxFittingStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFittingStyle.FormattingEnabled = true;
            this.comboBoxFittingStyle.Location = new System.Drawing.Point(210, 108);
            this.comboBoxFittingStyle.Name = "comboBoxFittingStyle";
            this.comboBoxFittingStyle.Size = new System.Drawing.Size(121, 21);
            this.comboBoxFittingStyle.TabIndex = 16;
            // 
            // labelFittingStyle
            // 
            this.labelFittingStyle.AutoSize = true;
            this.labelFittingStyle.Location = new System.Drawing.Point(3, 111);
            this.labelFittingStyle.Name = "labelFittingStyle";
            this.labelFittingStyle.Size = new System.Drawing.Size(59, 13);
            this.labelFittingStyle.TabIndex = 15;
            this.labelFittingStyle.Text = "Fitting style";
            // 
            // textBoxMaxNumberOfIterations
            // 
            this.textBoxMaxNumberOfIterations.Location = new System.Drawing.Point(210, 3);
            this.textBoxMaxNumberOfIterations.MaximumSize = new System.Drawing.Size(200, 4);
            this.textBoxMaxNumberOfIterations.Name = "textBoxMaxNumberOfIterations";
            this.textBoxMaxNumberOfIterations.Size = new System.Drawing.Size(100, 20);
            this.textBoxMaxNumberOfIterations.TabIndex = 6;
            // 
            // labelMaxNumberOfIterations
            // 
            this.labelMaxNumberOfIterations.AutoSize = true;
            this.labelMaxNumberOfIterations.Location = new System.Drawing.Point(3, 6);
            this.labelMaxNumberOfIterations.Name = "labelMaxNumberOfIterations";
            this.labelMaxNumberOfIterations.Size = new System.Drawing.Size(146, 13);
            this.labelMaxNumberOfIterations.TabIndex = 5;
            this.labelMaxNumberOfIterations.Text = "Maximum number of iterations";
            // 
            // labelCircuit
            // 
            this.labelCircuit.AutoSize = true;
            this.labelCircuit.Location = new System.Drawing.Point(3, 34);
            this.labelCircuit.Name = "labelCircuit";
            this.labelCircuit.Size = new System.Drawing.Size(36, 13);
            this.labelCircuit.TabIndex = 3;
            this.labelCircuit.Text = "Circuit";
            // 
            // FitAndSimulationEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "FitAndSimulationEditorControl";
            this.Size = new System.Drawing.Size(366, 275);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
