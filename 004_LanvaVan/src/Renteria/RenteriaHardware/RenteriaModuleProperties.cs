/*
 * Describes one hardware module in the setup: its type name is kept as text for XML and read
 * through an enum accessor, its role and Index form the item-role URI "role_index", and Available
 * marks whether it is in use. Addresses, inputs and outputs live in arrays whose setters hand each
 * new array to SetParent, and a key/value table holds extra settings. The enum accessors throw on
 * unknown names, so the IsValid properties guard them. Merge folds another instance into this one:
 * scalar values merge directly, addresses are paired by item role, input and output arrays go
 * through MergeArrays, and key/value entries are overwritten or appended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class RenteriaModuleProperties : ModuleProperties, IEnable
    {
        /// <summary>
        /// Link to the created hardware object for this module; it is never written to XML.
        /// </summary>
        private HRenteriaModuleBase _hRenteriaModule;

        /// <summary>
        /// Kept as text so that an unknown type name still deserializes and can be tested with
        /// IsValidRenteriaModule instead of failing the whole load.
        /// </summary>
        [XmlElement("RenteriaModule")]
        public string RenteriaModuleString { get; set; }

        [XmlIgnore]
        public RenteriaModule RenteriaModule
        {
            get
            {
                // Throws rather than guessing, so callers that may see unknown names should test
                // IsValidRenteriaModule first.
                if (Enum.IsDefined(typeof(RenteriaModule), RenteriaModuleString))
                    return (RenteriaModule)Enum.Parse(typeof(RenteriaModule), RenteriaModuleString);
                else
                    throw new ArgumentException("Name cannot be parsed as RenteriaModule");
            }
            set
            {
                // Stores the enum member name, which is the same text the getter later parses
                // back.
                RenteriaModuleString = value.ToString();
            }
        }

        /// <summary>
        /// Enum.IsDefined compares the name case-sensitively and throws ArgumentNullException when
        /// the string is null.
        /// </summary>
        public bool IsValidRenteriaModule
        {
            get
            {
                return Enum.IsDefined(typeof(RenteriaModule), RenteriaModuleString);
            }
        }

        /// <summary>
        /// Overridden only to attach the ModuleRoleConverter; storage stays in the base class.
        /// </summary>
        [TypeConverter(typeof(ModuleRoleConverter))]
        public override string ItemRole
        {
            get { return base.ItemRole; }
            set { base.ItemRole = value; }
        }

        [XmlIgnore]
        public ModuleRole ItemRoleAsModuleRole
        {
            get
            {
                // Like RenteriaModule, this throws for a role name that is not a ModuleRole value;
                // check IsValidModuleRole before reading it.
                if (Enum.IsDefined(typeof(ModuleRole), ItemRole))
                    return (ModuleRole)Enum.Parse(typeof(ModuleRole), ItemRole);
                else
                    throw new ArgumentException("Name cannot be parsed as ModuleRole");
            }
            set
            {
                ItemRole = value.ToString();
            }
        }

        public bool IsValidModuleRole
        {
            get
            {
                return Enum.IsDefined(typeof(ModuleRole), ItemRole);
            }
        }

        /// <summary>
        /// The &amp;&amp; evaluates the validity check first, so the throwing ItemRoleAsModuleRole
        /// getter is never reached for an unknown role, which then simply returns false.
        /// </summary>
        public bool IsModuleRole(ModuleRole moduleRole)
        {
            if (IsValidModuleRole && ItemRoleAsModuleRole == moduleRole) return true;
            return false;
        }

        /// <summary>
        /// Instance number that tells apart modules of the same type; it starts at 0, the index
        /// that SetMainModule and the FindAvailableModuleByItemRoleUri overload without an index
        /// look for.
        /// </summary>
        public IntSpecValue Index { get; set; } = new IntSpecValue(0);

        /// <summary>
        /// Starts as false, so a module counts as unavailable until it is merged from a source or
        /// set explicitly.
        /// </summary>
        private BooleanSpecValue _available = new BooleanSpecValue(false);
        public BooleanSpecValue Available
        {
            get { return _available; }
            set { _available = value; }
        }

        /// <summary>
        /// Defaults to an empty array so that loops over it run zero times instead of meeting null.
        /// </summary>
        private AutolabAddress[] _renteriaAddress = new AutolabAddress[0];

        public AutolabAddress[] RenteriaAddress
        {
            get { return _renteriaAddress; }
            // SetParent runs after every assignment, including the array rebuilt by Merge when it
            // appends addresses.
            set { _renteriaAddress = value; SetParent(_renteriaAddress); }
        }

        private OutputProperties[] _outputProperties = new OutputProperties[0];

        public OutputProperties[] OutputProperties
        {
            get { return _outputProperties; }
            set { _outputProperties = value; SetParent(_outputProperties); }
        }

        /// <summary>
        /// Evaluated lazily: each enumeration rereads the current OutputProperties array and each
        /// output's Available flag.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<OutputProperties> OutputsAvailable
        {
            get
            {
                foreach (OutputProperties outputP in OutputProperties)
                {
                    if (outputP.Available.BoolValue)
                    {
                        yield return outputP;
                    }
                }
            }
        }

        private bool _enabled = true;

        /// <summary>
        /// Not serialized, so every deserialized module starts enabled.
        /// </summary>
        [XmlIgnore]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        private InputProperties[] _inputProperties = new InputProperties[0];

        public InputProperties[] InputProperties
        {
            get { return _inputProperties; }
            set { _inputProperties = value; SetParent(_inputProperties); }
        }

        [XmlIgnore]
        public IEnumerable<InputProperties> InputsAvailable
        {
            get
            {
                foreach (InputProperties inputP in InputProperties)
                {
                    if (inputP.Available.BoolValue)
                    {
                        yield return inputP;
                    }
                }
            }
        }

        /// <summary>
        /// The signal enum's member name is compared against each input's ItemRole.
        /// </summary>
        public InputProperties FindInput(SystemSignal signalName)
        {
            return FindInputWithRole(signalName.ToString());
        }

        /// <summary>
        /// The channel name is matched as an item role, so channel and role names share one
        /// namespace.
        /// </summary>
        public InputProperties FindInputWithChannelName(StringSpecValue channelName)
        {
            return FindInputWithRole(channelName.StringValue);
        }

        /// <summary>
        /// Returns the first input whose ItemRole equals the given text exactly, or null.
        /// </summary>
        public InputProperties FindInputWithRole(string itemRole)
        {
            foreach (InputProperties inputProps in _inputProperties)
            {
                if (inputProps.ItemRole.Equals(itemRole))
                {
                    return inputProps;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first input owning a connector with the given IO URI, e.g. "X_1.Ch" as built
        /// by Connector.ConnectedToIOUri, or null.
        /// </summary>
        public InputProperties FindInputWithConnector(string connectedToIOUri)
        {
            foreach (InputProperties inputProps in _inputProperties)
            {
                if (inputProps.FindConnector(connectedToIOUri) != null)
                {
                    return inputProps;
                }
            }
            return null;
        }

        public OutputProperties FindOutput(SystemSignal signalName)
        {
            return FindOutputWithRole(signalName.ToString());
        }

        /// <summary>
        /// Uses string == rather than Equals, so an output with a null ItemRole is passed over
        /// instead of raising an exception.
        /// </summary>
        public OutputProperties FindOutputWithRole(string itemRole)
        {
            foreach (OutputProperties outputProps in _outputProperties)
            {
                if (outputProps.ItemRole == itemRole)
                {
                    return outputProps;
                }
            }
            return null;
        }

        public OutputProperties FindOutputWithChannelName(StringSpecValue channelName)
        {
            return FindOutputWithRole(channelName.StringValue);
        }

        public OutputProperties FindOutputWithConnector(string connectedToIOUri)
        {
            foreach (OutputProperties outputProps in _outputProperties)
            {
                if (outputProps.FindConnector(connectedToIOUri) != null)
                {
                    return outputProps;
                }
            }
            return null;
        }

        /// <summary>
        /// The as cast turns an object of any other type into null, which the typed overload
        /// ignores.
        /// </summary>
        public override void Merge(object mergeObject)
        {
            Merge(mergeObject as RenteriaModuleProperties);
        }

        /// <summary>
        /// Merge order: Index and Available first, then addresses, inputs, outputs and finally the
        /// key/value table; a null source changes nothing.
        /// </summary>
        public virtual void Merge(RenteriaModuleProperties source)
        {
            if (source == null) return;
            this.Index.Merge(source.Index);
            this.Available.Merge(source.Available);
            // Each existing address merges with the source address that has the same ItemRole,
            // which may be null when the source has none.
            foreach (AutolabAddress aadr in this.RenteriaAddress)
            {
                aadr.Merge(FindModuleByItemRole(source.RenteriaAddress, aadr.ItemRole));
            }
            // Source addresses whose role is missing here are appended one by one, each append
            // rebuilding the array through the RenteriaAddress setter.
            foreach (AutolabAddress aadr0 in source.RenteriaAddress)
            {
                if (FindModuleByItemRole(this.RenteriaAddress, aadr0.ItemRole) == null)
                {
                    this.RenteriaAddress = AddItem(this.RenteriaAddress, aadr0);
                }
            }
            // The merged arrays are assigned through the setters so the new elements are passed to
            // SetParent.
            this.InputProperties = MergeArrays(source.InputProperties, this.InputProperties);
            this.OutputProperties = MergeArrays(source.OutputProperties, this.OutputProperties);

            // Key/value pairs from the source replace same-key entries here or are appended.
            this.MergeKeyValuePairs(source.KeyValueTable);
        }

        /// <summary>
        /// Passes the arguments to every address, then every input and output, and only then to the
        /// base class.
        /// </summary>
        internal override void foo(object[] args)
        {
            foreach (AutolabAddress aadr in this.RenteriaAddress)
            {
                aadr.foo(args);
            }
            foreach (InputProperties iP in this.InputProperties)
            {
                iP.foo(args);
            }
            foreach (OutputProperties oP in this.OutputProperties)
            {
                oP.foo(args);
            }
            base.foo(args);
        }

        /// <summary>
        /// Example: ItemRole "X" with Index 1 gives "X_1", the same text
        /// FindAvailableModuleByItemRoleUri(role, index) builds.
        /// </summary>
        protected override string GetItemRoleUri()
        {
            return string.Format("{0}_{1}", ItemRole, Index.IntValue);
        }

        /// <summary>
        /// Looks up a resource "RENTERIAMODULENAME_&lt;type&gt;", then the bare type name, and
        /// falls back to the key itself while printing it to the console. Reading RenteriaModule
        /// throws for an unknown type name, and so does ToString.
        /// </summary>
        public string GetDisplayName()
        {
            string key = "RENTERIAMODULENAME_" + RenteriaModule.ToString();
            string displayName = Properties.Resource.ResourceManager.GetString(key);
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = Properties.Resource.ResourceManager.GetString(RenteriaModule.ToString());
            }
            if (string.IsNullOrEmpty(displayName))
            {
                // Rebuilds the same key as above so the fallback shows the resource name to add.
                key = "RENTERIAMODULENAME_" + RenteriaModule.ToString();
                Console.WriteLine("Add: {0}", key);
                displayName = key;
            }
            return displayName;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }

        [XmlIgnore]
        public HRenteriaModuleBase HRenteriaModule
        {
            get { return _hRenteriaModule; }
            set { _hRenteriaModule = value; }
        }

        [Editor(typeof(GenericListOfKeyValuePairXml), typeof(UITypeEditor))]
        public KeyValuePairXml[] KeyValueTable
        {
            get { return _keyValueTable; }
            set { _keyValueTable = value; }
        }

        private KeyValuePairXml[] _keyValueTable = new KeyValuePairXml[0];
        #region KeyValueTable Helpers

        /// <summary>
        /// Upsert: a new key is appended, an existing key is replaced in place. Example: table [a,
        /// b] with input [b', c] becomes [a, b', c].
        /// </summary>
        private void MergeKeyValuePairs(KeyValuePairXml[] keyValuePairs)
        {
            foreach (KeyValuePairXml kvp in keyValuePairs)
            {
                if (!ContainsKeyValuePairXml(kvp.Key))
                {
                    KeyValueTable = AddItem(KeyValueTable, kvp);
                }
                else
                {
                    int index = IndexOfKeyValuePairXml(kvp.Key);
                    KeyValueTable[index] = kvp;
                }
            }
        }

        /// <summary>
        /// Returns the zero-based position of the first entry with the key, or -1 when none
        /// matches.
        /// </summary>
        private int IndexOfKeyValuePairXml(string key)
        {
            int index = 0;
            foreach (KeyValuePairXml kvp in this.KeyValueTable)
            {
                if (kvp.Key.Equals(key))
                {
                    return index;
                }
                index = index + 1;
            }
            return -1;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the stored entry is not a
        /// KeyValuePairXml&lt;T&gt;; a missing key yields null.
        /// </summary>
        public KeyValuePairXml<T> GetKeyValuePairXml<T>(string key)
        {
            return (KeyValuePairXml<T>)GetKeyValuePairXml(key);
        }

        public KeyValuePairXml GetKeyValuePairXml(string key)
        {
            foreach (KeyValuePairXml kvp in KeyValueTable)
            {
                if (kvp.Key.Equals(key))
                {
                    return kvp;
                }
            }
            return null;
        }

        public bool ContainsKeyValuePairXml(string key)
        {
            foreach (KeyValuePairXml kvp in KeyValueTable)
            {
                if (kvp.Key.Equals(key))
                {
                    return true;
                }
            }
            return false;
        }

        

        /// <summary>
        /// Adds or replaces a single entry through the same upsert path as Merge.
        /// </summary>
        public void SetKeyValuePairXml(KeyValuePairXml kvp)
        {
            MergeKeyValuePairs(new KeyValuePairXml[] { kvp });
        }

        /// <summary>
        /// Builds an array one shorter and skips the removed slot. Example: length 3 and index 1
        /// gives length 2, where slot 0 takes the old entry 0 and slot 1 takes the old entry 2. A
        /// missing key leaves the table as it is.
        /// </summary>
        public void RemoveKeyValuePairXml(string key)
        {
            int index = IndexOfKeyValuePairXml(key);
            if (index >= 0)
            {
                KeyValuePairXml[] newKeyValueTable = new KeyValuePairXml[this.KeyValueTable.Length - 1];
                for (int i = 0; i < newKeyValueTable.Length; ++i)
                {
                    KeyValuePairXml kvp = (i >= index) ? this.KeyValueTable[i + 1] : this.KeyValueTable[i];
                    newKeyValueTable[i] = kvp;
                }
                this.KeyValueTable = newKeyValueTable;
            }
        }
        #endregion

        /// <summary>
        /// Comparison for sorting: a module ranks by its type's position in the list, so PGSTAT302N
        /// (position 0) sorts before DIO48 (position 21). Both modules must hold valid type names.
        /// </summary>
        public static int RankModules(RenteriaModuleProperties m1, RenteriaModuleProperties m2)
        {
            List<RenteriaModule> rank = new List<RenteriaModule>(){
                    RenteriaModule.PGSTAT302N, 
                    RenteriaModule.PGSTAT302F, 
                    RenteriaModule.PGSTAT302, 
                    RenteriaModule.PGSTAT30,
                    RenteriaModule.PGSTAT30_9,
                    RenteriaModule.PGSTAT128N, 
                    RenteriaModule.PGSTAT12, 
                    RenteriaModule.PGSTAT100N, 
                    RenteriaModule.PGSTAT100, 
                    RenteriaModule.PGSTAT100_9, 
                    RenteriaModule.PGSTAT101, 
                    RenteriaModule.M101, 
                    RenteriaModule.µRenteria_III, 
                    RenteriaModule.µRenteria_II, 
                    RenteriaModule.PGSTAT204, 
                    RenteriaModule.M204, 
                    RenteriaModule.RENTERIA_IMP, 
                    RenteriaModule.PGSTAT20, 
                    RenteriaModule.PGSTAT10, 
                    RenteriaModule.PSTAT10, 
                    RenteriaModule.PGSTAT797, 
                    RenteriaModule.DIO48, 
                    RenteriaModule.DIO24, 
                    RenteriaModule.DAC164, 
                    RenteriaModule.ADC164, 
                    RenteriaModule.IA, 
                    RenteriaModule.CBA,
                    RenteriaModule.FRA2,
                    RenteriaModule.IASimulator,
                    RenteriaModule.ADC10M,
                    RenteriaModule.ADC750,
                    RenteriaModule.ADC750r4,
                    RenteriaModule.SCAN250,
                    RenteriaModule.SCANGEN,
                    RenteriaModule.BA, 
                    RenteriaModule.BIPOT_ARRAY, 
                    RenteriaModule.ECD, 
                    RenteriaModule.F20, 
                    RenteriaModule.I20, 
                    RenteriaModule.PowerPStat, 
                    RenteriaModule.BOOSTER20A, 
                    RenteriaModule.BOOSTER10A, 
                    RenteriaModule.EQCM, 
                    RenteriaModule.pX1000, 
                    RenteriaModule.pX, 
                    RenteriaModule.Ecn, 
                    RenteriaModule.External, 
                    RenteriaModule.External_ADC3_DAC3,
                    RenteriaModule.IME303, 
                    RenteriaModule.IME663
                };
            // Reading RenteriaModule throws for an unknown type name, so both modules must hold a
            // valid name.
            int idx1 = rank.IndexOf(m1.RenteriaModule);
            int idx2 = rank.IndexOf(m2.RenteriaModule);
            // Unlisted types get 100, beyond the 50 listed positions, so they sort after every
            // listed type.
            if (idx1 == -1) idx1 = 100;
            if (idx2 == -1) idx2 = 100;
            // The same type, or two unlisted types, are ordered by Index instead, e.g. index 0
            // before index 1.
            if (idx1 == idx2)
            {
                idx1 = m1.Index.IntValue;
                idx2 = m2.Index.IntValue;
            }
            return idx1.CompareTo(idx2);
        }
    }
}
