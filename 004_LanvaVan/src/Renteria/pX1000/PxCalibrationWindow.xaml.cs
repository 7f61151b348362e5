/*
 * Drives a pX calibration dialog over a private clone of the module's calibration data, so nothing
 * reaches the module until WriteCalibrationData copies it back. A PxCalibrationSampler built on
 * that clone starts when the window loads; its PxSampled event is marshalled to the UI thread to
 * refresh the live pH, E and temperature labels. Accepting a measured point, adding or editing
 * manually, or removing points changes the clone, refreshes the grid, labels and plot, and sets
 * _dirty. Closing asks for confirmation when there are unsaved changes unless DialogResult is
 * true, and then stops and disposes the sampler.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Drawing;
using static LanvaVan.Renteria.PX1000;
using LanvaVan.Utils;
using LanvaVan.Renteria.pX1000;
using LanvaVan.Graphics;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;
using LanvaVan.Renteria;
#endregion


namespace LanvaVan.Renteria.pX1000
{
    /// <summary>
    /// Interaction logic for PxCalibrationWindow.xaml
    /// </summary>
    public partial class PxCalibrationWindow
    {
        #region Variables
        private readonly pXCalibrationData _calibration;
        private PxCalibrationSampler _sampler;
        private readonly IpX _px;
        private readonly HPx _hpx;
        private readonly HpX1000 _hpx1000;
        private NPlot2DPlot _nplotCurve;
        /// <summary>
        /// Set by every edit and cleared only by WriteCalibrationData; OnClosing uses it to decide
        /// whether to warn.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Last accepted known pH, exposed through InitialPh.
        /// </summary>
        private double _lastpH;
        #endregion

        #region Constructors
        public PxCalibrationWindow(Instrument instrument, HRenteriaModuleBase module)
        {
            InitializeComponent();
            InitializeStrings();

            _px = module as IpX;
            _hpx = _px as HPx;
            _hpx1000 = _px as HpX1000;

            if (_px == null)
                throw new ArgumentException("There is no pX module specified in the hardware setup.");

            // Edits go to this clone. The sampler is also given the clone, so its live pH uses the
            // fit being edited rather than the stored one.
            _calibration = _px.pXCalibrationData.Clone<pXCalibrationData>();

            _sampler = new PxCalibrationSampler(instrument, module, _calibration);
            _sampler.PxSampled += Sampler_PxSampled;

            // Only HpX1000 modules have a single/differential input choice; the radio reflects the
            // current mode, and for other modules the choice is disabled.
            if (_hpx1000 != null)
            {
                 differentialRadioButton.IsChecked = (_hpx1000.PX1000.Mode == ModepX1000.pX);
            }
            else
            {
                inputLabel.IsEnabled = singleRadioButton.IsEnabled = differentialRadioButton.IsEnabled = false;
            }

            // HPx modules offer no measured temperature, so manual entry is forced.
            if (_hpx != null)
            {
                measuredRadioButton.IsEnabled = false;
                manualRadioButton.IsChecked = true;
            }

            temperatureTextBox.Text = _calibration.MeasurementTemperature.ToString();
            // The plot is created only after the host control has loaded, and it is redrawn from
            // the current points at that time.
            nplotHost.Loaded += (a, b) =>
            {
                CreateNPlot();
                UpdateNPlot();
            };

            UpdateDatagrid();
            UpdateCalibrationLabels();
        }
        #endregion

        #region Methods
        private void InitializeStrings()
        {
            singleRadioButton.ToolTip = Properties.Resource.PxCalibrationWindow_SingleTooltip;
            differentialRadioButton.ToolTip = Properties.Resource.PxCalibrationWindow_DifferentialTooltip;
        }

        private void UpdateDatagrid()
        {
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = _calibration.CalibrationPoints;
        }

        private void CreateNPlot()
        {
            _nplotCurve = new NPlot2DPlot
            {
                Axes = 
                { 
                    [0] = {Enabled = true},
                    [1] = {Enabled = true}
                },
                BackColor = Color.White,
                ShowLegend = false,
                RightMouseMenuEnable = false
            };
            _nplotCurve.Axes[0].Label = "pH";
            _nplotCurve.Axes[0].LabelFont = _nplotCurve.Axes[0].TickTextFont;
            _nplotCurve.Axes[1].Label = "E (V)";
            _nplotCurve.Axes[1].LabelFont = _nplotCurve.Axes[1].TickTextFont;

            nplotHost.Child = _nplotCurve;
        }

        private void UpdateNPlot()
        {
            _nplotCurve.Datasets.Clear();

            if (_calibration.CalibrationPoints.Count > 0)
            {
                // The fitted line always spans at least pH -1.74 to 15.74 and widens to include
                // outlying points. With points at pH 4 and 16, it runs from -1.74 to 16.
                double minpH = Math.Min(-1.74, _calibration.CalibrationPoints.Min(p => p.X));
                double maxpH = Math.Max(15.74, _calibration.CalibrationPoints.Max(p => p.X));

                var line = new NPlot2DDataset(PlotStyle.LinePlot);
                line.AddDatapoint(minpH, _calibration.Voltage(minpH));
                line.AddDatapoint(maxpH, _calibration.Voltage(maxpH));
                // Reference lines are drawn at pH 7 and at E = 0.
                line.AdditionalDrawables.Add(new VerticalLine2D(7, Color.YellowGreen));
                line.AdditionalDrawables.Add(new HorizontalLine2D(0, Color.YellowGreen));
               
                var points = new NPlot2DDataset(PlotStyle.PointPlot);
                points.PointSize = 5;
                points.PointColor = Color.Black;
                _calibration.CalibrationPoints.ForEach(p => points.AddDatapoint(p.X, p.Y));

                _nplotCurve.Add(line);
                _nplotCurve.Add(points);
            }

            _nplotCurve.Refresh(true);
        }

        private void UpdateCalibrationLabels()
        {
            // Slope, offset and correlation are NaN when no fit exists, and each is then shown as
            // "-".
            calibrationTemperatureLabel.Content = string.Format("Calibration temperature: {0:0.00} °C", _calibration.CalibrationTemperature);

            if (double.IsNaN(_calibration.Slope))
                slopeLabel.Content = "Slope: -";
            else
                slopeLabel.Content = string.Format("Slope: {0:0.000} V/pH", _calibration.Slope);

            if (double.IsNaN(_calibration.Offset))
                offsetLabel.Content = "Offset: -";
            else
                offsetLabel.Content = string.Format("Offset: {0:0.000} V", _calibration.Offset);

            if (double.IsNaN(_calibration.RegressionResults.CorrelationCoefficient))
                correlationLabel.Content = "Correlation coefficient: -";
            else
                correlationLabel.Content = string.Format("Correlation coefficient: {0:0.000}", _calibration.RegressionResults.CorrelationCoefficient);
        }

        private void AddOrReplace(float x, float y)
        {
            // Any point whose pH equals x exactly is dropped before the new point is added, and
            // the list is re-sorted by pH. Adding (4, 0.17) to [(4, 0.18), (7, 0)] gives [(4,
            // 0.17), (7, 0)].
            List<PointF> points = _calibration.CalibrationPoints.Where(point => point.X != x).ToList();
            points.Add(new PointF(x, y));
            _calibration.CalibrationPoints = points.OrderBy(point => point.X).ToList();
        }

        private bool CheckTemperature(out double temperature)
        {
            // The manual text is parsed without TryParse; acceptButton is enabled only after
            // temperatureTextBox_TextChanged has parsed it successfully.
            if (manualRadioButton.IsChecked == true)
                temperature = Convert.ToDouble(temperatureTextBox.Text);
            else
                temperature = _sampler.T;

            // A change of more than 0.5 °C needs confirmation: a stored 25.0 with 25.6 prompts,
            // and 25.4 does not. Cancelling refuses the new point.
            if (Math.Abs(_calibration.CalibrationTemperature - temperature) > 0.5)
            {
                return MessageBox.Show("The current calibration temperature differs more than 0.5 °C from the stored temperature. " + "Are you sure you want to replace the calibration temperature?",
                                                                     "Confirm temperature",
                                                                     MessageBoxButton.OKCancel,
                                                                     MessageBoxImage.Exclamation) == MessageBoxResult.OK;
            }
            return true;
        }

        private void UpdateMeasurementLabels()
        {
            // This runs later on the dispatcher, so the sampler may already have been cleared by
            // OnClosed.
            if (_sampler != null)
            {
                if (double.IsNaN(_sampler.Ph))
                    pHLabel.Content = "-";
                else
                    pHLabel.Content = string.Format("{0:0.000}", _sampler.Ph);

                if (double.IsNaN(_sampler.DpHdt))
                    dpHdtLabel.Content = "-";
                else
                    dpHdtLabel.Content = string.Format("{0:0.000}", _sampler.DpHdt);

                eLabel.Content = string.Format("{0:0.000}", _sampler.E);
                dEdtLabel.Content = string.Format("{0:0.000}", _sampler.DEdt);

                // An indeterminate (null) radio state is treated as measured. In manual mode the
                // temperature labels are left as manualRadioButton_Checked cleared them.
                if (measuredRadioButton.IsChecked ?? true)
                {
                    tLabel.Content = string.Format("{0:0.00}", _sampler.T);
                    dTdtLabel.Content = string.Format("{0:0.00}", _sampler.DTdt);
                }
            }
        }
        #endregion

        #region
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (_dirty)
            {
                // Warns only for unsaved edits when the window is not closing with DialogResult
                // true; choosing Cancel keeps it open.
                if (DialogResult != true && (MessageBox.Show("Your changes to the calibration will not be saved.", "Please confirm",
                                             MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel))
                {
                    e.Cancel = true;
                }
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops and disposes the sampler, which lets it call PostCalibrate on the module.
            if (_sampler != null)
            {
                _sampler.StopSampling();
                _sampler.Dispose();
                _sampler = null;
            }

            base.OnClosed(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sampling starts here rather than in the constructor, so PxSampled updates begin only
            // once the labels exist on screen.
            _sampler.StartSampling();
        }

        private void singleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Writes the input mode straight to the hardware; it is not part of the calibration
            // data and is not undone by cancelling.
            if (_hpx1000 != null) _hpx1000.PX1000.Mode = ModepX1000.pH;
        }

        private void differentialRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (_hpx1000 != null) _hpx1000.PX1000.Mode = ModepX1000.pX;
        }

        private void temperatureTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            double temperature;
            // A null Style marks a field as valid. acceptButton is enabled only when both the
            // temperature and the known pH are valid.
            if (double.TryParse(temperatureTextBox.Text, out temperature))
            {
                temperatureTextBox.Style = null;
                if (knownpHComboBox.Style == null)
                    acceptButton.IsEnabled = true;
            }
            else
            {
                temperatureTextBox.Style = (Style)Resources["InvalidContent"];
                acceptButton.IsEnabled = false;
            }
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            // The limit is checked before AddOrReplace, so at 10 points even a pH that would
            // replace an existing point is refused.
            if (_calibration.CalibrationPoints.Count >= 10)
            {
                MessageBox.Show("A maximum of 10 calibration points can be stored. Please remove a calibration point before adding a new one.",
                                "Maximum reached", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            double temperature;
            if (CheckTemperature(out temperature))
            {
                // The known pH is taken from the combo text and E from the sampler's latest
                // reading, so the voltage captured is the one from the most recent 500 ms sample.
                float pH = Convert.ToSingle(knownpHComboBox.Text);
           
                float E = Convert.ToSingle(_sampler.E);

                // The accepted temperature replaces the calibration temperature for the whole set,
                // not just for this point.
                _calibration.CalibrationTemperature = temperature;
                AddOrReplace(pH, E);
                UpdateDatagrid();
                UpdateCalibrationLabels();
                UpdateNPlot();

                _dirty = true;
                _lastpH = pH;
            }
        }

        private void Sampler_PxSampled(object sender, EventArgs e)
        {
            // PxSampled is raised on a timer thread, so the label update is queued to the UI
            // thread asynchronously.
            Dispatcher.BeginInvoke(new Action(UpdateMeasurementLabels));
        }

        private void manualRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Clears the measured temperature readouts, which UpdateMeasurementLabels stops
            // refreshing in manual mode.
            tLabel.Content = dTdtLabel.Content = null;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void knownpHComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            double knownpH;
            if (double.TryParse(knownpHComboBox.Text, out knownpH))
            {
                knownpHComboBox.Style = null;
                if (temperatureTextBox.Style == null)
                    acceptButton.IsEnabled = true;
            }
            else
            {
                knownpHComboBox.Style = (Style)Resources["InvalidContent"];
                acceptButton.IsEnabled = false;
            }
        }

        private void knownpHComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (knownpHComboBox.SelectedIndex >= 0)
            {
                knownpHComboBox.Style = null;
                // acceptButton is checked for null because this handler can run before that field
                // is assigned.
                if (temperatureTextBox.Style == null && acceptButton != null)
                    acceptButton.IsEnabled = true;
            }
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedIndex >= 0)
            {
                // PointF is a value type, so the first point equal to the selected one is removed
                // from the list.
                _calibration.CalibrationPoints.Remove((PointF)dataGrid.SelectedItem);
                _calibration.IsDirty = true;
                UpdateDatagrid();
                UpdateCalibrationLabels();
                UpdateNPlot();

                _dirty = true;
            }
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            if (_calibration.CalibrationPoints.Count >= 10)
            {
                MessageBox.Show("A maximum of 10 calibration points can be stored. Please remove a calibration point before adding a new one.",
                                "Maximum reached", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A manually entered point goes through the same 10-point limit and same-pH
            // replacement as a measured one.
            var manualWindow = new PxCalibrationManualWindow(false, true, true)
            {
                Owner = this
            };
            if (manualWindow.ShowDialog() ?? false)
            {
                AddOrReplace(manualWindow.Ph, manualWindow.E);
                UpdateDatagrid();
                UpdateCalibrationLabels();
                UpdateNPlot();

                _dirty = true;
            }
        }

        private void reportButton_Click(object sender, RoutedEventArgs e)
        {
            new PxCalibrationReport(_calibration)
            {
                 Owner = this
            }.ShowDialog();
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            var manualWindow = new PxCalibrationManualWindow(true, false, false)
            {
                Owner = this
            };

            if (manualWindow.ShowDialog() ?? false)
            {
                // Only the calibration temperature is changed; the points are left untouched.
                _calibration.CalibrationTemperature = manualWindow.Temperature;
                UpdateCalibrationLabels();

                _dirty = true;
            }
        }

        private void removeAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Also resets the calibration temperature to 25.
            _calibration.CalibrationPoints.Clear();
            _calibration.IsDirty = true;
            _calibration.CalibrationTemperature = 25;

            UpdateDatagrid();
            UpdateCalibrationLabels();
            UpdateNPlot();

            _dirty = true;
        }
        #endregion

        #region Properties
        public bool MeasureTemperature
        {
            get
            {
                return measuredRadioButton.IsChecked ?? false;
            }
            set
            {
                // Ignored when measured temperature is unavailable (HPx modules), so manual mode
                // stays forced.
                if (measuredRadioButton.IsEnabled)
                {
                    measuredRadioButton.IsChecked = value;
                    manualRadioButton.IsChecked = !value;
                }
            }
        }

        public double InitialPh
        {
            get
            {
                return _lastpH;
            }
            set
            {
                _lastpH = value;
                // Shown with three decimals, for example 7 becomes "7.000".
                knownpHComboBox.Text = _lastpH.ToString("0.000");
            }
        }
        #endregion

        #region Public Methods
        public void WriteCalibrationData()
        {
            // Does nothing unless something changed. Afterwards _dirty is cleared, so a later
            // close does not warn.
            if (_dirty)
            {
                _px.pXCalibrationData.CalibrationTemperature = _calibration.CalibrationTemperature;
                // This assigns the clone's list object itself to the module's data, so both now
                // refer to the same list.
                _px.pXCalibrationData.CalibrationPoints = _calibration.CalibrationPoints;
                _px.pXCalibrationData.IsDirty = true;
                _px.WriteCalibrationData();

                _dirty = false;
            }
        }
        #endregion
    }
}
