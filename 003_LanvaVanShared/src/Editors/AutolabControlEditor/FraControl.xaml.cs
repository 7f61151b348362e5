/*
 * Code-behind for a control that edits one module's Fra settings through a FraViewModel in its
 * DataContext, together with that view model. Each value property maps to a name such as
 * "FraFrequency". The base class puts the module display name and a dot in front of that name
 * before reading or writing it on the parent view model. The matching Changed property asks the
 * parent whether that same name has changed, and reset buttons list the names to restore in their
 * Tag.
 */
using LanvaVan.Renteria;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Interaction logic for FraControl.xaml
    /// </summary>
    public partial class FraControl : UserControl
    {
        public FraControl()
        {
            InitializeComponent();
        }

        private FraViewModel ViewModel
        {
            get
            {
                return (FraViewModel)DataContext;
            }
        }

        /// <summary>
        /// Each ';'-separated name in the Tag is reset in order. A Tag that is not a string skips
        /// the loop, and a sender that is not a Button throws on the cast.
        /// </summary>
        private void ResetButton_Click(object sender , RoutedEventArgs e)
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

    internal class FraViewModel : AutolabControlSubViewModel
    {
        public FraViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
            : base(module, parent)
        {
        }

        /// <summary>
        /// Display name from the module's properties object, not the module's own display name
        /// returned by ModuleName.
        /// </summary>
        public String FraModuleName
        {
            get
            {
                return _module.GetRenteriaModuleProperties().GetDisplayName();
            }
        }

        public OnOff FraDsg
        {
            get
            {
                return GetValue<OnOff>("FraDsg");
            }
            set
            {
                SetValue("FraDsg", value);
            }
        }

        public Boolean FraDsgChanged
        {
            get
            {
                return IsChanged("FraDsg");
            }
        }

        #region FraFrequency
        public Double FraFrequency
        {
            get
            {
                return GetValue<Double>("FraFrequency");
            }
            set
            {
                SetValue("FraFrequency", value);
            }
        }

        public Boolean FraFrequencyChanged
        {
            get
            {
                return IsChanged("FraFrequency");
            }
        }
        #endregion

        #region FraAmplitude
        public Double FraAmplitude
        {
            get
            {
                return GetValue<Double>("FraAmplitude");
            }
            set
            {
                SetValue("FraAmplitude", value);
            }
        }

        public Boolean FraAmplitudeChanged
        {
            get
            {
                return IsChanged("FraAmplitude");
            }
        }
        #endregion

        /// <summary>
        /// True only when the module is an HIA, so the 50 Ohm input setting is offered just for
        /// that module type.
        /// </summary>
        public Boolean FraInput50OhmSupported
        {
            get
            {
                return (_module is HIA);
            }
        }


        public OnOff FraInput50Ohm
        {
            get
            {
                return GetValue<OnOff>("FraInput50Ohm");
            }
            set
            {
                SetValue("FraInput50Ohm", value);
            }
        }

        public Boolean FraInput50OhmChanged
        {
            get
            {
                return IsChanged("FraInput50Ohm");
            }
        }
    }
}
