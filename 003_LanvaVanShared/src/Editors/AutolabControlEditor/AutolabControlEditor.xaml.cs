/*
 * A WPF dialog edits an AutolabControlViewModel supplied as its DataContext. Button clicks go to
 * the view model's Reset and RemoveFromSummary, and selecting the summary tab regenerates the
 * summary. The selected tab index is kept in a static field, so every instance shares it and
 * restores it when the tab control loads, unless the model contains errors, in which case the
 * summary tab opens instead. OK closes the dialog only when no element in the logical tree reports
 * a validation error.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    public partial class AutolabControlEditor : Window
    {
        /// <summary>
        /// Static, so the last chosen tab outlives the window; it is only written once the tab
        /// control has loaded, so selection changes during setup don't overwrite it.
        /// </summary>
        private static int _tabIndex;

        public AutolabControlEditor()
        {
            InitializeComponent();
        }

        private AutolabControlViewModel ViewModel => (AutolabControlViewModel)DataContext;

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!HasErrors(this))
                DialogResult = true;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            var keyString = ((Button)sender).Tag as string;
            // Tag holds semicolon-separated keys, e.g. "A;B" resets A then B; a missing or
            // non-string Tag does nothing.
            if (keyString != null)
                foreach (var key in keyString.Split(';'))
                    ViewModel.Reset(key);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl.IsLoaded)
                _tabIndex = tabControl.SelectedIndex;

            if (e.AddedItems.Contains(summaryTabItem))
                Dispatcher.BeginInvoke(new Action(() => ViewModel.GenerateSummary()), DispatcherPriority.DataBind);
        }

        private void SummaryButton_Click(object sender, RoutedEventArgs e)
        {
            var summaryItem = ((Button)sender).DataContext as AutolabControlViewModel.SummaryItem;
            if (summaryItem != null)
                ViewModel.RemoveFromSummary(summaryItem);
        }

        private void ComboBoxItem_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var comboBox = ItemsControl.ItemsControlFromItemContainer((ComboBoxItem)sender) as ComboBox;
            if (comboBox != null)
            {
                // Pushes the selection to the source on every click, including a click on the
                // already selected item, which would raise no selection change.
                var bindingExpression = comboBox.GetBindingExpression(Selector.SelectedItemProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
            }
        }

        private void tabControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ModelContainsErrors)
                summaryTabItem.IsSelected = true;
            else
            {
                var tabItem = (TabItem)tabControl.Items[_tabIndex];
                // A hidden tab is not restored, so the default selection stays.
                if (tabItem.IsVisible)
                    tabControl.SelectedIndex = _tabIndex;
            }               
        }

        private static bool HasErrors(DependencyObject element)
        {
            // Walks the logical tree depth-first, checking only DependencyObject children, and Any
            // stops at the first error found.
            return System.Windows.Controls.Validation.GetHasError(element) || LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Any(child => HasErrors(child));
        }
    }

    /// <summary>
    /// Shows an on/off value of the view models on a switch: On is checked.
    /// </summary>
    [ValueConversion(typeof(OnOff), typeof(bool))]
    internal class OnOffToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is OnOff && (OnOff)value == OnOff.On;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything but boolean true, including null, becomes Off.
            return true.Equals(value) ? OnOff.On : OnOff.Off;
        }
    }
}
