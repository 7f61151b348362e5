/*
 * Code-behind for the control whose DataContext is a PXViewModel; its only logic resets, through
 * that view model, the properties named in a reset button's ';'-separated Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Interaction logic for PXControl.xaml
    /// </summary>
    public partial class PXControl : UserControl
    {
        public PXControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the DataContext on each access, so any other type throws InvalidCastException.
        /// </summary>
        private PXViewModel ViewModel
        {
            get
            {
                return (PXViewModel)DataContext;
            }
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // get properties for reset
            var propertyNames = ((Button)sender).Tag as string;
            if (propertyNames != null)
            {
                // and now reset all of them
                foreach (var propertyName in propertyNames.Split(';'))
                {
                    ViewModel.Reset(propertyName);
                }
            }
        }
    }
}
