/*
 * Code-behind for a control that edits one module's settings through a BAViewModel held in its
 * DataContext, together with that view model. The control's only logic resets the properties named
 * in a reset button's Tag. The view model turns each property into a GetValue, SetValue, IsChanged
 * or GetValueLimits call on the base class, which puts the module display name and a dot in front
 * of the name and passes it to the shared parent view model. The two-choice enums ElectrodeControl
 * and Mode stay private and are shown as pairs of booleans suited to radio buttons.
 */
using LanvaVan.Renteria;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Interaction logic for BAControl.xaml
    /// </summary>
    public partial class BAControl : UserControl
    {
        public BAControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the DataContext on every access, so a DataContext of another type throws
        /// InvalidCastException, and a null one makes the later Reset call throw
        /// NullReferenceException.
        /// </summary>
        private BAViewModel ViewModel
        {
            get
            {
                return (BAViewModel)DataContext;
            }
        }

        /// <summary>
        /// The Tag holds property names separated by ';', so "Cell;CurrentRange" resets Cell and
        /// then CurrentRange, and Reset adds the module prefix to each name. A Tag that is not a
        /// string gives null and resets nothing. A sender that is not a Button throws on the cast.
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

    internal class BAViewModel : AutolabControlSubViewModel
    {
        public BAViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
            : base(module, parent)
        {
        }

        /// <summary>
        /// Display name taken from the module's properties object, unlike the inherited ModuleName,
        /// which is the display name of the module itself.
        /// </summary>
        public String ModuleTypeName
        {
            get
            {
                return _module.GetRenteriaModuleProperties().GetDisplayName();
            }
        }

        public OnOff Cell
        {
            get
            {
                return GetValue<OnOff>("Cell");
            }
            set
            {
                SetValue("Cell", value);
            }
        }

        public Boolean CellChanged
        {
            get
            {
                return IsChanged("Cell");
            }
        }

        #region CurrentRange
        public Utils.CurrentRange CurrentRange
        {
            get
            {
                return GetValue<Utils.CurrentRange>("CurrentRange");
            }
            set
            {
                SetValue("CurrentRange", value);
            }
        }

        /// <summary>
        /// Get possible values for the CurrentRange
        /// </summary>
        public IEnumerable<Utils.CurrentRange> CurrentRangeValues
        {
            get
            {
                // Returns the supported values from the limits the parent reports for this
                // module's CurrentRange.
                return GetValueLimits<Utils.CurrentRange>("CurrentRange").SupportedValuesT;
            }
        }

        public Boolean CurrentRangeChanged
        {
            get
            {
                return IsChanged("CurrentRange");
            }
        }
        #endregion

        #region ElectrodeControl
        private BAEnable ElectrodeControl
        {
            get
            {
                return GetValue<BAEnable>("ElectrodeControl");
            }
            set
            {
                SetValue("ElectrodeControl", value);
            }
        }

        /// <summary>
        /// True when ElectrodeControl is Disable. The setter writes only on true, so a cleared
        /// radio button that sends false changes nothing, and the newly checked partner writes its
        /// own value instead.
        /// </summary>
        public Boolean Independent
        {
            get
            {
                return ElectrodeControl == BAEnable.Disable;
            }
            set
            {
                if (value)
                {
                    ElectrodeControl = BAEnable.Disable;
                }
            }
        }

        /// <summary>
        /// Counterpart of Independent for BAEnable.Enable, with the same rule that only true is
        /// written.
        /// </summary>
        public Boolean LinkedToWE1
        {
            get
            {
                return ElectrodeControl == BAEnable.Enable;
            }
            set
            {
                if (value)
                {
                    ElectrodeControl = BAEnable.Enable;
                }
            }
        }

        public Boolean ElectrodeControlChanged
        {
            get
            {
                return IsChanged("ElectrodeControl");
            }
        }
        #endregion

        #region Mode
        /// <summary>
        /// Mode and Potential are offered only when the module is an HBAModule; other module types
        /// report false here and in PotentialSupported.
        /// </summary>
        public Boolean ModeSupported
        {
            get
            {
                return (_module is HBAModule);
            }
        }

        private BAMode Mode
        {
            get
            {
                return GetValue<BAMode>("Mode");
            }
            set
            {
                SetValue("Mode", value);
            }
        }

        public Boolean Bipot
        {
            get
            {
                return Mode == BAMode.Bipot;
            }
            set
            {
                if (value)
                {
                    Mode = BAMode.Bipot;
                }
            }
        }

        public Boolean ScanningBipot
        {
            get
            {
                return Mode == BAMode.Bipot;
            }
            set
            {
                if (value)
                {
                    Mode = BAMode.Bipot;
                }
            }
        }

        public Boolean ModeChanged
        {
            get
            {
                return IsChanged("Mode");
            }
        }
        #endregion

        #region Potential
        public Boolean PotentialSupported
        {
            get
            {
                return _module is HBAModule;
            }
        }

        public Double Potential
        {
            get
            {
                return GetValue<Double>("Potential");
            }
            set
            {
                SetValue("Potential", value);
            }
        }

        public Boolean PotentialChanged
        {
            get
            {
                return IsChanged("Potential");
            }
        }
        #endregion
    }
}
