/*
 * Wraps a string as a spec value so it can take part in Override-driven merging.
 */
namespace LanvaVan.Renteria.RenteriaHardware
{
    [System.ComponentModel.TypeConverter(typeof(StringSpecValueTypeConverter))]
    public class StringSpecValue : SpecValue
    {
        private string _value = "";

        public StringSpecValue() { }

        public StringSpecValue(string value)
        {
            _value = value;
        }

        public override object Value
        {
            get { return _value; }
            // Convert.ToString turns null into an empty string and any other object into its text.
            set { _value = System.Convert.ToString(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string StringValue
        {
            get { return System.Convert.ToString(Value); }
            set { Value = value; }
        }

        public override string ToString()
        {
            // base.ToString comes from object and gives the full type name, e.g.
            // "LanvaVan.Renteria.RenteriaHardware.StringSpecValue(=abc)" for the value abc.
            return string.Format("{0}(={1})",base.ToString(),StringValue);
        }

    }
}
