/*
 * Wraps an int as a spec value so it can take part in Override-driven merging.
 */
namespace LanvaVan.Renteria.RenteriaHardware
{
    [System.ComponentModel.TypeConverter(typeof(IntSpecValueTypeConverter))]
    public class IntSpecValue : SpecValue
    {
        [System.Xml.Serialization.XmlIgnore]
        public int IntValue
        {
            get;
            set;
        }

        public IntSpecValue() { }

        public IntSpecValue(int value):base()
        {
            IntValue = value;
        }

        public override object Value
        {
            get { return IntValue; }
            // Convert.ToInt32 accepts strings and other numbers, rounding 2.5 to 2 and 3.5 to 4;
            // null becomes 0.
            set { IntValue = System.Convert.ToInt32(value); }
        }

    }
}
