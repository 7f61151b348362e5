/*
 * Provides two WPF value converters for the FRA editor's bindings and a property-grid type editor
 * that opens the FRA dialog. The editor opens the dialog only for values that
 * FraEditorViewModel.IsValidModel accepts. It owns the window by the main form when one exists and
 * writes changes back only when the dialog closes with true.
 */
using System.ComponentModel;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Drawing.Design;
using LanvaVan.Utils;
using static LanvaVan.Renteria.Fra2;
using System.Windows.Interop;

namespace LanvaVan.Shared.Editors.FraEditor
{
    [ValueConversion(typeof(int), typeof(bool))]
    class PlotIndexToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value 2 with parameter "2" gives true, and with parameter "1" gives false, so each
            // option bound with its own index is checked only for the matching value.
            return System.Convert.ToInt32(value) == System.Convert.ToInt32(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A checked option returns its index as the new source value. An unchecked one returns
            // DoNothing, so the index set by the newly checked option is not overwritten.
            if (System.Convert.ToBoolean(value))
                return System.Convert.ToInt32(parameter);
            else
                return System.Windows.Data.Binding.DoNothing;
        }
    }

    class WaveTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed to WaveType. If the cast fails, the value passes through
            // unchanged instead of breaking the binding.
            try
            {
                return (WaveType)value;
            }
            catch (InvalidCastException)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (WaveType)value;
            }
            catch (InvalidCastException)
            {
                return value;
            }
        }
    }

    /// <summary>
    /// <see cref="UITypeEditor"/> für die Fra-Funktion
    /// </summary>
    class FraUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gibt den Stil des Editors zurück
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Ruft den Editor auf.
        /// </summary>
        /// <param name="context">Der Kontext</param>
        /// <param name="provider">Serviceprovider</param>
        /// <param name="value">Der zu bearbeitende Wert.</param>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var levels = value as Utils.Sequencer.IExecCommand;
            // The value is cast to IExecCommand, which may yield null. Any value IsValidModel
            // rejects is returned untouched.
            if (FraEditorViewModel.IsValidModel(levels))
            {
                var viewModel = new FraEditorViewModel(levels);
                var view = new FraEditor();
                view.DataContext = viewModel;

                var mainForm = EcoEnvironment.MainForm;
                // If there is no main form, the dialog still opens, but without an owner window.
                if (mainForm != null)
                {
                    var helper = new WindowInteropHelper(view);
                    helper.Owner = mainForm.Handle;
                }
                if (view.ShowDialog() == true)
                {
                    // Changes are written back only on OK, and the same reference is returned
                    // either way.
                    viewModel.Apply();
                }
            }
            return value;
        }
    }
}
