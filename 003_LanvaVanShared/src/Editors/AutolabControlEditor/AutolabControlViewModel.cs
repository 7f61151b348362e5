using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using LanvaVan.Renteria;
using LanvaVan.Renteria.External;
using static LanvaVan.Renteria.F20;
using static LanvaVan.Renteria.I20;
using static LanvaVan.Renteria.ECD;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// View model or the Autolab control editor.
    /// </summary>
    class AutolabControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The simulator which is used for the values of attributes of the Autolab modules.
        /// </summary>
        private readonly InstrumentSimulator _simulator;

        /// <summary>
        /// See HardwareControlViewModel.Model. Reference to the HardwareControlModel; used only for detecting errors.
        /// </summary>
        private readonly IList<GetSetValue> _model;

        /// <summary>
        /// Two-level dicionary which contains the actually changed values of the attributes of the Autolab modules.
        /// First level: Autolab module.
        /// Second level: value name, i.e. the name of the corresponding property.
        /// </summary>
        /// <remarks>
        /// See also HardwareControlEditorModel.Model and HardwareControlViewModel.Model.
        /// </remarks>
        private readonly Dictionary<HObjectBase, Dictionary<string, object>> _changes = new Dictionary<HObjectBase, Dictionary<string, object>>();

        /// <summary>
        /// Model values which were removed from the summary and are removed from the model on Apply.
        /// </summary>
        private readonly List<GetSetValue> _toRemove = new List<GetSetValue>();

        /// <summary>
        /// Nested PropertyID class for a dictionary lookup table of view model properties.
        /// See _propertyTable.
        /// </summary>
        private class PropertyID
        {
            /// <summary>
            /// Maps one view model property to one attribute (Name) of one module object (Target).
            /// Dependencies are view model property names whose notifications SetValue and Reset
            /// raise after the property's own, because their getters read this attribute. Mode, for
            /// example, lists ReferencePotentialEnabled and the offset limits. When no names are
            /// passed, the params array is empty.
            /// </summary>
            public PropertyID(HObjectBase target, string name, params string[] dependencies)
            {
                Target = target;
                Name = name;
                Dependencies = dependencies;
            }

            public HObjectBase Target { get; }

            public string Name { get; }

            public IEnumerable<string> Dependencies { get; }
        }

        
        /// <summary>
        /// Dictionary which maps the name of a view model property to
        /// - the corresponding attribute of a certain Autolab module
        /// - a list of view model properties whose property change notifications must be triggered as well
        /// </summary>
        private readonly Dictionary<string, PropertyID> _propertyTable = new Dictionary<string, PropertyID>();

        /// <summary>
        /// True if the model contains values which are not handled by this view model.
        /// </summary>
        public bool ModelContainsErrors { get; private set; }

        /// <summary>
        /// View model ctor.
        /// </summary>
        /// <param name="simulator">See _simulator.</param>
        /// <param name="model">See _model.</param>
        public AutolabControlViewModel(InstrumentSimulator simulator, IList<GetSetValue> model)
        {
            // _model is the shared list that Apply edits in place. _simulator supplies every value
            // that has no pending change.
            this._simulator = simulator;
            _model = model;

            // Initialize the _propertyTable.
            CreateHeiProperties(simulator.Instrument.ElectrochemicalInterface);
            CreateOffsetSetpointProperties(simulator.Instrument.ElectrochemicalInterface.HEISetpointControl.SetpointStatic);
            CreateDacProperties(simulator.Instrument.FindDac164());
            CreateExternalProperties(simulator.Instrument.FindModuleWithRole<HExternal>(ModuleRole.External));
            // BA, EQCM, FRA, MDE and pX1000 can occur several times, so their keys carry a
            // per-module prefix. The other modules use fixed keys.
            CreateBAProperties(simulator.Instrument.FindModulesWithRole(ModuleRole.BipotArray));
            CreateDioProperties(simulator.Instrument.FindDio());
            CreateEcdProperties(simulator.Instrument.FindModuleWithRole<HECD>(ModuleRole.ECD));
            CreateEcnProperties(simulator.Instrument.FindModuleWithRole<HEcn>(ModuleRole.Setpoint));
            CreateEqcmProperties(simulator.Instrument.FindModulesWithRole(ModuleRole.Eqcm));
            CreateF20Properties(simulator.Instrument.FindModuleWithRole<HF20>(ModuleRole.Filter));
            CreateI20Properties(simulator.Instrument.FindModuleWithRole<HI20>(ModuleRole.Integrator));
            CreateFraProperties(simulator.Instrument.FindModulesWithRole(ModuleRole.Fra));
            CreateMdeProperties(simulator.Instrument.FindModulesWithRole(ModuleRole.Mde));
            CreateMuxProperties(simulator.Instrument.FindModuleWithRole<HMux>(ModuleRole.Mux));
            CreatePowerPstatProperties(simulator.Instrument.FindModuleWithRole<HPowerPStat>(ModuleRole.Booster));
            // Of the modules with the Pxi role, only HpX1000 instances get entries.
            CreatePx1000Properties(simulator.Instrument.FindModulesWithRole(ModuleRole.pX1000).OfType<HpX1000>());

            // Collect initial values from the model.
            foreach (GetSetValue gsv in model)
            {
                // A model value is handled only if some table entry has the same target object and
                // attribute name. Unhandled values stay in the model untouched, set
                // ModelContainsErrors and appear in red in the summary.
                if (_propertyTable.Values.Any(property => property.Target == gsv.Target && property.Name == gsv.Name))
                {
                    // Seeding _changes from the model makes existing model values show as pending
                    // changes, and makes Apply keep them. The lookup of _changes[gsv.Target]
                    // cannot miss. The Any test only passes for targets whose Create method
                    // already added their inner dictionary.
                    _changes[gsv.Target][gsv.Name] = gsv.Value;
                }
                else
                {
                    // The model contains an error, probably due to changes accross several Autolab modules.
                    // Ignore the respective property, continue with the next one.
                    ModelContainsErrors = true;
                    continue;
                }
            }
        }

        #region PropertyTable initialization

        private void CreateHeiProperties(HEI hei)
        {
            if (hei != null)
            {
                _changes.Add(hei, new Dictionary<string, object>());
                _propertyTable.Add("Cell", new PropertyID(hei, "Cell"));
                // ReferencePotentialEnabled, OffsetMinimum and OffsetMaximum are computed from
                // Mode, so they must be re-raised when Mode changes.
                _propertyTable.Add("Mode", new PropertyID(hei, "Mode", "ReferencePotentialEnabled", "OffsetMinimum", "OffsetMaximum"));
                // These limits are computed from CurrentRange. PPIrCompensationValueMax reads this
                // HEI current range too, although its own setting belongs to the power module.
                _propertyTable.Add("CurrentRange", new PropertyID(hei, "CurrentRange", "IrCompensationValueMax", "OffsetMinimum", "OffsetMaximum", "PPIrCompensationValueMax"));
                _propertyTable.Add("Bandwidth", new PropertyID(hei, "Bandwidth"));
                _propertyTable.Add("ReferencePotential", new PropertyID(hei, "ReferencePotential"));

                // Optional attributes get a table entry only when the HEI descriptor supports
                // them. The *Supported properties test exactly this with ContainsKey.
                var gsvDescriptor = hei.GetGetSetValueDescriptor();
                if (gsvDescriptor.SupportsValue("IrCompensation"))
                    _propertyTable.Add("IrCompensation", new PropertyID(hei, "IrCompensation"));
                if (gsvDescriptor.SupportsValue("IrCompensationValue"))
                    _propertyTable.Add("IrCompensationValue", new PropertyID(hei, "IrCompensationValue", "IrCompensationChanged"));
                if (gsvDescriptor.SupportsValue("E_Dsg"))
                    _propertyTable.Add("FraInput", new PropertyID(hei, "E_Dsg"));
                if (gsvDescriptor.SupportsValue("E_Extern"))
                    _propertyTable.Add("ExternalInput", new PropertyID(hei, "E_Extern"));
                if (gsvDescriptor.SupportsValue("E_Scangen"))
                    _propertyTable.Add("ScangenInput", new PropertyID(hei, "E_Scangen"));
                if (gsvDescriptor.SupportsValue("OscillationProtection"))
                    _propertyTable.Add("OscillationProtection", new PropertyID(hei, "OscillationProtection"));
                if (gsvDescriptor.SupportsValue("InternalDummyCell"))
                    _propertyTable.Add("InternalDummyCell", new PropertyID(hei, "InternalDummyCell"));
                if (gsvDescriptor.SupportsValue("AdcFilters"))
                    _propertyTable.Add("AdcFilters", new PropertyID(hei, "AdcFilters"));
                if (gsvDescriptor.SupportsValue("SyncBit"))
                    _propertyTable.Add("SynchronizationLine", new PropertyID(hei, "SyncBit"));
                if (gsvDescriptor.SupportsValue("OperationMode"))
                    _propertyTable.Add("EcdOn", new PropertyID(hei, "OperationMode"));
                // F20FilterOn reads FI20Mode and F20FilterChanged covers it, so both are re-raised
                // with the radio states.
                if (gsvDescriptor.SupportsValue("FI20Mode"))
                    _propertyTable.Add("FI20Mode", new PropertyID(hei, "FI20Mode", "F20FilterOn", "F20Filter100ms", "F20Filter1s", "F20Filter5s", "F20FilterChanged"));
            }
        }

        private void CreateOffsetSetpointProperties(HEISetpoint setpoint)
        {
            if (setpoint != null)
            {
                _changes.Add(setpoint, new Dictionary<string, object>());
                // The Offset setting targets the static setpoint object, not the HEI, so that
                // object has its own _changes entry.
                _propertyTable.Add("Offset", new PropertyID(setpoint, "FutureSetpointContribution"));
            }
        }

        private void CreateDacProperties(HDac164 dac)
        {
            if (dac != null)
            {
                _changes.Add(dac, new Dictionary<string, object>());
                _propertyTable.Add("Dac3", new PropertyID(dac, "SetVoltage"));
            }
        }

        private void CreateExternalProperties(HExternal external)
        {
            if (external != null)
            {
                // Only the first external property is editable. ExternalProperty picks the same
                // one for the view.
                var externalProperty = external.ExternalProperties.FirstOrDefault();
                if (externalProperty != null)
                {
                    _changes.Add(externalProperty, new Dictionary<string, object>());
                    _propertyTable.Add("External", new PropertyID(externalProperty, "Value"));
                }
            }
        }

        private void CreateBAProperties(List<HRenteriaModuleBase> modules)
        {
            foreach (var module in modules)
            {
                _changes.Add(module, new Dictionary<string, object>());
                // The display name plus a dot is prepended to keep keys unique when there are
                // several modules. A display name of "B" gives "B.Cell", "B.CurrentRange" and so
                // on. The dependency names use the same prefix and are raised on this view model
                // with the dot. Modules of one role need distinct display names, or the second Add
                // throws.
                var moduleName = module.GetDisplayName() + ".";   // suffix (like "B") for unique property name

                _propertyTable.Add(moduleName + "Cell", new PropertyID(module, "Cell"));
                _propertyTable.Add(moduleName + "CurrentRange", new PropertyID(module, "CurrentRange"));
                _propertyTable.Add(moduleName + "ElectrodeControl", new PropertyID(module, "BAEnabled", moduleName + "Independent", moduleName + "LinkedToWE1"));

                // Note that BipotentiostatGalvanostat.Instance may or may not be a HBAModule.
                if (module is HBAModule)
                {
                    // Mode and Potential exist only for HBAModule instances. For other modules
                    // these keys are absent, so reads return default(T) and writes are ignored.
                    _propertyTable.Add(moduleName + "Mode", new PropertyID(module, "BaMode", moduleName + "Bipot", moduleName + "ScanningBipot"));
                    _propertyTable.Add(moduleName + "Potential", new PropertyID(module, "BaSetpoint"));
                }
            }
        }

        private void CreateDioProperties(HDio dio)
        {
            // Unlike the other Create methods, this one has no null check. dio must not be null,
            // because Dictionary.Add throws ArgumentNullException on a null key.
            _changes.Add(dio, new Dictionary<string, object>());
            // A DioSystat exposes only the P1.A Write attribute. Every other DIO gets direction
            // and write for ports A to C of P1 and P2. A direction change refreshes the port's
            // IsInput/IsOutput pair and its Changed flag. A write refreshes only the Changed flag.
            if (dio is HDioSystat)
            {
                _propertyTable.Add("Dio12AWrite", new PropertyID(dio, "P1.A:Write"));
            }
            else
            {
                _propertyTable.Add("Dio24P1ADirection", new PropertyID(dio, "P1.A:Direction", "Dio24P1AIsInput", "Dio24P1AIsOutput", "Dio24P1AChanged"));
                _propertyTable.Add("Dio24P1AWrite", new PropertyID(dio, "P1.A:Write", "Dio24P1AChanged"));
                _propertyTable.Add("Dio24P1BDirection", new PropertyID(dio, "P1.B:Direction", "Dio24P1BIsInput", "Dio24P1BIsOutput", "Dio24P1BChanged"));
                _propertyTable.Add("Dio24P1BWrite", new PropertyID(dio, "P1.B:Write", "Dio24P1BChanged"));
                _propertyTable.Add("Dio24P1CDirection", new PropertyID(dio, "P1.C:Direction", "Dio24P1CIsInput", "Dio24P1CIsOutput", "Dio24P1CChanged"));
                _propertyTable.Add("Dio24P1CWrite", new PropertyID(dio, "P1.C:Write", "Dio24P1CChanged"));
                _propertyTable.Add("Dio24P2ADirection", new PropertyID(dio, "P2.A:Direction", "Dio24P2AIsInput", "Dio24P2AIsOutput", "Dio24P2AChanged"));
                _propertyTable.Add("Dio24P2AWrite", new PropertyID(dio, "P2.A:Write", "Dio24P2AChanged"));
                _propertyTable.Add("Dio24P2BDirection", new PropertyID(dio, "P2.B:Direction", "Dio24P2BIsInput", "Dio24P2BIsOutput", "Dio24P2BChanged"));
                _propertyTable.Add("Dio24P2BWrite", new PropertyID(dio, "P2.B:Write", "Dio24P2BChanged"));
                _propertyTable.Add("Dio24P2CDirection", new PropertyID(dio, "P2.C:Direction", "Dio24P2CIsInput", "Dio24P2CIsOutput", "Dio24P2CChanged"));
                _propertyTable.Add("Dio24P2CWrite", new PropertyID(dio, "P2.C:Write", "Dio24P2CChanged"));
            }
        }

        private void CreateEcdProperties(HECD ecd)
        {
            if (ecd != null)
            {
                _changes.Add(ecd, new Dictionary<string, object>());
                // The filter time feeds the on flag and all three radio states. EcdFilterChanged
                // follows from the name "EcdFilter".
                _propertyTable.Add("EcdFilter", new PropertyID(ecd, "FilterTime", "EcdFilterOn", "EcdFilter100ms", "EcdFilter1s", "EcdFilter5s"));
                // Resolution and DAC value both feed EcdOffsetValue. Their names do not produce
                // EcdOffsetChanged by convention, so it is listed.
                _propertyTable.Add("EcdOffsetResolution", new PropertyID(ecd, "OffsetCurrentResolution", "EcdOffsetOn", "EcdOffsetValue", "EcdOffsetChanged"));
                _propertyTable.Add("EcdOffsetDac", new PropertyID(ecd, "OffsetCurrent", "EcdOffsetValue", "EcdOffsetChanged"));
            }
        }

        private void CreateEcnProperties(HEcn ecn)
        {
            if (ecn != null)
            {
                _changes.Add(ecn, new Dictionary<string, object>());
                _propertyTable.Add("EcnOffset", new PropertyID(ecn, "ReferenceVoltage"));
            }
        }

        private void CreateEqcmProperties(List<HRenteriaModuleBase> modules)
        {
            foreach (var module in modules)
            {
                _changes.Add(module, new Dictionary<string, object>());
                var moduleName = module.GetDisplayName() + "."; // to disambiguate
                _propertyTable.Add(moduleName + "Status", new PropertyID(module, "Active"));
            }
        }

        private void CreateF20Properties(HF20 f20)
        {
            if (f20 != null)
            {
                _changes.Add(f20, new Dictionary<string, object>());
                _propertyTable.Add("F20Filter", new PropertyID(f20, "FilterRCTime", "F20FilterOn", "F20Filter100ms", "F20Filter1s", "F20Filter5s"));
            }
        }

        private void CreateI20Properties(HI20 i20)
        {
            if (i20 != null)
            {
                _changes.Add(i20, new Dictionary<string, object>());
                _propertyTable.Add("IntegrationTime", new PropertyID(i20, "IntegrationTime"));
                _propertyTable.Add("DischargeIntegrator", new PropertyID(i20, "Discharge"));
                _propertyTable.Add("IntegratorDrift", new PropertyID(i20, "Drift"));    // mind that the display name of the i20 module is automatically appended
            }
        }

        private void CreateFraProperties(List<HRenteriaModuleBase> modules)
        {
            foreach (var module in modules)
            {
                _changes.Add(module, new Dictionary<string, object>());
                var moduleName = module.GetDisplayName() + ".";   // suffix (like "B") for unique property name
                _propertyTable.Add(moduleName + "FraDsg", new PropertyID(module, "Dsg"));
                _propertyTable.Add(moduleName + "FraAmplitude", new PropertyID(module, "Amplitude"));
                _propertyTable.Add(moduleName + "FraFrequency", new PropertyID(module, "Frequency"));

                // HFra30M has no input impedance adjustment
                if (module is HIA)
                    _propertyTable.Add(moduleName + "FraInput50Ohm", new PropertyID(module, "Input50Ohm"));
            }
        }

        private void CreateMdeProperties(List<HRenteriaModuleBase> modules)
        {
            foreach (var module in modules)
            {
                _changes.Add(module, new Dictionary<string, object>());
                var moduleName = module.GetDisplayName() + "."; // to disambiguate
                _propertyTable.Add(moduleName + "Purge", new PropertyID(module, "Purge"));
                _propertyTable.Add(moduleName + "Stirrer", new PropertyID(module, "Stirrer"));
                _propertyTable.Add(moduleName + "NewDrop", new PropertyID(module, "NewDrop"));
            }
        }
        
        private void CreateMuxProperties(HMux mux)
        {
            if (mux != null)
            {
                _changes.Add(mux, new Dictionary<string, object>());
                _propertyTable.Add("Channel", new PropertyID(mux, "Channel"));
            }
        }

        private void CreatePowerPstatProperties(HPowerPStat powerPstat)
        {
            if (powerPstat != null)
            {
                _changes.Add(powerPstat, new Dictionary<string, object>());
                _propertyTable.Add("PPToDac2", new PropertyID(powerPstat, "InputDac"));
                _propertyTable.Add("PPToDsg1", new PropertyID(powerPstat, "InputDsg1"));
                _propertyTable.Add("PPToDsg10", new PropertyID(powerPstat, "InputDsg10"));
                _propertyTable.Add("PPExtin10", new PropertyID(powerPstat, "InputExt10"));
                _propertyTable.Add("PPExtin1", new PropertyID(powerPstat, "InputExt1"));
                _propertyTable.Add("PPPowerSupplyUnit", new PropertyID(powerPstat, "PsuInLoop"));
                _propertyTable.Add("PPIrCompensation", new PropertyID(powerPstat, "IrCompensation"));
                _propertyTable.Add("PPIrCompensationValue", new PropertyID(powerPstat, "IrCompensationValue", "PPIrCompensationChanged"));
            }
        }

        private void CreatePx1000Properties(IEnumerable<HpX1000> pxs)
        {
            foreach (var px in pxs)
            {
                _changes.Add(px, new Dictionary<string, object>());
                var moduleName = px.GetDisplayName() + "."; // to disambiguate

                _propertyTable.Add(moduleName + "Mode", new PropertyID(px, "Mode", moduleName + "ModePh", moduleName + "ModePx"));
                _propertyTable.Add(moduleName + "CellSetup", new PropertyID(px, "Referenced", moduleName + "SeparateCellSetup", moduleName + "SameCellSetup"));
            }
        }
        #endregion

        /// <summary>
        /// Formatted name of the connected Autolab module.
        /// </summary>
        public string InstrumentName => _simulator.Instrument.ElectrochemicalInterface.MainModule.GetRenteriaModuleProperties().GetDisplayName();

        #region Public properties for the view model, i.e. the model for the view.

        /// <summary>
        /// Used for controlling whether the cell is turned on/off.
        /// </summary>
        public OnOff Cell
        {
            get { return GetValue<OnOff>("Cell"); }
            set { SetValue("Cell", value); }
        }

        /// <summary>
        /// The value of Cell has changed already, but has not been written to the device yet.
        /// </summary>
        public bool CellChanged => IsChanged("Cell");

        /// <summary>
        /// Operating mode of the instrument.
        /// </summary>
        public Mode Mode
        {
            get { return GetValue<Mode>("Mode"); }
            set { SetValue("Mode", value); }
        }

        /// <summary>
        /// The value of Mode has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ModeChanged => IsChanged("Mode");

        /// <summary>
        /// All values for the Mode property supported by the device.
        /// Used for populating the dropdown for the Mode property.
        /// </summary>
        public IEnumerable<Mode> ModeValues => GetValueLimits<Mode>("Mode").SupportedValuesT;

        /// <summary>
        /// Range for measuring the cell current
        /// </summary>
        public CurrentRange CurrentRange
        {
            get { return GetValue<CurrentRange>("CurrentRange"); }
            set { SetValue("CurrentRange", value); }
        }

        /// <summary>
        /// The value of CurrentRange has changed already, but has not been written to the device yet.
        /// </summary>
        public bool CurrentRangeChanged => IsChanged("CurrentRange");

        /// <summary>
        /// All values for the CurrentRange property supported by the device.
        /// Used for populating the dropdown for the CurrentRange property.
        /// </summary>
        public IEnumerable<CurrentRange> CurrentRangeValues => GetValueLimits<CurrentRange>("CurrentRange").SupportedValuesT;

        /// <summary>
        /// Controls the bandwidth of the control- and integration- amplifier.
        /// </summary>
        public Bandwidth Bandwidth
        {
            get { return GetValue<Bandwidth>("Bandwidth"); }
            set { SetValue("Bandwidth", value); }
        }

        /// <summary>
        /// The value of Bandwidth has changed already, but has not been written to the device yet.
        /// </summary>
        public bool BandwidthChanged => IsChanged("Bandwidth");

        /// <summary>
        /// All values for the Bandwidth property supported by the device.
        /// Used for populating the dropdown for the Bandwidth property.
        /// </summary>
        public IEnumerable<Bandwidth> BandwidthValues => GetValueLimits<Bandwidth>("Bandwidth").SupportedValuesT;

        /// <summary>
        /// Is IR compensation supported at all?
        /// </summary>
        public bool IrCompensationSupported => _propertyTable.ContainsKey("IrCompensation");

        /// <summary>
        /// Used for switching IR compensation on/off.
        /// </summary>
        public OnOff IrCompensation
        {
            get { return GetValue<OnOff>("IrCompensation"); }
            set { SetValue("IrCompensation", value); }
        }

        /// <summary>
        /// ...for entering the IR compensation value.
        /// </summary>
        public double IrCompensationValue
        {
            get { return GetValue<double>("IrCompensationValue"); }
            set { SetValue("IrCompensationValue", value); }
        }

        /// <summary>
        /// Maximum allowed value for the IR compensation value for the current range.
        /// </summary> 
        public double IrCompensationValueMax => 2.0 / CurrentRangeConverter.ConvertToMultiplier(CurrentRange);

        /// <summary>
        /// One of the values for IR comp. has changed already, but has not been written to the device yet.
        /// </summary>
        public bool IrCompensationChanged => IsChanged("IrCompensation") || IsChanged("IrCompensationValue");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool FraInputSupported => _propertyTable.ContainsKey("FraInput");

        /// <summary>
        /// Switches the FRA source with the GP100 Digital port to FRA input (group E_Dsg).
        /// Valid for channel A only.
        /// </summary>
        public OnOff FraInput
        {
            get { return GetValue<OnOff>("FraInput"); }
            set { SetValue("FraInput", value); }
        }

        /// <summary>
        /// The value of FraInput has changed already, but has not been written to the device yet.
        /// </summary>
        public bool FraInputChanged => IsChanged("FraInput");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool ExternalInputSupported => _propertyTable.ContainsKey("ExternalInput");

        /// <summary>
        /// Switches the Autolab source with the GP100 Digital port to External mode (group E_Extern).
        /// Valid for channel A only.
        /// </summary>
        public OnOff ExternalInput
        {
            get { return GetValue<OnOff>("ExternalInput"); }
            set { SetValue("ExternalInput", value); }
        }

        /// <summary>
        /// The value of ExternalInput has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ExternalInputChanged => IsChanged("ExternalInput");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool ScangenInputSupported => _propertyTable.ContainsKey("ScangenInput");

        /// <summary>
        /// Switches the Autolab source with the GP100 Digital port to Scangen mode (group E_Scangen).
        /// Valid for channel A only.
        /// </summary>
        public OnOff ScangenInput
        {
            get { return GetValue<OnOff>("ScangenInput"); }
            set { SetValue("ScangenInput", value); }
        }

        /// <summary>
        /// The value of ScangenInput has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ScangenInputChanged => IsChanged("ScangenInput");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool OscillationProtectionSupported => _propertyTable.ContainsKey("OscillationProtection");

        /// <summary>
        /// PGSTAT AUT85 only.
        /// </summary>
        public OnOff OscillationProtection
        {
            get { return GetValue<OnOff>("OscillationProtection"); }
            set { SetValue("OscillationProtection", value); }
        }

        /// <summary>
        /// The value of OscillationProtection has changed already, but has not been written to the device yet.
        /// </summary>
        public bool OscillationProtectionChanged => IsChanged("OscillationProtection");

        /// <summary>
        /// Specifies whether reference potential should be enabled (true) or disabled (false).
        /// E.g. modes where currents can only be measured should disable the setting of the reference potential
        /// </summary>
        public bool ReferencePotentialEnabled => Mode == LanvaVan.Renteria.Mode.Cell;

        /// <summary>
        /// Used for entering the potential on the Reference electrode if Mode=Cell.
        /// </summary>
        public double ReferencePotential
        {
            get { return GetValue<double>("ReferencePotential"); }
            set { SetValue("ReferencePotential", value); }
        }

        /// <summary>
        /// The value of ReferencePotential has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ReferencePotentialChanged => IsChanged("ReferencePotential");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool OffsetSupported => _propertyTable.ContainsKey("Offset");
        /// <summary>
        /// Offset added to the potential setpoint.
        /// Mind that Offset causes the cell current (Cell.I.Value) not to be 0 if the potential setpoint is 0.
        /// Stored in HEISetpoint.SetpointStatic.FutureSetpointContribution.
        /// </summary>
        public double Offset
        {
            get { return GetValue<double>("Offset"); }
            set { SetValue("Offset", value); }
        }

        /// <summary>
        /// Minimum value of Offset (based on setpoint's capabilities).
        /// </summary>
        public double OffsetMinimum
        {
            get
            {
                var calculator = new SetpointCalculator(_simulator.Instrument.ElectrochemicalInterface, Mode, CurrentRange, false);
                // In Calibration mode the lower limit is fixed at 0. Otherwise it is what
                // VoltageToSetpoint returns for -5.0 with the current Mode and CurrentRange. The
                // table entries for both re-raise OffsetMinimum.
                if (Mode == LanvaVan.Renteria.Mode.Calibration)
                    return 0.0;
                return calculator.VoltageToSetpoint(-5.0);
            }
        }

        /// <summary>
        /// Maximum value of Offset (based on setpoint's capabilities).
        /// </summary> 
        public double OffsetMaximum => new SetpointCalculator(_simulator.Instrument.ElectrochemicalInterface, Mode, CurrentRange, false) { Mode = Mode, CurrentRange = CurrentRange }.VoltageToSetpoint(5.0);

        /// <summary>
        /// The value of Offset has changed already, but has not been written to the device yet.
        /// </summary>
        public bool OffsetChanged => IsChanged("Offset");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool InternalDummyCellSupported => _propertyTable.ContainsKey("InternalDummyCell");

        /// <summary>
        /// Switches the internal dummy cell into the circuit.
        /// </summary>
        public OnOff InternalDummyCell
        {
            get { return GetValue<OnOff>("InternalDummyCell"); }
            set { SetValue("InternalDummyCell", value); }
        }

        /// <summary>
        /// The value of InternalDummyCell has changed already, but has not been written to the device yet.
        /// </summary>
        public bool InternalDummyCellChanged => IsChanged("InternalDummyCell");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool AdcFiltersSupported => _propertyTable.ContainsKey("AdcFilters");

        /// <summary>
        /// Turns on the 4-th order low-pass filter to suppress high-frequency noise and oscillations when using external inputs (ext, sg)."
        /// </summary>
        public OnOff AdcFilters
        {
            get { return GetValue<OnOff>("AdcFilters"); }
            set { SetValue("AdcFilters", value); }
        }

        /// <summary>
        /// The value of AdcFilters has changed already, but has not been written to the device yet.
        /// </summary>
        public bool AdcFiltersChanged => IsChanged("AdcFilters");

        /// <summary>
        /// Is this setting supported al all?
        /// </summary>
        public bool SynchronizationLineSupported => _propertyTable.ContainsKey("SynchronizationLine");

        /// <summary>
        /// Is the synchronization bus used for measurement alignment?
        /// </summary> 
        public OnOff SynchronizationLine
        {
            get { return GetValue<OnOff>("SynchronizationLine"); }
            set { SetValue("SynchronizationLine", value); }
        }

        /// <summary>
        /// The value of SynchronizationLine has changed already, but has not been written to the device yet.
        /// </summary>
        public bool SynchronizationLineChanged=> IsChanged("SynchronizationLine");

        /// <summary>
        /// The first external property of the external module, or null if there is none.
        /// </summary>
        public HExternalProperty ExternalProperty
        {
            get
            {
                var external = _simulator.Instrument.FindModuleWithRole<HExternal>(ModuleRole.External);
                return external?.ExternalProperties.FirstOrDefault();
            }
        }

        /// <summary>
        /// Tooltip of ConvertiblePropertyControl control.
        /// </summary>
        public string ExternalTooltip
        {
            get
            {
                var externalProperty = ExternalProperty;
                // Strings starting with "!" are returned only when the instrument has no external
                // property.
                return externalProperty != null ? $"Defines the output for {externalProperty.GetDisplayName()}" : "!ExternalTooltip";
            }
        }

        /// <summary>
        /// DisplayName property of ConvertiblePropertyControl control.
        /// </summary>
        public string ExternalDisplayName
        {
            get
            {
                var externalProperty = ExternalProperty;
                return externalProperty != null ? externalProperty.GetDisplayName() : "!External";
            }
        }

        /// <summary>
        /// Unit text property of ConvertiblePropertyControl control.
        /// </summary>
        public string ExternalUnit => ExternalProperty != null ? ExternalProperty.Unit : "!ExternalUnit";

        /// <summary>
        /// Maximum property of ConvertiblePropertyControl control.
        /// </summary>
        public double ExternalMaximum => ExternalProperty?.Maximum ?? 10.0;

        /// <summary>
        /// Minimum property of ConvertiblePropertyControl control.
        /// </summary>
        public double ExternalMinimum => ExternalProperty?.Minimum ?? -10.0;

        /// <summary>
        /// LargeChange property of ConvertiblePropertyControl control.
        /// </summary>
        public double ExternalLargeChange => Math.Abs(ExternalMaximum - ExternalMinimum) / 100;

        /// <summary>
        /// SmallChange property of ConvertiblePropertyControl control.
        /// </summary>
        public double ExternalSmallChange => Math.Abs(ExternalMaximum - ExternalMinimum) / 1000;

        /// <summary>
        /// Value of the external property that the instrument control editor offers as a setting.
        /// </summary>
        public double External
        {
            // The slider steps follow the external range. With the fallback of -10 to 10,
            // LargeChange is 20 / 100 = 0.2 and SmallChange is 20 / 1000 = 0.02.
            get { return GetValue<double>("External"); }
            set { SetValue("External", value); }
        }

        /// <summary>
        /// The value of External has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ExternalChanged => IsChanged("External");

        /// <summary>
        /// Controls visibility of controls for the DacType.
        /// 0: Dac125 (default), 1: Dac164.
        /// </summary>
        public int DacType
        {
            get
            {
                // Returns 1 for the four listed module types and 0 otherwise. The module with the
                // ContentsControl role is looked up again on every read.
                var module = _simulator.Instrument.FindModuleWithRole(ModuleRole.Dac).RenteriaModule;
                if (module == RenteriaModule.DAC164 || module == RenteriaModule.Dac164Extended || module == RenteriaModule.RenteriaDAC_UNIT || module == RenteriaModule.RenteriaMSAC_INTERFACE)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Voltage set on DAC3.
        /// </summary>
        public double Dac3
        {
            get { return GetValue<double>("Dac3"); }
            set { SetValue("Dac3", value); }
        }

        /// <summary>
        /// The value of Dac3 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dac3Changed => IsChanged("Dac3");

        /// <summary>
        /// Does the instrument have at least one bipotentiostat module?
        /// </summary>
        public bool BAAvailable => _simulator.Instrument.FindModulesWithRole(ModuleRole.BipotArray).Count > 0;


        /// <summary>
        /// GroupName for the GroupBox containing the BA module controls.
        /// </summary>
        public string BAGroupName
        {
            get
            {
                var module = _simulator.Instrument.FindModulesWithRole(ModuleRole.BipotArray).FirstOrDefault();
                return module != null ? module.GetRenteriaModuleProperties().GetDisplayName() : "!BA";
            }
        }

        /// <summary>
        /// View model class instances for all bipotentiostat modules in the Autolab.
        /// </summary>
        public IEnumerable<BAViewModel> BAViewModels
        {
            get
            {
                // Every enumeration yields a new BAViewModel per module, each given this view
                // model.
                foreach (var module in _simulator.Instrument.FindModulesWithRole(ModuleRole.BipotArray))
                    yield return new BAViewModel(module, this);
            }
        }

        /// <summary>
        /// Dio models don't support 12-bit writing and 24-bit writing simultanously --> create separate views.
        /// This is the one for 12-bit dio models.
        /// </summary>
        public bool Dio12Supported => _simulator.Instrument.FindDio() is HDioSystat;

        /// <summary>
        /// Higher 8 bit for DigitalValue.
        /// ...Mind that for "Write" attribute it does not matter which of the Write attribute is changed;
        /// a write operation on the Autolab always affects all 24 attributes.
        /// </summary>
        public byte Dio12AWrite
        {
            get { return GetValue<byte>("Dio12AWrite"); }
            set { SetValue("Dio12AWrite", value); }
        }

        /// <summary>
        /// The value of Dio12AWrite has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio12AWriteChanged => IsChanged("Dio12AWrite");

        /// <summary>
        /// Dio models don't support 12-bit writing and 24-bit writing simultanously --> create separate views.
        /// This is the one for 24-bit dio models.
        /// </summary>
        public bool Dio24Supported => !Dio12Supported;

        #region Dio24: grouped by A, B and C ports.
        /// <summary>
        /// Exposed only through the IsInput/IsOutput pair below. Its table entry re-raises both of
        /// them and Dio24P1AChanged.
        /// </summary>
        private DioPortDirection Dio24P1ADirection
        {
            get { return GetValue<DioPortDirection>("Dio24P1ADirection"); }
            set { SetValue("Dio24P1ADirection", value); }
        }

        /// <summary>
        /// Dio24P1ADirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P1AIsInput
        {
            get { return Dio24P1ADirection == DioPortDirection.Input; }
            set
            {
                // Clearing IsInput selects Output, whereas clearing IsOutput does nothing. So when
                // the two options flip, the result is the one that was checked, whichever setter
                // runs first.
                if (value)
                    Dio24P1ADirection = DioPortDirection.Input;
                else
                    Dio24P1ADirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P1ADirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P1AIsOutput
        {
            get { return Dio24P1ADirection == DioPortDirection.Output; }
            set
            {
                // Ignoring false keeps the cleared Output option from overwriting a choice of
                // Input.
                if (value)
                    Dio24P1ADirection = DioPortDirection.Output;
            }
        }


        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P1AWrite
        {
            get { return GetValue<byte>("Dio24P1AWrite"); }
            set { SetValue("Dio24P1AWrite", value); }
        }

        /// <summary>
        /// One of the values for port A has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P1AChanged => IsChanged("Dio24P1ADirection") || IsChanged("Dio24P1AWrite");


        private DioPortDirection Dio24P1BDirection
        {
            get { return GetValue<DioPortDirection>("Dio24P1BDirection"); }
            set { SetValue("Dio24P1BDirection", value); }
        }

        /// <summary>
        /// Dio24P1BDirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P1BIsInput
        {
            get { return Dio24P1BDirection == DioPortDirection.Input; }
            set
            {
                if (value)
                    Dio24P1BDirection = DioPortDirection.Input;
                else
                    Dio24P1BDirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P1BDirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P1BIsOutput
        {
            get { return Dio24P1BDirection == DioPortDirection.Output; }
            set
            {
                if (value)
                    Dio24P1BDirection = DioPortDirection.Output;
            }
        }

        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P1BWrite
        {
            get { return GetValue<byte>("Dio24P1BWrite"); }
            set { SetValue("Dio24P1BWrite", value); }
        }

        /// <summary>
        /// One of the values for port B has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P1BChanged => IsChanged("Dio24P1BDirection") || IsChanged("Dio24P1BWrite");

        private DioPortDirection Dio24P1CDirection
        {
            get { return GetValue<DioPortDirection>("Dio24P1CDirection"); }
            set { SetValue("Dio24P1CDirection", value); }
        }

        /// <summary>
        /// Dio24P1CDirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P1CIsInput
        {
            get { return Dio24P1CDirection == DioPortDirection.Input; }
            set
            {
                if (value)
                    Dio24P1CDirection = DioPortDirection.Input;
                else
                    Dio24P1CDirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P1CDirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P1CIsOutput
        {
            get { return Dio24P1CDirection == DioPortDirection.Output; }
            set
            {
                if (value)
                    Dio24P1CDirection = DioPortDirection.Output;
            }
        }

        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P1CWrite
        {
            get { return GetValue<byte>("Dio24P1CWrite"); }
            set { SetValue("Dio24P1CWrite", value); }
        }

        /// <summary>
        /// One of the values for port C has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P1CChanged => IsChanged("Dio24P1CDirection") || IsChanged("Dio24P1CWrite");

        //-----------------------------------------

        private DioPortDirection Dio24P2ADirection
        {
            get { return GetValue<DioPortDirection>("Dio24P2ADirection"); }
            set { SetValue("Dio24P2ADirection", value); }
        }

        /// <summary>
        /// Dio24P2ADirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P2AIsInput
        {
            get { return Dio24P2ADirection == DioPortDirection.Input; }
            set
            {
                if (value)
                    Dio24P2ADirection = DioPortDirection.Input;
                else
                    Dio24P2ADirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P2ADirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P2AIsOutput
        {
            get { return Dio24P2ADirection == DioPortDirection.Output; }
            set
            {
                if (value)
                    Dio24P2ADirection = DioPortDirection.Output;
            }
        }

        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P2AWrite
        {
            get { return GetValue<byte>("Dio24P2AWrite"); }
            set { SetValue("Dio24P2AWrite", value); }
        }

        /// <summary>
        /// One of the values for port A has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P2AChanged => IsChanged("Dio24P2ADirection") || IsChanged("Dio24P2AWrite");


        private DioPortDirection Dio24P2BDirection
        {
            get { return GetValue<DioPortDirection>("Dio24P2BDirection"); }
            set { SetValue("Dio24P2BDirection", value); }
        }

        /// <summary>
        /// Dio24P2BDirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P2BIsInput
        {
            get { return Dio24P2BDirection == DioPortDirection.Input; }
            set
            {
                if (value)
                    Dio24P2BDirection = DioPortDirection.Input;
                else
                    Dio24P2BDirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P2BDirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P2BIsOutput
        {
            get { return Dio24P2BDirection == DioPortDirection.Output; }
            set
            {
                if (value)
                    Dio24P2BDirection = DioPortDirection.Output;
            }
        }

        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P2BWrite
        {
            get { return GetValue<byte>("Dio24P2BWrite"); }
            set { SetValue("Dio24P2BWrite", value); }
        }

        /// <summary>
        /// One of the values for port B has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P2BChanged => IsChanged("Dio24P2BDirection") || IsChanged("Dio24P2BWrite");

        private DioPortDirection Dio24P2CDirection
        {
            get { return GetValue<DioPortDirection>("Dio24P2CDirection"); }
            set { SetValue("Dio24P2CDirection", value); }
        }

        /// <summary>
        /// Dio24P2CDirection==DioPortDirection.Input
        /// </summary>
        public bool Dio24P2CIsInput
        {
            get { return Dio24P2CDirection == DioPortDirection.Input; }
            set
            {
                if (value)
                    Dio24P2CDirection = DioPortDirection.Input;
                else
                    Dio24P2CDirection = DioPortDirection.Output;
            }
        }

        /// <summary>
        /// Dio24P2CDirection==DioPortDirection.Output
        /// </summary>
        public bool Dio24P2CIsOutput
        {
            get { return Dio24P2CDirection == DioPortDirection.Output; }
            set
            {
                if (value)
                    Dio24P2CDirection = DioPortDirection.Output;
            }
        }

        // Mind that for "Write" attribute it does not matter which of the Write attribute is changed; 
        // a write operation on the Autolab always affects all 24 attributes.
        public byte Dio24P2CWrite
        {
            get { return GetValue<byte>("Dio24P2CWrite"); }
            set { SetValue("Dio24P2CWrite", value); }
        }

        /// <summary>
        /// One of the values for port C has changed already, but has not been written to the device yet.
        /// </summary>
        public bool Dio24P2CChanged => IsChanged("Dio24P2CDirection") || IsChanged("Dio24P2CWrite");
        #endregion
        #endregion

        #region ECD section
        /// <summary>
        /// Is the instrument module port supporting the ECD (HECD.FilterTime)?
        /// </summary>
        public bool EcdSupported
        {
            get 
            {
                var ecdModule = _simulator.Instrument.FindModuleWithRole(ModuleRole.ECD);
                // The ECD counts only when its module is one of the HEI's additional modules, not
                // merely present in the instrument.
                return ecdModule != null && _simulator.Instrument.ElectrochemicalInterface.AdditionalRenteriaModules.Contains(ecdModule);
            }
        }

        public bool EcdOn
        {
            // Any operation mode other than ECDOn reads as off, and clearing writes ECDOff.
            get { return GetValue<OperationMode>("EcdOn") == OperationMode.Mode_ECD; }
            set
            {
                if (value)
                    SetValue("EcdOn", OperationMode.Mode_ECD);
                else
                    SetValue("EcdOn", OperationMode.Mode_Normal);
            }
        }

        public bool EcdOnChanged => IsChanged("EcdOn");


        private ECD_FILTER EcdFilter
        {
            get
            {
                // Reading remembers the last filter time that is not OFF, so EcdFilterOn can
                // restore it. The memory changes only when this getter runs, for instance through
                // one of the radio properties. Until then Time1s is restored.
                var result = GetValue<ECD_FILTER>("EcdFilter");
                if (result != ECD_FILTER.FILTER_Off)
                    _previousEcdFilter = result;
                return result;
            }
            set { SetValue("EcdFilter", value); }
        }
        /// <summary>
        /// Stores the value of EcdFilter if it isn't OFF.
        /// </summary>
        private ECD_FILTER _previousEcdFilter = ECD_FILTER.FILTER_102ms;


        public bool EcdFilterOn
        {
            get { return EcdFilter != ECD_FILTER.FILTER_Off; }
            set
            {
                // Turning the filter on restores the remembered time rather than a fixed default.
                if (value)
                    EcdFilter = _previousEcdFilter;
                else
                    EcdFilter = ECD_FILTER.FILTER_Off;
            }
        }

        public bool EcdFilter100ms
        {
            get { return EcdFilter == ECD_FILTER.FILTER_11ms; }
            set
            {
                // Radio-style setter. False is ignored, and the newly selected option's true
                // writes the value. Switching the filter off goes through EcdFilterOn.
                if (value)
                    EcdFilter = ECD_FILTER.FILTER_11ms;
            }
        }

        public bool EcdFilter1s
        {
            get { return EcdFilter == ECD_FILTER.FILTER_102ms; }
            set
            {
                if (value)
                    EcdFilter = ECD_FILTER.FILTER_102ms;
            }
        }

        public bool EcdFilter5s
        {
            get { return EcdFilter == ECD_FILTER.FILTER_620ms; }
            set
            {
                if (value)
                    EcdFilter = ECD_FILTER.FILTER_620ms;
            }
        }

        /// <summary>
        /// True if Ecd filter time has changed already, but has not been written to the device yet. 
        /// </summary>
        public bool EcdFilterChanged => IsChanged("EcdFilter");
        

        private ECD_OffsetCurrentSensitivity EcdOffsetResolution
        {
            get
            {
                // Reading remembers the last resolution that is not OFF, so EcdOffsetOn can
                // restore it. Until a non-OFF value has been read, MODE2 is restored.
                var result = GetValue<ECD_OffsetCurrentSensitivity>("EcdOffsetResolution");
                if (result != ECD_OffsetCurrentSensitivity.Off)
                    _previousEcdOffsetResolution = result;
                return result;
            }
            set { SetValue("EcdOffsetResolution", value); }
        }
        /// <summary>
        /// Stores the value of EcdOffsetResolution if it isn't OFF.
        /// </summary>
        private ECD_OffsetCurrentSensitivity _previousEcdOffsetResolution = ECD_OffsetCurrentSensitivity.H;


        public bool EcdOffsetOn
        {
            get { return EcdOffsetResolution != ECD_OffsetCurrentSensitivity.Off; }
            set
            {
                // Switching on keeps the pending DAC value. The displayed offset becomes that DAC
                // value times the step of the restored resolution.
                if (value)
                    EcdOffsetResolution = _previousEcdOffsetResolution;
                else
                    EcdOffsetResolution = ECD_OffsetCurrentSensitivity.Off;
            }
        }

        private double EcdOffsetDac
        {
            get { return GetValue<double>("EcdOffsetDac"); }
            set { SetValue("EcdOffsetDac", value); }
        }

        public double EcdOffsetValue
        {
            get
            {
                double idacStepSize = 0.0;
                // OFF, or any resolution other than the two below, gives a step of 0. The value
                // then reads 0 whatever the DAC holds. For example, MODE1 with a DAC value of 2.5
                // reads 0.25, and MODE2 with 5 reads 0.05.
                if (EcdOffsetResolution == ECD_OffsetCurrentSensitivity.L)
                    idacStepSize = 1e-1;
                if (EcdOffsetResolution == ECD_OffsetCurrentSensitivity.H)
                    idacStepSize = 1e-2;
                return EcdOffsetDac * idacStepSize;
            }
            set
            {
                // Magnitudes above 0.1 use MODE1 with a step of 0.1. All others, including exactly
                // ±0.1, use MODE2 with a step of 0.01. So 0.25 gives a DAC value of 2.5 in MODE1,
                // 0.05 gives 5 in MODE2, and 0.1 gives 10 in MODE2. Setting any value therefore
                // also switches the offset on.
                if (value < -0.1 || value > 0.1)
                {
                    // Resolution is written before the DAC value. Both are separate pending
                    // changes, and each raises EcdOffsetValue and EcdOffsetChanged through its
                    // dependencies.
                    EcdOffsetResolution = ECD_OffsetCurrentSensitivity.L;
                    EcdOffsetDac = Round.RoundSignificant(value / 0.1, 5);
                }
                else
                {
                    EcdOffsetResolution = ECD_OffsetCurrentSensitivity.H;
                    EcdOffsetDac = Round.RoundSignificant(value / 0.01, 5);
                }
            }
        }

        /// <summary>
        /// True if EcdOffsetValue or EcdOffsetDac has changed already, but has not been written to the device yet.
        /// </summary>
        public bool EcdOffsetChanged => IsChanged("EcdOffsetResolution") || IsChanged("EcdOffsetDac");


        /// <summary>
        /// Is the instrument module port supporting the ECN (HEcn.ReferenceVoltage)?
        /// </summary>
        public bool EcnSupported => _simulator.Instrument.FindModuleWithRole(ModuleRole.Setpoint) != null;

        /// <summary>
        /// Reference voltage of the ECN module.
        /// </summary>
        public double EcnOffset
        {
            get { return GetValue<double>("EcnOffset"); }
            set { SetValue("EcnOffset", value); }
        }

        /// <summary>
        /// True if EcnOffset has changed already, but has not been written to the device yet.
        /// </summary>
        public bool EcnOffsetChanged => IsChanged("EcnOffset");

        #endregion

        #region EQCM section
        /// <summary>
        /// Does the instrument have at least one EQCM module?
        /// </summary>
        public bool EqcmSupported => _simulator.Instrument.FindModulesWithRole(ModuleRole.Eqcm).Count() > 0;

        /// <summary>
        /// View model class instances for all EQCM modules in the Autolab.
        /// </summary>
        public IEnumerable<EqcmViewModel> EqcmViewModels => _simulator.Instrument.FindModulesWithRole(ModuleRole.Eqcm).Select(module => new EqcmViewModel(module, this));

        #endregion

        #region Input filter and integrator section
        /// <summary>
        /// True if one of the input filters or the integrator is supported.
        /// </summary>
        public bool FI20Supported => F20Supported || I20Supported;

        /// <summary>
        /// GroupName for the GroupBox containing the input filter and integrator controls.
        /// </summary>
        /// <remarks>
        /// Mind that the preferable name is "Integrator", but in case of existing F20 module this is overridded.
        /// </remarks>
        public string FI20ModuleName
        {
            get
            {
                // "Integrator" is used only with an I20 and no F20, and only when the main
                // interface lists Fi20 among its on-board modules. Every other case gives "FI20".
                if (I20Supported && !F20Supported && Renteria.AutolabHardware.ModuleDataBase.OnBoardModules(_simulator.Instrument.ElectrochemicalInterface.RenteriaModule).Contains(RenteriaModule.I20))
                    return "Integrator";
                else
                    return "FI20";
            }
        }

        /// <summary>
        /// Is the instrument module port supporting the F20 (HF20.FilterRCTime)?
        /// </summary>
        public bool F20Supported => _simulator.Instrument.FindModuleWithRole(ModuleRole.Filter) != null;

        /// <summary>
        /// Stores the value of F20Filter if it isn't OFF.
        /// </summary>
        private RCTime _previousF20Filter = RCTime.RC100ms;

        private RCTime F20Filter
        {
            get
            {
                // Same rule as for the ECD filter: the last time that is not OFF is remembered on
                // read, starting from RC100ms (1 s).
                var result = GetValue<RCTime>("F20Filter");
                if (result != RCTime.NoFilter)
                    _previousF20Filter = result;
                return result;
            }
            set { SetValue("F20Filter", value); }
        }

        public bool F20FilterOn
        {
            get
            {
                // F20Filter and FI20Mode are not mutually exclusive, so a check is needed.
                return F20Filter != RCTime.NoFilter && GetValue<FI20Mode>("FI20Mode") == FI20Mode.ModeFI20_On;
            }
            set
            {
                // Switching writes both the F20 filter time and the HEI FI20Mode. On restores the
                // remembered time and FILTER, off writes OFF and NORMAL. The radio setters below
                // change only the time. If the HEI lacks FI20Mode, the write is ignored and reads
                // return default(FI20Mode).
                if (value)
                {
                    F20Filter = _previousF20Filter;
                    SetValue("FI20Mode", FI20Mode.ModeFI20_On);
                }
                else
                {
                    F20Filter = RCTime.NoFilter;
                    SetValue("FI20Mode", FI20Mode.ModeFI20_Off);
                }
            }
        }

        public bool F20Filter100ms
        {
            get { return F20Filter == RCTime.RC10ms; }
            set
            {
                if (value)
                    F20Filter = RCTime.RC10ms;
            }
        }

        public bool F20Filter1s
        {
            get { return F20Filter == RCTime.RC100ms; }
            set
            {
                if (value)
                    F20Filter = RCTime.RC100ms;
            }
        }

        public bool F20Filter5s
        {
            get { return F20Filter == RCTime.RC500ms; }
            set
            {
                if (value)
                    F20Filter = RCTime.RC500ms;
            }
        }

        /// <summary>
        /// True if any of the filter options changed already, but has not been written to the device yet.
        /// </summary>
        public bool F20FilterChanged => IsChanged("F20Filter") || IsChanged("FI20Mode");


        /// <summary>
        /// Is the instrument module port supporting the I20 (HI20.IntegrationTime)?
        /// </summary>
        public bool I20Supported => _simulator.Instrument.FindModuleWithRole(ModuleRole.Integrator) != null;


        /// <summary>
        /// The selected integration time in the Integration time dropdown.
        /// </summary>
        public IntegrationTimeDef IntegrationTime
        {
            get { return GetValue<IntegrationTimeDef>("IntegrationTime"); }
            set { SetValue("IntegrationTime", value); }
        }

        /// <summary>
        /// All defined integration times.
        /// </summary>
        /// <remarks>
        /// Used for populating the dropdown for the IntegrationTime property.
        /// </remarks>
        public IEnumerable<IntegrationTimeDef> IntegrationTimeValues => Enum.GetValues(typeof(IntegrationTimeDef)).OfType<IntegrationTimeDef>();

        /// <summary>
        /// True if IntegrationTime has changed already, but has not been written to the device yet. 
        /// </summary>
        public bool IntegrationTimeChanged => IsChanged("IntegrationTime");


        /// <summary>
        /// Switches the discharge of the integrator on/off.
        /// </summary>
        public OnOff DischargeIntegrator
        {
            get { return GetValue<OnOff>("DischargeIntegrator"); }
            set { SetValue("DischargeIntegrator", value); }
        }

        /// <summary>
        /// True if DischargeIntegrator has changed already, but has not been written to the device yet.
        /// </summary>
        public bool DischargeIntegratorChanged => IsChanged("DischargeIntegrator");


        /// <summary>
        /// The selected correction for the intergrator drift of the addressed C-to-V converter.
        /// </summary>
        public double IntegratorDrift  // mind that the display name of the i20 module is automatically addended
        {
            get { return GetValue<double>("IntegratorDrift"); }
            set { SetValue("IntegratorDrift", value); }
        }

        /// <summary>
        /// True if IntegratorDrift has changed already, but has not been written to the device yet.
        /// </summary>
        public bool IntegratorDriftChanged => IsChanged("IntegratorDrift");
        #endregion

        #region FRA section
        /// <summary>
        /// Does the instrument have at least one FRA module?
        /// </summary>
        public bool FraSupported => _simulator.Instrument.FindModulesWithRole(ModuleRole.Fra).Count > 0;

        /// <summary>
        /// GroupName for the GroupBox containing the FRA module controls.
        /// </summary>
        public string FraModuleName => _simulator.Instrument.FindModulesWithRole(ModuleRole.Fra).FirstOrDefault()?.GetRenteriaModuleProperties().GetDisplayName() ?? "FRA";

        /// <summary>
        /// View model class instances for all FRA modules in the Autolab.
        /// </summary>
        public IEnumerable<FraViewModel> FraViewModels => _simulator.Instrument.FindModulesWithRole(ModuleRole.Fra).Select(module => new FraViewModel(module, this));

        #endregion

        #region MDE section
        /// <summary>
        /// Does the instrument have at least one MDE module?
        /// </summary>
        public bool MdeSupported => _simulator.Instrument.FindModulesWithRole(ModuleRole.Mde).Count() > 0;

        /// <summary>
        /// GroupName for the GroupBox containing the MDE module controls.
        /// </summary>
        public string MdeModuleName => _simulator.Instrument.FindModulesWithRole(ModuleRole.Mde).FirstOrDefault()?.GetRenteriaModuleProperties().GetDisplayName() ?? "MDE";

        /// <summary>
        /// View model class instances for all MDE modules in the Autolab.
        /// </summary>
        public IEnumerable<MdeViewModel> MdeViewModels => _simulator.Instrument.FindModulesWithRole(ModuleRole.Mde).Select(module => new MdeViewModel(module, this));

        #endregion
        
        #region Multiplexer section
        /// <summary>
        /// Does the instrument have a multiplexer module?
        /// </summary>
        public bool MuxSupported => _simulator.Instrument.FindModuleWithRole(ModuleRole.Mux) != null;

        /// <summary>
        /// Measurement channel of an integrated multiplexer interface or of an external multiplexer system.
        /// </summary>
        public int Channel
        {
            // There is no limit check here. MaxChannel gives the upper bound, and it is 0 without
            // a multiplexer.
            get { return GetValue<int>("Channel"); }
            set { SetValue("Channel", value); }
        }

        /// <summary>
        /// Maximum number of supported channels (of HMux instance) for measuring several samples simultanously on several electrode pairs.
        /// </summary>
        public int MaxChannel => (_simulator.Instrument.FindModuleWithRole<HMux>(ModuleRole.Mux))?.MaxNrOfChannels ?? 0;

        /// <summary>
        /// True if Channed has changed already, but has not been written to the device yet.
        /// </summary>
        public bool ChannelChanged => IsChanged("Channel");
        #endregion

        #region PowerPstat section
        /// <summary>
        /// Does the instrument have a PowerPstat module.
        /// </summary>
        public bool PowerPstatSupported => _simulator.Instrument.FindModuleWithRole<HPowerPStat>(ModuleRole.Booster) != null;

        /// <summary>
        /// Switches the DAC input of the power unit module on/off.
        /// </summary>
        public OnOff PPToDac2
        {
            get { return GetValue<OnOff>("PPToDac2"); }
            set { SetValue("PPToDac2", value); }
        }

        /// <summary>
        /// True if PPToDac2 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPToDac2Changed => IsChanged("PPToDac2");

        /// <summary>
        /// Switches the DSG1 input of the power unit module on/off.
        /// </summary>
        public OnOff PPToDsg1
        {
            get { return GetValue<OnOff>("PPToDsg1"); }
            set { SetValue("PPToDsg1", value); }
        }

        /// <summary>
        /// True if PPToDsg1 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPToDsg1Changed => IsChanged("PPToDsg1");

        /// <summary>
        /// Switches the DSG10 input of the power unit module on/off.
        /// </summary>
        public OnOff PPToDsg10
        {
            get { return GetValue<OnOff>("PPToDsg10"); }
            set { SetValue("PPToDsg10", value); }
        }

        /// <summary>
        /// True if PPToDsg10 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPToDsg10Changed => IsChanged("PPToDsg10");

        /// <summary>
        /// Switches the external input 10 of the power unit module on/off.
        /// </summary>
        public OnOff PPExtin10
        {
            get { return GetValue<OnOff>("PPExtin10"); }
            set { SetValue("PPExtin10", value); }
        }

        /// <summary>
        /// True if PPExtin10 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPExtin10Changed => IsChanged("PPExtin10");

        /// <summary>
        /// Switches the external input 1 of the power unit module on/off.
        /// </summary>
        public OnOff PPExtin1
        {
            get { return GetValue<OnOff>("PPExtin1"); }
            set { SetValue("PPExtin1", value); }
        }

        /// <summary>
        /// True if PPExtin1 has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPExtin1Changed => IsChanged("PPExtin1");

        /// <summary>
        /// True if the power supply unit is in the loop.
        /// </summary>
        public OnOff PPPowerSupplyUnit
        {
            get { return GetValue<OnOff>("PPPowerSupplyUnit"); }
            set { SetValue("PPPowerSupplyUnit", value); }
        }

        /// <summary>
        /// True if PPPowerSupplyUnit has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPPowerSupplyUnitChanged => IsChanged("PPPowerSupplyUnit");

        /// <summary>
        /// Mind that there two ir compensation sections, one for HEI and one for PowerPStat.
        /// </summary>
        public OnOff PPIrCompensation
        {
            get { return GetValue<OnOff>("PPIrCompensation"); }
            set { SetValue("PPIrCompensation", value); }
        }

        /// <summary>
        /// True if PPIrCompensation or PPIrCompensationValue has changed already, but has not been written to the device yet.
        /// </summary>
        public bool PPIrCompensationChanged => IsChanged("PPIrCompensation") || IsChanged("PPIrCompensationValue");

        /// <summary>
        /// Preset the compensation value to achive a voltage that approximates the ohm drop at a particular current.
        /// </summary> 
        public double PPIrCompensationValue
        {
            get { return GetValue<double>("PPIrCompensationValue"); }
            set { SetValue("PPIrCompensationValue", value); }
        }

        /// <summary>
        /// PPIrCompensationValueMax = min(2V, (0.1 / CurrentRangeConverter.ConvertToMultiplier(CurrentRange))
        /// </summary>
        public double PPIrCompensationValueMax => Math.Min(2.0, 0.1 / CurrentRangeConverter.ConvertToMultiplier(CurrentRange));

        #endregion

        #region PH/PX section
        /// <summary>
        /// Does the instrument have at least one PX module?
        /// </summary>
        public bool Px1000Supported => _simulator.Instrument.FindModulesWithRole(ModuleRole.pX1000).OfType<HpX1000>().Count() > 0;

        /// <summary>
        /// View model class instances for all PX modules in the Autolab.
        /// </summary>
        public IEnumerable<PXViewModel> PXViewModels => _simulator.Instrument.FindModulesWithRole(ModuleRole.pX1000).OfType<HpX1000>().Select(px => new PXViewModel(px, this));

        #endregion

        #region Scangen section
        /// <summary>
        /// Calculates a header for the summary part of the instrument control editor.
        /// </summary>
        public string ScangenModuleName => _simulator.Instrument.FindModuleWithRole(ModuleRole.ScanGen)?.GetRenteriaModuleProperties().GetDisplayName() ?? "Scangen";
        #endregion

        #region Summary
        /// <summary>
        /// Generates the content for the summary view (right part of the instrument control editor GUI), see Summary
        /// </summary>
        public void GenerateSummary()
        {
            // Items are collected first and sorted once at the end. OrderBy on a bool puts false
            // first, so items whose Identifier is a property name come before model items, and
            // each group is sorted by Name.
            var summary = new List<SummaryItem>();

            // Iterate over changed view model properties
            foreach (var property in _propertyTable.Keys)
            {
                // The keys are checked in table order, and only changed ones are listed.
                if (IsChanged(property))
                {
                    var target = _propertyTable[property].Target;
                    var name = _propertyTable[property].Name;
                    // This GetSetValue is created only to get its DisplayText. It is not added to
                    // the model.
                    var gsv = ((IGetSetValueDescriptor)target).GetGetSetValueDescriptor().CreateGetSetValue(name);
                    var text = string.Format("{0}.{1}", ((HEIObjectBase)target).GetDisplayName(), gsv.DisplayText());
                    // The value shown is the pending one, read as object so that no type is
                    // needed. The property name as Identifier lets RemoveFromSummary pass it to
                    // Reset.
                    summary.Add(new SummaryItem(text, GetValue<object>(property), property));
                }
            }

            // Iterate over additional model values
            foreach (var gsv in _model)
            {
                // Ignore changes reflected in _propertyTable
                if (!_propertyTable.Values.Any(id => id.Target == gsv.Target && id.Name == gsv.Name))
                {
                    // Ignore changes which are currently in process of being removed.
                    if (_toRemove.Contains(gsv)) continue;

                    // Only model values no table entry covers reach this point, by the same test
                    // that sets ModelContainsErrors in the constructor.
                    string sentenceStart;
                    // Targets that are not HEIObjectBase use ToString for the prefix.
                    if (gsv.Target is HEIObjectBase heiObject)
                        sentenceStart = heiObject.GetDisplayName();
                    else
                        sentenceStart = gsv.Target.ToString();

                    var text = $"{sentenceStart}.{gsv.DisplayText()}";

                    // The GetSetValue itself is the Identifier. Removing such an item only queues
                    // it in _toRemove, and the model is changed in Apply.
                    summary.Add(new SummaryItem(text, gsv));
                }
            }

            // Show the view model properties first, then the other model values
            Summary = summary.OrderBy(item => item.Identifier is GetSetValue).ThenBy(item => item.Name).ToList();
            // Summary is replaced before the notifications are raised, because SummaryIsEmpty is
            // computed from it.
            OnPropertyChanged("Summary");
            OnPropertyChanged("SummaryIsEmpty");
        }

        /// <summary>
        /// Model of summary container property
        /// </summary>
        public IEnumerable<SummaryItem> Summary { get; private set; }

        /// <summary>
        /// True is there aren't any display items
        /// </summary>
        public bool SummaryIsEmpty => Summary == null || Summary.Count() == 0;

        /// <summary>
        /// Removes a summary item from both "Summary" and the model.
        /// </summary>
        /// <param name="item"></param>
        public void RemoveFromSummary(SummaryItem item)
        {
            // Handle SetProperty changes on view model
            if (item.Identifier is string property)
                Reset(property);

            // Handle other model changes
            if (item.Identifier is GetSetValue gsv)
                _toRemove.Add(gsv);

            // Update summary
            GenerateSummary();
        }


        /// <summary>
        /// One row of the summary. Identifier is either the view model property name or the model
        /// GetSetValue. RemoveFromSummary and Color branch on that type.
        /// </summary>
        public class SummaryItem
        {
            object _value;

            public SummaryItem(string name, object value, string property)
            {
                Name = name;
                Value = value;
                Identifier = property;
            }

            public SummaryItem(string name, GetSetValue gsv)
            {
                Name = name;
                // gsv.Value is read once here, so a later assignment to gsv.Value does not update
                // the item.
                Value = gsv.Value;
                Identifier = gsv;
            }

            public string Name { get; }

            public object Value
            {
                get { return _value; }
                private set
                {
                    // Bytes, which are the DIO Write values, are shown as decimal plus 8-digit
                    // binary: 5 becomes "5 (00000101)". Value then holds that string, not the
                    // byte.
                    if (value is byte)
                    {                        
                        _value = $"{value} ({Convert.ToString((byte)value,2).PadLeft(8,'0')})";
                    }
                    else
                    {
                        _value = value;
                    }
                }
            }


            public object Identifier { get; }

            // Note: view model properties are black, other model values are red.
            public Brush Color
            {
                get { return Identifier is string ? Brushes.Black : Brushes.Red; }
            }
        }
        #endregion
        
        #region PropertyChanged support
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        /// <summary>
        /// Gets the value of a view model property.
        /// </summary>
        internal T GetValue<T>(string property)
        {
            // Properties the instrument lacks read as default(T). Callers such as ModeValues or
            // F20FilterOn then see false, 0 or the enum value 0.
            if (_propertyTable.ContainsKey(property))
            {
                var target = _propertyTable[property].Target;
                var name = _propertyTable[property].Name;
                // A pending change takes precedence over the simulator's value. Without one, the
                // value is read from the simulator on every call.
                if (_changes[target].ContainsKey(name))
                    return (T)_changes[target][name];
                else
                {
                    var value = _simulator.GetSetValue_Get<T>(target, name);
                    return value.ValueT;
                }
            }
            else
            {
                // Default values for not supported view model properties
                return default(T);
            }
        }

        /// <summary>
        /// Sets the value of a view model property.
        /// </summary>
        internal void SetValue(string property, object value)
        {
            if (_propertyTable.ContainsKey(property))
            {
                var target = _propertyTable[property].Target;
                var name = _propertyTable[property].Name;
                var dependencies =_propertyTable[property].Dependencies;

                // IsChanged reports presence in _changes. So setting a property to the value the
                // simulator already holds still counts as a change and is listed in the summary.
                // GetValue<T> unboxes the stored object to the getter's type, so the value must be
                // boxed as exactly that type, or reading throws InvalidCastException.
                _changes[target][name] = value;
                // Every set raises the property itself, then "<property>Changed". Aggregate flags
                // such as Dio24P1AChanged, IrCompensationChanged or EcdOffsetChanged do not follow
                // that naming. They are raised only because the table lists them as dependencies.
                OnPropertyChanged(property);
                OnPropertyChanged(property + "Changed");

                // Dependencies are raised last, so derived getters such as OffsetMinimum already
                // see the new value.
                foreach (var dependency in dependencies)
                    OnPropertyChanged(dependency);
            }
            else
            {
                // Ignore value for not supported view model properties
            }
        }

        /// <summary>
        /// Returns true if the view model property is linked to an Autolab module attribute with a different value.
        /// </summary>
        internal bool IsChanged(string property)
        {
            if (_propertyTable.ContainsKey(property))
            {
                var target = _propertyTable[property].Target;
                var name = _propertyTable[property].Name;
                // This is true as soon as a value has been set, even if it equals the simulator's
                // value.
                return _changes[target].ContainsKey(name);
            }
            else
            {
                // View model properties, which aren't linked to an Autolab module attribute, are never changed
                return false;
            }
        }

        /// <summary>
        /// Returns the limits for a view model property.
        /// </summary>
        internal ValueLimits<T> GetValueLimits<T>(string propertyName)
        {
            // An empty ValueLimits<T> is returned in three cases: the property is not in the
            // table, the attribute offers no limits, or its limits are of another type.
            if (_propertyTable.ContainsKey(propertyName))
            {
                var target = _propertyTable[propertyName].Target;
                var name = _propertyTable[propertyName].Name;
                var gsvObject = ((IGetSetValueDescriptor)target).GetGetSetValueDescriptor().CreateGetSetValue(name);
                if (gsvObject is IValueLimitsSupport limitsSupport)
                {
                    var limits = limitsSupport.GetValueLimits();
                    if (limits is ValueLimits<T> tlimits)
                        return tlimits;
                }
            }

            return new ValueLimits<T>();
        }

        /// <summary>
        /// Restores the value of a view model property to the value stored in the Autolab module attribute.
        /// </summary>
        public void Reset(string property)
        {
            if (_propertyTable.ContainsKey(property))
            {
                var target = _propertyTable[property].Target;
                var name = _propertyTable[property].Name;
                var dependencies = _propertyTable[property].Dependencies;

                // Dropping the entry makes GetValue fall back to the simulator. It also makes
                // Apply remove a matching model value, including one that was present when the
                // editor opened.
                _changes[target].Remove(name);
                OnPropertyChanged(property);
                OnPropertyChanged(property + "Changed");

                foreach (var dependency in dependencies)
                    OnPropertyChanged(dependency);
            }
            else
            {
                // Ignore not supported properties
            }
        }
        #endregion
        #region Apply

        /// <summary>
        /// Stores the modified values back in the model. See HardwareControlViewModel.ApplyChangesCommand.
        /// </summary>
        public void Apply()
        {
            // Iterate over the HObjectBase objects and their properties which the view model operates upon.
            foreach (var key in _propertyTable.Keys)
            {
                // Find the corresponding GetSetValue in the model.
                var module = _propertyTable[key].Target;
                var name = _propertyTable[key].Name;
                // The match is by target object reference and attribute name, and only the first
                // match is used. After this loop the queued _toRemove values are removed. Every
                // value left in the model is then set to ReadWrite, including values this view
                // model never touched.
                var gsv = _model.FirstOrDefault(g => g.Target == module && g.Name == name);

                // IsChanged only means that the attribute has an entry in _changes. The
                // constructor seeds _changes from every model value the table covers. So a model
                // value that is present here but not changed has been Reset since, and the branch
                // below drops it from the model.
                if (IsChanged(key))
                {
                    // There is a changed HObjectBase or a changed property of an HObjectBase...
                    if (gsv == null)
                    {
                        // ...but not such GetSetValue in the model. Create it, sort it by execution ranking and add it to the model.
                        gsv = ((IGetSetValueDescriptor)module).GetGetSetValueDescriptor().CreateGetSetValue(name);
                        // The model is kept in execution order. The new value goes after every
                        // entry whose ranking is lower or equal. With rankings 1, 2, 2, 5 and a
                        // new ranking of 2, the count is 3, so it is inserted between the last 2
                        // and the 5. This gives a sorted position only if the model is already
                        // sorted by ranking.
                        int index = _model.Count(g => g.GetExecutionRanking() <= gsv.GetExecutionRanking());
                        _model.Insert(index, gsv);
                    }

                    // Update the value
                    gsv.Value = _changes[module][name];
                }
                else if (gsv != null)
                {
                    // The value is no longer changed in the view model, so remove the GetSetValue from the model.
                    _model.Remove(gsv);
                }
            }

            // Remove the GetSetValues that were identified as removable.
            foreach (var gsv in _toRemove)
                _model.Remove(gsv);

            // Set the read/write mode of the GetSetValue's in the model after having been edited.
            foreach (var gsv in _model)
                gsv.ReadWriteMode = GetSetValue.EnumReadWriteMode.ReadWrite;
        }
        #endregion
    }
}
