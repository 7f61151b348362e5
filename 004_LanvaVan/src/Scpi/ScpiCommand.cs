/*
 * Models a node in a tree of SCPI commands, with a mnemonic, parameters, response parameters,
 * child commands and a parent link. BuildScpiString walks up the parents to form a colon-joined
 * command string. Execute hands the command to ScpiEngine, Clone and CloneAll copy it, and Load
 * reads one from an XML file.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Utils;
using System.Xml.Serialization;

namespace LanvaVan.Scpi {
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [XmlInclude(typeof(ScpiIndexedCommand))]
    public class ScpiCommand {
        private ScpiCommand _parent;
        private ScpiCommandCollection _scpiCommands;
        private ScpiParameterCollection _scpiParameters;
        private ScpiParameterCollection _scpiResponseParameters;
        private String _mnemonic = "";

        public ScpiCommand() {
            _scpiCommands = new ScpiCommandCollection(this);
            _scpiParameters = new ScpiParameterCollection();
            _scpiResponseParameters = new ScpiParameterCollection();
        }

        public virtual string Execute(IScpiCommunication scpiCommunication) {
            return ScpiEngine.ProcessCommand(this, scpiCommunication);
        }

        public String Mnemonic {
            get { return _mnemonic; }
            set { _mnemonic = value; }
        }

        public ScpiCommandCollection ScpiCommands {
            get { return _scpiCommands; }
            set { _scpiCommands = value; }
        }

        /// <summary>
        /// Excluded from XML, so the loop from parent to children and back to the parent is not
        /// serialized.
        /// </summary>
        [XmlIgnore]
        public ScpiCommand Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        public Boolean IsQuery {
            get {
                // A question mark at position 0 does not count: "*IDN?" is a query (index 4), but
                // "?" alone is not.
                return Mnemonic.IndexOf("?") > 0;
            }
        }

        public ScpiParameterCollection Parameters {
            get { return _scpiParameters; }
            set { _scpiParameters = value; }
        }

        public ScpiParameterCollection ResponseParameters {
            get { return _scpiResponseParameters; }
            set { _scpiResponseParameters = value; }
        }

        public static ScpiCommand Load(String xmlFile) {
            return (ScpiCommand)XmlSerialize.Load(xmlFile, typeof(ScpiCommand));
        }

        public virtual ScpiCommand Clone() {
            ScpiCommand clone = new ScpiCommand();
            clone.Mnemonic = Mnemonic;
            clone.Parameters = Parameters.Clone();
            clone.ResponseParameters = ResponseParameters.Clone();
            // The parent chain is cloned upward as well, so the clone builds the same prefix in
            // BuildScpiString without sharing the original parent objects.
            if (Parent != null)
                clone.Parent = Parent.Clone();
            return clone;
        }

        public virtual ScpiCommand CloneAll() {
            ScpiCommand clone = this.Clone();
            // Children are copied with Clone, not CloneAll, so only one level of children is
            // copied.
            foreach (ScpiCommand sc in ScpiCommands) {
                clone.ScpiCommands.Add(sc.Clone());
            }
            return clone;
        }

        public virtual String GetScpiString() {
            if (ScpiParameterCollectionTypeConverter.ConvertFrom(this.Parameters) != "")
                return Mnemonic + " " + ScpiParameterCollectionTypeConverter.ConvertFrom(this.Parameters);
            else
                return Mnemonic;
        }

        public String BuildScpiString() {
            String str = "";
            if (Parent != null) {
                // A parent named Root adds nothing and also stops the walk, so any ancestors above
                // it are skipped. Example: for Root > SYST > ERR?, the parent yields "SYST" and
                // this node then yields "SYST:ERR?". A parent's own parameters are included in its
                // part.
                if(!Parent.Mnemonic.Equals("Root")) str += Parent.BuildScpiString();
                if (!str.Equals("")) str += ":";
            }
            str += this.GetScpiString();
            return str;
        }
    }

}
