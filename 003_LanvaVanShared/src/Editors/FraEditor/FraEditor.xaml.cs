/*
 * Code-behind for a WPF editor dialog that offers an undo popup for tagged fields, keeps a running
 * duration estimate and checks validation before closing. Tagged text boxes and radio buttons open
 * a popup when the user edits them, and its undo button asks the view model to revert the setting
 * named by the control's Tag. After the window loads, a background thread recalculates the
 * estimated duration every 500 ms until the window closes. OK sets DialogResult only when no
 * element in the logical tree reports a validation error. The file also opens an add-range dialog
 * filled from the view model, rebuilds the summary when its tab is selected, supplies grid-cell
 * tooltips and replaces the grid's own sorting with view-model frequency sorting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvaVan.Shared.Editors.FraEditor
{
    /// <summary>
    /// Interaction logic for FraEditor.xaml
    /// </summary>
    public partial class FraEditor
    {
        /// <summary>
        /// Loop flag for the duration thread. It is set on Loaded and cleared on Closed, and the
        /// loop ends after its current sleep.
        /// </summary>
        private bool _running;

        public FraEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext, so it throws if the DataContext has a different type and returns null
        /// if none is set.
        /// </summary>
        private FraEditorViewModel ViewModel { get { return (FraEditorViewModel)DataContext; } }

        #region Popup

        /// <summary>
        /// Handlers are attached here, after the logical tree exists. Only tagged TextBox and
        /// RadioButton elements get a handler, and other tagged elements are ignored.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            foreach (var element in FindTaggedElements(this))
            {
                var textBox = element as TextBox;
                if (textBox != null) textBox.TextChanged += TaggedTextBox_TextChanged;
                var radioButton = element as RadioButton;
                if (radioButton != null) radioButton.Checked += TaggedRadioButton_Checked;
            }
            base.OnInitialized(e);
        }

        /// <summary>
        /// Depth-first walk of the logical tree that yields each element whose Tag is a string,
        /// parent before children. Children that are not FrameworkElements are skipped.
        /// </summary>
        static IEnumerable<FrameworkElement> FindTaggedElements(FrameworkElement element)
        {
            if (element.Tag is string) yield return element;
            foreach (var frameworkElement in LogicalTreeHelper.GetChildren(element).OfType<FrameworkElement>())
            {
                foreach (var taggedElement in FindTaggedElements(frameworkElement))
                {
                    yield return taggedElement;
                }
            }
        }

        private void TaggedTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ManualChanges is cleared once the popup opens, so later edits don't reopen it until
            // undo sets it back. IsLoaded ignores values set while the window is loading.
            if (IsLoaded && ViewModel.ManualChanges)
            {
                var textBox = (TextBox)e.Source;
                popup.PlacementTarget = textBox;
                // A negative offset places the popup above the control.
                popup.VerticalOffset = -40.0;
                popup.IsOpen = true;
                ViewModel.ManualChanges = false;
            }
        }

        private void TaggedRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && ViewModel.ManualChanges)
            {
                var radioButton = (RadioButton)e.Source;
                popup.PlacementTarget = radioButton;
                popup.VerticalOffset = -41.0;
                popup.IsOpen = true;
                ViewModel.ManualChanges = false;
            }
        }

        private void undoButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag of the control the popup points at names the setting the view model should
            // revert.
            var tag = ((FrameworkElement)popup.PlacementTarget).Tag as string;
            if (ViewModel != null && tag != null) ViewModel.Undo(tag);
            ViewModel.ManualChanges = true;
            popup.IsOpen = false;
        }

        #endregion Popup

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _running = true;
            // The UI thread's cultures are copied so formatting inside the calculation matches the
            // window. The view model is passed as the start argument, so the thread never reads
            // DataContext itself.
            new Thread(new ParameterizedThreadStart(UpdateEstimatedDuration)) { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture, Priority = ThreadPriority.BelowNormal }.Start(ViewModel);
        }

        private void UpdateEstimatedDuration(object context)
        {
            while (_running)
            {
                // The sleep comes before each calculation, so the first estimate arrives about
                // half a second after load.
                Thread.Sleep(500);
                ((FraEditorViewModel)context).CalculateEstimatedDuration();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _running = false;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!HasErrors(this))
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// True if this element or any logical descendant has a validation error. Any stops at the
        /// first one found.
        /// </summary>
        static bool HasErrors(DependencyObject element)
        {
            return System.Windows.Controls.Validation.GetHasError(element) || LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Any(child => HasErrors(child));
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Contains(summaryTabItem))
            {
                // Queued at DataBind priority, so the summary is generated after the tab switch is
                // processed rather than inside the selection event.
                this.Dispatcher.BeginInvoke(new Action(() => ViewModel.GenerateSummary()), System.Windows.Threading.DispatcherPriority.DataBind);
                frequencyColumn.SortDirection = null; // don't keep sorting when switching tabs
            }
        }

        private void addRangeButton_Click(object sender, RoutedEventArgs e)
        {
            var addRangeDialog = new AddRangeDialog
            {
                FirstFrequency = ViewModel.FirstFrequency,
                LastFrequency = ViewModel.LastFrequency,
                NumberOfFrequencies = ViewModel.NumberOfFrequencies,
                RangeType = ViewModel.RangeType,
                Amplitude = ViewModel.Amplitude,
                AmplitudeUnit = ViewModel.AmplitudeUnit,
                AmplitudeRms = ViewModel.AmplitudeRms,
                WaveType = ViewModel.WaveType,
                Owner = this
            };

            if (addRangeDialog.ShowDialog() == true)
            {
                // The integration limits come from the view model, not from the dialog.
                ViewModel.AddRange(addRangeDialog.FirstFrequency, addRangeDialog.LastFrequency, addRangeDialog.NumberOfFrequencies, addRangeDialog.RangeType, addRangeDialog.Amplitude, addRangeDialog.WaveType, ViewModel.MaxIntegrationTime, ViewModel.MinIntegrationCycles);
                frequencyColumn.SortDirection = null;
            }
        }

        private void Window_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            // Select-all happens only when focus arrives with the left button up. During a click,
            // the caret placement is left alone.
            if (textBox != null && Mouse.LeftButton == MouseButtonState.Released) textBox.SelectAll();
        }

        private void DataGridCell_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The handler sits on the Border in the cell template, so its TemplatedParent is the
            // cell and the cell's DataContext is the row.
            var border = (Border)sender;
            var cell = (DataGridCell)border.TemplatedParent;
            var row = (DataRowView)cell.DataContext;

            if (cell.Column == frequencyColumn)
            {
                var tip = ViewModel.GetFrequencyToolTip(row);
                if (string.IsNullOrEmpty(tip))
                {
                    // Marking the event handled suppresses an empty tooltip. Columns other than
                    // frequency and amplitude never show one.
                    e.Handled = true;
                    return;
                }
                border.ToolTip = tip;
            }
            else if (cell.Column == amplitudeColumn)
            {
                border.ToolTip = ViewModel.GetAmplitudeToolTip(row);
            }
            else
            {
                e.Handled = true;
            }
        }

        private void summaryGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Ascending is 0, so both null and Ascending lead to Descending, and Descending leads
            // to Ascending. For example: null becomes Descending, then Ascending, then Descending.
            if ((e.Column.SortDirection ?? 0) == 0)
            {
                ViewModel.SortOnFrequency(false);
                e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
            {
                ViewModel.SortOnFrequency(true);
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            // Handling the event stops the DataGrid's own sort, so row order comes only from the
            // view model.
            e.Handled = true;
        }
    }
}
