/*
 * Holds the settings of one input or output signal: availability, scale (Multiplier, Offset),
 * unit, channel, process value ids and an array of connectors, with most fields wrapped in spec
 * values so a later configuration layer can override them. Merge folds another IOProperties into
 * this one field by field, matching connectors by name and appending the ones this side lacks.
 * ToString builds a display name, preferring front-panel port labels looked up through
 * FrontPanelName when this object sits under a RenteriaModuleProperties inside a RenteriaModules,
 * and otherwise using ItemRole with connector text. Parent must be set before ToString for the
 * panel naming to apply.
 */
using LanvaVan.Renteria.AutolabHardware;
namespace LanvaVan.Renteria.RenteriaHardware
{
    public class IOProperties : ModuleProperties
    {
        #region Fields

        private BooleanSpecValue _available = new BooleanSpecValue(true);
        private StringSpecValue _name = new StringSpecValue("");
        /// <summary>
        /// Starts as an empty array, not null, so the loops over Connectors below run zero times on
        /// a fresh object.
        /// </summary>
        public Connector[] Connectors {get;set;} = new Connector[0];
        private string _unit = "x";
        private DoubleSpecValue _multiplier = new DoubleSpecValue(1.0);
        private DoubleSpecValue _offset = new DoubleSpecValue(0.0);
        private IntSpecValue _channel=new IntSpecValue(-1);
        private IntSpecValue _propertyType = new IntSpecValue(0); // No property class, means old Properties.
        private int _getValueId = -1; // Process value id to obtain the value
        private int _setValueId = -1; // Process value id to set the value
        #endregion

        #region Used by XML Serialization

        public BooleanSpecValue Available 
        { 
            get { return _available; } 
            set { _available = value; } 
        }

        /// <summary>
        /// Use ItemRoleUri in stead of Name. Left for serialization purpose
        /// </summary>
        public StringSpecValue Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public DoubleSpecValue Multiplier
        {
            get { return _multiplier; }
            set { _multiplier = value; }
        }

        public DoubleSpecValue Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public IntSpecValue Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// 0=no property class, provide compatibility with the Properties class
        /// </summary>
        public IntSpecValue PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; }
        }

        /// <summary>
        /// Overridden only to attach SignalNameConverter, which offers a drop-down of signal names
        /// in a property grid; getting and setting pass straight to the base field.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(SignalNameConverter))]
        public override string ItemRole
        {
            get
            {
                return base.ItemRole;
            }
            set
            {
                base.ItemRole = value;
            }
        }

        /// <summary>
        /// Process value id to obtain the value
        /// </summary>
        public int GetValueId 
        { 
            get { return _getValueId; }
            set { _getValueId = value; }
        }

        /// <summary>
        /// Process value id to set the value
        /// </summary>
        public int SetValueId 
        { 
            get { return _setValueId; }
            set { _setValueId = value; }
        }


        /// <summary>
        /// Returns the first connector whose ConnectedToIOUri equals the argument by case-sensitive
        /// ordinal comparison, or null when none matches or the array is empty.
        /// </summary>
        public Connector FindConnector(string connectedToIOUri)
        {
            foreach (Connector c in Connectors)
                if (c.ConnectedToIOUri.Equals(connectedToIOUri))
                    return c;
            return null;
        }

        /// <summary>
        /// Return an enumerator of all connectors with their References
        /// implemented.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.IEnumerable<Connector> SpecifiedConnectors
        {
            // Runs lazily: Connectors is read when enumeration starts, not when the property is
            // read, so a connector added in between is still seen.
            get
            {
                foreach (Connector c in Connectors)
                    if (c.IsSpecified)
                        yield return c;
            }
        }

        /// <summary>
        /// Replaces the array with one a slot longer, copying the old entries and putting c last;
        /// e.g. three connectors become four with c at index 3. The object itself is stored, so the
        /// source it came from and this instance share it.
        /// </summary>
        private void AddConnector(Connector c)
        {
            Connector[] newArray = new Connector[Connectors.Length + 1];
            Connectors.CopyTo(newArray, 0);
            newArray[Connectors.Length] = c;
            Connectors = newArray;
        }

        #endregion

        #region Methods

        /// <summary>
        /// When the grandparent is a RenteriaModules and the parent a RenteriaModuleProperties, lists
        /// the front-panel names of specified connectors for every available main module. Otherwise
        /// it falls back to the ItemRole plus connector text.
        /// </summary>
        public override string ToString()
        {
            string ports = string.Empty;

            // Try with module dependent naming
            if (Parent != null && Parent.Parent != null)
            {
                // Both casts must succeed, the grandparent as a RenteriaModules and the parent as
                // a RenteriaModuleProperties; otherwise the general naming below is used.
                RenteriaModules configModules = Parent.Parent as RenteriaModules;
                RenteriaModuleProperties parentModules = Parent as RenteriaModuleProperties;
                if (configModules != null && parentModules != null)
                {
                    ports = string.Empty;
                    // Labels are gathered for each available main module and each specified
                    // connector, so two main modules with one specified connector each can give
                    // two labels joined by a comma.
                    configModules.GetAvailableMainModules().ForEach(
                        delegate(RenteriaModuleProperties amp)
                        {
                            foreach (Connector c in Connectors)
                            {
                                if (c.IsSpecified)
                                {
                                    if (!string.IsNullOrEmpty(ports))
                                        ports += ",";
                                    // For example a PGSTAT302N with ConnectedTo "Adc" and channel
                                    // "Channel4" gives "ADC164 →2".
                                    string panelName = FrontPanelName(
                                        amp.RenteriaModule, c.ConnectedTo.StringValue, c.ChannelName.StringValue);
                                    // "Unavailable" is the value FrontPanelName returns for no
                                    // match, so the two strings must stay identical.
                                    if (!panelName.Equals("Unavailable"))
                                        ports += panelName;
                                }
                            }
                        });
                    // When no label was produced, fall through to the general naming instead of
                    // returning an empty string.
                    if (!string.IsNullOrEmpty(ports))
                        return ports;
                }
            }

            // General naming
            string msg = string.Format("{0}", ItemRole);
            // An unavailable IO is indented and marked with a leading dash; e.g. ItemRole "Vout"
            // with Available false and no specified connectors yields "  -Vout".
            if (!Available.BoolValue)
                msg = "  -" + msg;
            foreach (Connector c in Connectors)
            {
                if (c.IsSpecified)
                    msg += string.Format("(-{0})", c);
            }
            return msg;
        }

        /// <summary>
        /// Maps a module type plus submodule and channel names to a front-panel label, matching
        /// case-sensitively. Any module type not listed, and any submodule and channel pair not
        /// handled for that type, leave the result at "Unavailable".
        /// </summary>
        private static string FrontPanelName(RenteriaModule module, string submodule, string channel)
        {
            string rv = "Unavailable";
            switch (module)
            {
                case RenteriaModule.µRenteria_II:
                case RenteriaModule.µRenteria_III:
                case RenteriaModule.PGSTAT101:
                case RenteriaModule.PGSTAT204:
                case RenteriaModule.M101:
                case RenteriaModule.M204:
                case RenteriaModule.RENTERIA_IMP:
                    // In this group only Channel3 has a label; Channel4 stays "Unavailable".
                    if (submodule.Equals("Dac") && channel.Equals("Channel3"))
                        rv = "Vout";
                    else if (submodule.Equals("Adc") && channel.Equals("Channel3"))
                        rv = "Vin";
                    break;
                case RenteriaModule.PGSTAT10:
                case RenteriaModule.PGSTAT12:
                case RenteriaModule.PGSTAT20:
                case RenteriaModule.PGSTAT30:
                case RenteriaModule.PGSTAT100:
                case RenteriaModule.PGSTAT302N:
                case RenteriaModule.PGSTAT128N:
                case RenteriaModule.PGSTAT302:
                case RenteriaModule.PGSTAT302F:
                case RenteriaModule.PGSTAT100N:
                    if (submodule.Equals("Dac") && channel.Equals("Channel3"))
                        rv = "DAC164 ←1";
                    else if (submodule.Equals("Dac") && channel.Equals("Channel4"))
                        rv = "DAC164 ←2";
                    else if (submodule.Equals("Adc") && channel.Equals("Channel3"))
                        rv = "ADC164 →1";
                    else if (submodule.Equals("Adc") && channel.Equals("Channel4"))
                        rv = "ADC164 →2";
                    break;
                // Uses the same DAC164 and ADC164 names as the group above but numbers the ports 3
                // and 4 instead of 1 and 2.
                case RenteriaModule.PGSTAT30_9:
                case RenteriaModule.PGSTAT100_9:
                    if (submodule.Equals("Dac") && channel.Equals("Channel3"))
                        rv = "DAC164 ←3";
                    else if (submodule.Equals("Dac") && channel.Equals("Channel4"))
                        rv = "DAC164 ←4";
                    else if (submodule.Equals("Adc") && channel.Equals("Channel3"))
                        rv = "ADC164 →3";
                    else if (submodule.Equals("Adc") && channel.Equals("Channel4"))
                        rv = "ADC164 →4";
                    break;
            }
            return rv;
        }


        public override void Merge(object mergeObject)
        {
            // Any object that is not an IOProperties becomes null here, and the typed overload
            // then returns without changing anything.
            Merge(mergeObject as IOProperties);
        }

        public virtual void Merge(IOProperties source)
        {
            if (source == null)
                return;
            // Each spec value copies the source's value only when the source has Override set, so
            // fields the source leaves unflagged keep this instance's value.
            Available.Merge(source.Available);
            Name.Merge(source.Name);
            // Unit is a plain string and follows a different rule: any non-empty source unit
            // replaces this one, with no Override flag involved.
            if (!string.IsNullOrEmpty(source.Unit))
                Unit = source.Unit;
            Multiplier.Merge(source.Multiplier);
            Offset.Merge(source.Offset);
            Channel.Merge(source.Channel);
            PropertyType.Merge(source.PropertyType);

            // We assume the structure of "this" is what we want.
            foreach (Connector c in Connectors)
            {
                // Existing connectors are merged first with the source connector of the same name;
                // the result of Find is passed on even when no name matches.
                c.Merge(Connector.Find(source.Connectors, c.Name));
            }
            // Then source connectors whose names are absent here are appended, so a connector
            // present only in the source ends up at the end of the array.
            foreach (Connector c in source.Connectors)
            {
                if (Connector.Find(Connectors, c.Name) == null)
                    AddConnector(c);
            }
        }
        #endregion
    }
}
