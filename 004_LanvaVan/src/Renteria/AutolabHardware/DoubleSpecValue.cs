using System;
using System.Xml.Serialization;

using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    [TypeConverter(typeof(DoubleSpecValueTypeConverter))]
    public class DoubleSpecValue : SpecValue
    {
        public DoubleSpecValue()
        {
        }
        /// <summary>
        /// Sets DblValue only. Override keeps its default.
        /// </summary>
        public DoubleSpecValue(double value)
        {
            DblValue = value;
        }
        public DoubleSpecValue(double value, bool toOverride)
        {
            DblValue = value;
            Override = toOverride;
        }



        public override object Value
        {
            get
            {
                return DblValue;
            }
            set
            {
                DblValue = Convert.ToDouble(value);
            }
        }


        /// <summary>
        /// Not serialized, because it holds the same data as Value.
        /// </summary>
        [XmlIgnore]
        public double DblValue{get;set;}
    }
}
