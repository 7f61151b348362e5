/*
 * Code-behind for a control that edits one module's Purge, Stirrer and NewDrop settings through an
 * MdeViewModel in its DataContext, together with that view model. Every property is a thin
 * pass-through: the base class puts the module display name and a dot in front of the name and
 * forwards it to the parent view model. The parent's property-change events come back through the
 * base class with that prefix removed.
 */
using LanvaVan.Renteria;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Interaction logic for MdeControl.xaml
    /// </summary>
    public partial class MdeControl : UserControl
    {
        public MdeControl()
        {
            InitializeComponent();
        }

        private MdeViewModel ViewModel
        {
            get
            {
                return (MdeViewModel)DataContext;
            }
        }

        /// <summary>
        /// Resets each ';'-separated name from the Tag, so "Purge;Stirrer" resets both; a Tag that
        /// is not a string resets nothing.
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

    internal class MdeViewModel : AutolabControlSubViewModel
    {
        public MdeViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
            : base(module, parent)
        {
        }

        #region specific
        public OnOff Purge
        {
            get
            {
                return GetValue<OnOff>("Purge");
            }
            set
            {
                SetValue("Purge", value);
            }
        }

        public Boolean PurgeChanged
        {
            get
            {
                return IsChanged("Purge");
            }
        }

        public OnOff Stirrer
        {
            get
            {
                return GetValue<OnOff>("Stirrer");
            }
            set
            {
                SetValue("Stirrer", value);
            }
        }

        public Boolean StirrerChanged
        {
            get
            {
                return IsChanged("Stirrer");
            }
        }

        /// <summary>
        /// Held as an Int32 rather than OnOff, but read from and written to the parent in the same
        /// way as the other settings.
        /// </summary>
        public Int32 NewDrop
        {
            get
            {
                return GetValue<Int32>("NewDrop");
            }
            set
            {
                SetValue("NewDrop", value);
            }
        }

        public Boolean NewDropChanged
        {
            get
            {
                return IsChanged("NewDrop");
            }
        }
        #endregion
    }
}
