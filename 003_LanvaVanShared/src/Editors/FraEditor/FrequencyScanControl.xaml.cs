/*
 * Code-behind for a user control that loads its XAML layout and exposes the visibility of its
 * rmsTopCheckBox element as a property.
 */
using System.Windows;
using System.Windows.Controls;


namespace LanvaVan.Shared.Editors.FraEditor
{
    /// <summary>
    /// Interaction logic for FrequencyScanControl.xaml
    /// </summary>
    public partial class FrequencyScanControl : UserControl
    {
        public FrequencyScanControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores no value itself and reads and writes the element directly, so InitializeComponent
        /// must have run first.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Visibility RmsTopVisibility
        {
            get { return rmsTopCheckBox.Visibility; }
            set { rmsTopCheckBox.Visibility = value; }
        }
    }
}
