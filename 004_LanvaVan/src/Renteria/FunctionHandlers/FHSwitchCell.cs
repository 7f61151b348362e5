using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Class representing a switch cell command. When this command is executed, the cell of the
    /// main electrochemical interface is switched on or off, as given by the "CellState" parameter.
    /// </summary>
    [Serializable]
    [MainParameter("CellState")]
    public class FHSwitchCell : FHGetSetValues
    {
        /// <summary>
        /// Hardware-side value named "Cell" on the current HEI. It is null while no HEI is
        /// assigned, so every use of it must check for null.
        /// </summary>
        private GetSetValue<OnOff> _getSetValueCellOnOff;

        private HEI _hEI;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FHSwitchCell()
        {
            Name = "FHSwitchCell";
            ViewDataID = "FHSwitchCell";
            // The parameter defaults to Off. Its name comes from ParameterNames.CellState
            // ("OnOff"), and OnDeserialization looks it up again by that name.
            var cmdOnOff = new CommandParameter(ParameterNames.CellState, "CellState", new ParameterObject<OnOff>(OnOff.Off), IParameterDirection.In);
            SubscribeToCommandParameter(cmdOnOff);
            CommandParameters13.Add(cmdOnOff);
            CommandParameters13.SetParent(this);

            // the following line must come after the above initialization of CommandParameters
            HEI = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
        }

        /// <summary>
        /// Deserialization does not restore event subscriptions, so OnDeserialization calls this
        /// again to re-attach the handler.
        /// </summary>
        private void SubscribeToCommandParameter(ICommandParameter cellState)
        {
            cellState.ValueChanged += CellState_ValueChanged;
        }

        /// <summary>
        /// Initializes a new instance of FHSwitchCell
        /// </summary>
        public FHSwitchCell(OnOff cellState)
            : this()
        {
            CellState = cellState;
        }

        /// <summary>
        /// This undoes AddHEI in reverse order: unsubscribe, remove from GetSetValues, then clear
        /// the field. Without the unsubscribe, a replaced interface would keep overwriting the cell
        /// state.
        /// </summary>
        private void RemoveHEI(HEI ei)
        {
            _getSetValueCellOnOff.EmbValueChanged -= _getSetValueCellOnOff_EmbValueChanged;
            GetSetValues.Remove(_getSetValueCellOnOff);
            _getSetValueCellOnOff = null;
        }

        private void AddHEI(HEI ei)
        {
            // The descriptor creates the value under this name on the given interface.
            string valueName = "Cell";
            _getSetValueCellOnOff = GetSetValueDescriptor.CreateGetSetValue<OnOff>(ei, valueName);
            GetSetValues.Add(_getSetValueCellOnOff);
            _getSetValueCellOnOff.EmbValueChanged += _getSetValueCellOnOff_EmbValueChanged;
        }

        /// <summary>
        /// Changes on the hardware side are copied into the command parameter. This keeps the
        /// stored setting in step with the instrument.
        /// </summary>
        private void _getSetValueCellOnOff_EmbValueChanged(object sender, ValueChangeEventArgs<EmbValue> e)
        {
            // Setting the parameter raises CellState_ValueChanged, which writes the same state
            // back to the get/set value.
            CommandParameters13[0].Value = _getSetValueCellOnOff.ValueT;
        }

        private void CellState_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            SyncGetSetValueWithCommandparameter();
        }

        /// <summary>
        /// This pushes the parameter value to the hardware-side value. It does nothing while no HEI
        /// is assigned.
        /// </summary>
        private void SyncGetSetValueWithCommandparameter()
        {
            var state = (OnOff)CommandParameters13[0].Value;
            if (_getSetValueCellOnOff != null) _getSetValueCellOnOff.ValueT = state;
        }

        /// <summary>
        /// The Electrochemical Interface the function is assigned to.
        /// </summary>
        public HEI HEI
        {
            get
            {
                return _hEI;
            }

            set
            {
                // Assigning the same interface again returns early, so no duplicate get/set value
                // or event subscription is created.
                if (Equals(_hEI, value)) return;
                if (_hEI != null) RemoveHEI(_hEI);
                _hEI = value;
                if (_hEI != null) AddHEI(_hEI);
                // After a new interface is attached, its value takes the currently stored state.
                // On null, this call does nothing.
                SyncGetSetValueWithCommandparameter();
            }
        }

        /// <summary>
        /// Create the resources needed to execute this function handler.
        /// </summary>
        /// <param name="fcl">The function call layer used to create resources.</param>
        protected override void CreateSubComponents(Apk.FunctionCallLayer fcl)
        {
            // The embedded object is created before the base class creates its own sub-components.
            // This will throw if HEI is null.
            HEI.CreateOrAddRefEmbObject(fcl);
            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// Release all resources needed to execute this function handler.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            // The connection is released before the base class releases its own resources.
            HEI.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// Specifies whether the Cell should be ON or OFF.
        /// </summary>
        [Description("Specifies whether cell should be on or off")]
        [Category("Parameters")]
        public OnOff CellState
        {
            get
            {
                // Index 0 is the only parameter this command adds. It always holds an OnOff.
                return (OnOff)CommandParameters13[0].Value;
            }

            set
            {
                CommandParameters13[0].Value = value;
            }
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimFHSwitchCell(this);
        }

        public override void OnDeserialization(object sender)
        {
            var onOffParam = CommandParameters13[ParameterNames.CellState];
            SubscribeToCommandParameter(onOffParam);

            // This assumes _getSetValueCellOnOff was restored by deserialization. If it is null,
            // no handler is attached.
            if (_getSetValueCellOnOff != null) _getSetValueCellOnOff.EmbValueChanged += _getSetValueCellOnOff_EmbValueChanged;

            // Handlers are attached before the base class completes deserialization.
            base.OnDeserialization(sender);
        }

        /// <summary>
        /// Class storing the parameter indices.
        /// </summary>
        private class ParameterIndices
        {
            /// <summary>
            /// Index of the CellState parameter.
            /// </summary>
            public const int Index_OnOff = 0;
        }

        /// <summary>
        /// Names of the command parameters
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Specifies whether Cell should be On or Off
            /// </summary>
            public const string CellState = "OnOff";
        }
    }
}
