/*
 * Supplies the property-grid drop-down for signal names: every SystemSignal enum name, then
 * Channel1 through Channel15, then "User defined".
 */
namespace LanvaVan.Renteria.RenteriaHardware
{
    public class SignalNameConverter : System.ComponentModel.StringConverter
    {

        //We want to indicate in the designer that
        //this PropertyConverter type does provide a standard set of values.
        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection  GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (SystemSignal ss in System.Enum.GetValues(typeof(SystemSignal)))
                list.Add(ss.ToString());
            // The loop stops before 16, so Channel16 is not offered.
            for (int i = 1; i < 16;i++ )
                list.Add(string.Format("Channel{0}",i));
            list.Add("User defined");
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(list);
        }

        public override bool GetStandardValuesExclusive(
          System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning false lets the user type a name that is not in the list.
            return false;
        }
    }
}
