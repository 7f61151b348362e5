/*
 * Code-behind for a control that edits one module's Status through an EqcmViewModel in its
 * DataContext, together with that view model, whose Status reads and writes the parent view model
 * under the module's prefixed name.
 */
using LanvaVan.Renteria;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Interaction logic for EqcmControl.xaml
    /// </summary>
    public partial class EqcmControl : UserControl
    {
        public EqcmControl()
        {
            InitializeComponent();
        }

        private EqcmViewModel ViewModel
        {
            get
            {
                return (EqcmViewModel)DataContext;
            }
        }

        /// <summary>
        /// Splits the button's Tag on ';' and resets each named property; a Tag that is not a
        /// string resets nothing.
        /// </summary>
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

    internal class EqcmViewModel : AutolabControlSubViewModel
    {
        public EqcmViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
            : base(module, parent)
        {
        }

        #region specific
        public OnOff Status
        {
            get
            {
                return GetValue<OnOff>("Status");
            }
            set
            {
                SetValue("Status", value);
            }
        }

        /// <summary>
        /// Forwards to the parent's IsChanged under the module's prefixed Status name.
        /// </summary>
        public Boolean StatusChanged
        {
            get
            {
                return IsChanged("Status");
            }
        }

        #endregion
    }
}
