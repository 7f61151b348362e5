/*
 * Decides whether named items are shown with a three-state answer: true forces an item visible,
 * false hides it, and null leaves the decision open. Profile keeps explicit choices in its Items
 * dictionary, edits them through the hide and unhide methods, raises ProfileChanged after each
 * edit or batch, and saves and loads itself as XML. HardwareProfile replaces that lookup with
 * fixed tables and hides items whose module roles, instrument modules or iR compensation support
 * the connected instrument lacks. ProfileItemDictionary gives Items its XML form: one ProfileItem
 * element holding an ID and a Visible value per entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.Profiles
{
    /// <summary>
    /// The lookup tables are built once per instance, but availability is read from the instrument
    /// on every IsVisible call, so nothing here is cached.
    /// </summary>
    public class HardwareProfile : Profile
    {
        /// <summary>
        /// Maps an item name to every module role it needs; the item is hidden if any one of those
        /// roles has no available module.
        /// </summary>
        private readonly Dictionary<string, List<ModuleRole>> _requiredModuleRoles = new Dictionary<string, List<ModuleRole>>();
        /// <summary>
        /// Maps an item name to instrument modules that must all be among the available ones; the
        /// item is hidden if any is missing.
        /// </summary>
        private readonly Dictionary<string, List<RenteriaModule>> _requiredAutolabModules = new Dictionary<string, List<RenteriaModule>>();
        /// <summary>
        /// Lists item names that are hidden unless the main electrochemical interface reports
        /// IrCompensation among its supported values.
        /// </summary>
        private readonly List<string> _requiresIrCompensation = new List<string>();

        public HardwareProfile()
        {
            // Bracketed keys and plain names share one dictionary, so every key must be unique
            // within it, because Dictionary.Add throws ArgumentException on a repeat and the
            // constructor would fail. "[IinterruptFast]" and "IinterruptFast" are distinct keys.
            _requiredModuleRoles.Add("[DifferentialPulseVoltammetry]", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("[SquareWaveVoltammetry]", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("[SampledDCPolarography]", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("[CyclicCurrentInt]", new List<ModuleRole> { ModuleRole.Integrator });
            _requiredModuleRoles.Add("[CyclicVoltEQCM]", new List<ModuleRole> { ModuleRole.Eqcm });
            _requiredModuleRoles.Add("[CyclicVoltBA]", new List<ModuleRole> { ModuleRole.BipotArray });
            _requiredModuleRoles.Add("[CyclicVoltECD]", new List<ModuleRole> { ModuleRole.MainDac40 }); // cannot distinguish DAC20 from DAC40 at profile level! This feature should thus only work for DAC40.
            _requiredModuleRoles.Add("[ChronoCoulFast]", new List<ModuleRole> { ModuleRole.Integrator });
            _requiredModuleRoles.Add("[ChronoAmpHighSpeed]", new List<ModuleRole> { ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("[ChronoPotHighSpeed]", new List<ModuleRole> { ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("[FRAImpedancePStat]", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("[FRAImpedanceGStat]", new List<ModuleRole> { ModuleRole.Fra });
            // An item may list several roles. For example, [LinearScanHighSpeed] is hidden unless
            // both ScanGen and HighSpeedAdc have an available module.
            _requiredModuleRoles.Add("[LinearScanHighSpeed]", new List<ModuleRole> { ModuleRole.ScanGen, ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("[LinearScanAdc164]", new List<ModuleRole> { ModuleRole.ScanGen });
            _requiredModuleRoles.Add("[FRAPotentialscan]", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("[IinterruptFast]", new List<ModuleRole> { ModuleRole.HighSpeedAdc });

            _requiredAutolabModules.Add("[CyclicVoltCP]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("[CyclicVoltCR]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("[LinearSweepCP]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("[LinearSweepCR]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("[ChronoCP]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("[ChronoCR]", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });

            _requiredModuleRoles.Add("IinterruptFast", new List<ModuleRole> { ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("PotentialBIPOT", new List<ModuleRole> { ModuleRole.BipotArray });
            _requiredModuleRoles.Add("PxMeasTemp", new List<ModuleRole> { ModuleRole.pX1000 });
            _requiredModuleRoles.Add("FHEqcmOffset", new List<ModuleRole> { ModuleRole.Eqcm });
            _requiredModuleRoles.Add("FHPurgeWait", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("GetSetValuesStirrer", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("GetSetValuesNewDrop", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("DetermineIntegratorDrift", new List<ModuleRole> { ModuleRole.Integrator });
            _requiredModuleRoles.Add("CVLinearScanAdc164", new List<ModuleRole> { ModuleRole.ScanGen });
            _requiredModuleRoles.Add("CVLinearScanAdcHs", new List<ModuleRole> { ModuleRole.ScanGen, ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("HSequenceBasicPStatVA", new List<ModuleRole> { ModuleRole.Mde });
            _requiredModuleRoles.Add("HighspeedLevelsContainer", new List<ModuleRole> { ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("HighspeedLevelsContainerGalv", new List<ModuleRole> { ModuleRole.HighSpeedAdc });
            _requiredModuleRoles.Add("FIAMeasPotentiostatic", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("FIAMeasGalvanostatic", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("FIAMeasExternal", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("FIAScan", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("FIAMeasurement", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsNyquist", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsBodeModulus", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsBodePhase", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsNyquistAdmittance", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsResidualReal", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsResidualImaginary", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsEpsilon", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsMottCs", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsMottCp", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsEacvst", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsIacvst", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsEresvst", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsIresvst", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsLissajous", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("ElectrochemicalCircleFitCommand", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("FitAndSimulationCommand", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("KronigKramersCommand", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PlotsAllFraData", new List<ModuleRole> { ModuleRole.Fra });
            _requiredModuleRoles.Add("PotentialScanData", new List<ModuleRole> { ModuleRole.Fra });

            _requiredAutolabModules.Add("FHSetSetpointPower", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHSetSetpointResistance", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("HSequenceConstantPowerCV", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHCyclicVoltammetryConstantPower", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHLinearSweepConstantPower", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("HSequenceConstantPowerCM", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHLevelConstantPower", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("HSequenceConstantResistanceCV", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHCyclicVoltammetryConstantResistance", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHLinearSweepConstantResistance", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("HSequenceConstantResistanceCM", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });
            _requiredAutolabModules.Add("FHLevelConstantResistance", new List<RenteriaModule> { RenteriaModule.PGSTAT30 });

            // Here only membership matters, tested with List.Contains, so a repeated name would do
            // no harm.
            _requiresIrCompensation.Add("[Iinterrupt]");
            _requiresIrCompensation.Add("[PositiveFeedback]");
            _requiresIrCompensation.Add("[IinterruptFast]");
            _requiresIrCompensation.Add("IinterruptCommand");
            _requiresIrCompensation.Add("IinterruptFast");
        }

        /// <summary>
        /// Queries the instrument on every call, so results follow the current hardware; callers
        /// must have an instrument from TheRenteria.DefaultInstance.
        /// </summary>
        private static bool IsAvailable(ModuleRole role)
        {
            return TheRenteria.DefaultInstance.GetInstrument().RenteriaModules.FindAvailableModulesByModuleRole(role).Count > 0;
        }

        /// <summary>
        /// Matches by module kind among all available instrument modules, and like the role
        /// overload it queries the instrument on each call.
        /// </summary>
        private static bool IsAvailable(RenteriaModule module)
        {
            return TheRenteria.DefaultInstance.GetInstrument().RenteriaModules.AvailableRenteriaModules.Any(mp => mp.RenteriaModule == module);
        }

        /// <summary>
        /// Evaluated on every access, through the main electrochemical interface's supported value
        /// names rather than through the module list.
        /// </summary>
        private static bool IrCompensationAvailable
        {
            get { return TheRenteria.DefaultInstance.GetMainElectrochemicalInterface().GetGetSetValueDescriptor().GetSupportValueNames().Contains("IrCompensation"); }
        }

        /// <summary>
        /// This override never consults Items, so hide and unhide calls on a HardwareProfile do not
        /// change its result. The three tables are checked in order, and the first failing one
        /// returns false. An item found in none of them, or whose requirements are all met, gets
        /// null rather than true.
        /// </summary>
        public override bool? IsVisible(string item)
        {
            if (_requiredModuleRoles.ContainsKey(item))
            {
                // Any stops at the first missing role, so later roles are not queried. For
                // example, [CyclicVoltBA] with no BipotArray module returns false.
                if (_requiredModuleRoles[item].Any(role => !IsAvailable(role)))
                {
                    return false;
                }
            }
            if (_requiredAutolabModules.ContainsKey(item))
            {
                if (_requiredAutolabModules[item].Any(module => !IsAvailable(module)))
                {
                    return false;
                }
            }
            // Because && short-circuits, the interface is queried only for listed items.
            if (_requiresIrCompensation.Contains(item) && !IrCompensationAvailable)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Only raises ProfileChanged; there is no state to reset, since IsVisible reads the
        /// instrument afresh each time.
        /// </summary>
        public void HardwareSetupChanged()
        {
            OnProfileChanged();
        }
    }


    public class Profile
    {
        /// <summary>
        /// A single static value shared by all code in the process. XmlSerializer ignores static
        /// properties, so Save and Load leave it untouched.
        /// </summary>
        public static Profile Manual { get; set; }

        public string Name { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// Holds explicit overrides only: true forces visible, false hides, and a missing key means
        /// no opinion, which IsVisible reports as null.
        /// </summary>
        public ProfileItemDictionary Items { get; set; }

        public event EventHandler ProfileChanged;

        /// <summary>
        /// Handlers run synchronously on the caller's thread, in subscription order.
        /// </summary>
        protected void OnProfileChanged()
        {
            if (ProfileChanged != null)
            {
                ProfileChanged(this, EventArgs.Empty);
            }
        }

        public Profile()
        {
            Items = new ProfileItemDictionary();
        }

        /// <summary>
        /// Reads only Items; a subclass may replace this lookup entirely, as HardwareProfile does.
        /// </summary>
        public virtual bool? IsVisible(string item)
        {
            if (Items.ContainsKey(item))
                return Items[item];
            return null;
        }

        /// <summary>
        /// Moves an item one step toward hidden: an explicit true is removed, returning the item to
        /// null, and anything else becomes false. For example, with Items["A"] true, HideItem("A")
        /// makes IsVisible("A") return null, and a second call sets it to false. A null item is
        /// ignored and raises no event.
        /// </summary>
        public void HideItem(string item, bool fireEvent = true)
        {
            if (item == null)
                return;

            if (Items.ContainsKey(item) && Items[item])
            {
                Items.Remove(item);
            }
            else
                Items[item] = false;

            // Batch callers pass false, so that one event covers the whole batch.
            if (fireEvent)
            {
                OnProfileChanged();
            }
        }

        /// <summary>
        /// Hides each item without raising events, then raises ProfileChanged once, even when the
        /// sequence is empty; items itself must not be null.
        /// </summary>
        public void HideItems(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                HideItem(item, false);
            }
            OnProfileChanged();
        }

        /// <summary>
        /// Mirrors HideItem: an explicit false is removed back to null, and anything else becomes
        /// true. A null item is ignored and raises no event.
        /// </summary>
        public void UnhideItem(string item, bool fireEvent = true)
        {
            if (item == null)
                return;

            if (Items.ContainsKey(item) && !Items[item])
            {
                Items.Remove(item);
            }
            else
                Items[item] = true;

            if (fireEvent)
            {
                OnProfileChanged();
            }
        }

        /// <summary>
        /// Uses the same single-event batching as HideItems.
        /// </summary>
        public void UnhideItems(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                UnhideItem(item, false);
            }
            OnProfileChanged();
        }

        /// <summary>
        /// Deserializes with the base Profile type, and the as cast yields null if the result is
        /// not a Profile. A malformed stream makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static Profile Load(Stream stream)
        {
            var xmlSerializer = new XmlSerializer(typeof(Profile));
            return xmlSerializer.Deserialize(stream) as Profile;
        }

        public void Save(Stream stream)
        {
            // Uses the runtime type, so a derived profile is written under its own type name. Only
            // public read-write instance properties, such as Name, Priority and Items, are
            // written.
            var xmlSerializer = new XmlSerializer(GetType());
            xmlSerializer.Serialize(stream, this);
        }
    }

    /// <summary>
    /// This wrapper for Dictionary thus provides serializability.
    /// </summary>
    public class ProfileItemDictionary : Dictionary<string, bool>, IXmlSerializable
    {
        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null from this method, and instead if specifying a custom schema
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty wrapper element holds no entries, so reading past it is enough. Calling
            // ReadStartElement and then ReadEndElement would fail here because there is no
            // separate end tag.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            // Loops while the next element is a ProfileItem; any other element ends the loop and
            // must be the wrapper's end tag.
            while (reader.IsStartElement("ProfileItem"))
            {
                reader.ReadStartElement();
                // ID must come before Visible, and each read consumes its element and moves to the
                // next. For example, <ID>Foo</ID><Visible>false</Visible> adds Foo with the value
                // false.
                var key = reader.ReadElementContentAsString();
                var value = reader.ReadElementContentAsBoolean();
                // Dictionary.Add throws ArgumentException if an ID repeats or is already present.
                Add(key, value);
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes the entries only, with no wrapper element, because XmlSerializer opens and
            // closes the Items property's element around this call.
            foreach (var pair in this)
            {
                writer.WriteStartElement("ProfileItem");

                writer.WriteElementString("ID", pair.Key);
                writer.WriteStartElement("Visible");
                // WriteValue emits an xsd boolean, true or false, which
                // ReadElementContentAsBoolean reads back.
                writer.WriteValue(pair.Value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
