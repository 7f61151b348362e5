/*
 * Describes a link from this item to a channel on another module: ConnectedTo holds the module
 * role, Index the instance number and ChannelName the channel. IsSpecified decides whether the URI
 * properties and ToString build real values or return "not specified.". The module URI uses the
 * same "role_index" form as RenteriaModuleProperties.GetItemRoleUri, and the IO URI is what the
 * FindInputWithConnector and FindOutputWithConnector lookups compare against.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.RenteriaHardware
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Connector
    {
        /// <summary>
        /// The constructor overwrites this initial text with "Connection 1", so a new connector
        /// never shows it.
        /// </summary>
        string _name = "Name of the connector.";

        [TypeConverter(typeof(ModuleRoleConverter))]
        public StringSpecValue ConnectedTo { get; set; } = new StringSpecValue();

        public IntSpecValue Index { get; set; } = new IntSpecValue(0);

        [TypeConverter(typeof(ItemRoleConverter))]
        public StringSpecValue ChannelName { get; set; } = new StringSpecValue();

        public Connector()
        {
            Name = "Connection 1";
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// A connector counts as specified only when both the ConnectedTo value and the channel
        /// name are non-empty; either one empty makes all derived strings "not specified.".
        /// </summary>
        public bool IsSpecified
        {
            get
            {
                if (ConnectedTo.Value.Equals("") || ChannelName.StringValue.Equals("")) return false;
                return true;
            }
        }

        [XmlIgnore]
        public string ConnectedToModuleUri 
        {
            get
            {
                if (this.IsSpecified)
                {
                    // Example: ConnectedTo "X" with Index 1 gives "X_1".
                    return string.Format("{0}_{1}", ConnectedTo.Value, Index.IntValue);
                }
                else
                {
                    return "not specified.";
                }
            }
        }

        [XmlIgnore]
        public string ConnectedToIOUri
        {
            get
            {
                if (!IsSpecified)
                {
                    return "not specified.";
                }
                else
                {
                    // Appends the channel to the module URI, e.g. "X_1" and channel "Ch" give
                    // "X_1.Ch".
                    return string.Format("{0}.{1}", ConnectedToModuleUri, ChannelName.StringValue);
                }
            }
        }

        public override string ToString()
        {
            if (IsSpecified)
            {
                return string.Format("{0}[{1}]", ConnectedTo.Value, ChannelName.StringValue);
            }
            else
            {
                return "not specified.";
            }
        }

        #region Merge
        /// <summary>
        /// Only ConnectedTo and ChannelName take values from the source; Index and Name keep their
        /// current values, and a null source leaves everything unchanged.
        /// </summary>
        public virtual void Merge(Connector source)
        {
            if (source == null) return;
            this.ConnectedTo.Merge(source.ConnectedTo);
            this.ChannelName.Merge(source.ChannelName);
        }

        /// <summary>
        /// Returns the first connector whose Name matches exactly (case-sensitive), or null when no
        /// name matches.
        /// </summary>
        public static Connector Find(Connector[] source, string name)
        {
            foreach (Connector c in source)
            {
                if (c.Name.Equals(name))
                    return c;
            }
            return null;
        }
        #endregion

        public void foo(object[] args)
        {}
    }
}
