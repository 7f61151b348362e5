/*
 * Holds one yes/no setting as a SpecValue, storing it in the typed BoolValue and exposing it
 * through the untyped Value that the base class works with.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.RenteriaHardware
{
    [TypeConverter(typeof(BoolSpecValueTypeConverter))]
    public class BooleanSpecValue : SpecValue
    {
        public BooleanSpecValue()
        { }

        public BooleanSpecValue(bool value)
        {
            BoolValue = value;
        }

        public override object Value
        {
            get { return BoolValue; }
            // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the text
            // "True"/"False"; other input throws.
            set { BoolValue = Convert.ToBoolean(value); }
        }

        [XmlIgnore]
        public bool BoolValue { get; set; }
    }
}
