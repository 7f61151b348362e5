/*
 * Defines a setpoint type that always passes a new Dac164Convert converter to the HEISetpoint
 * base; the shorter constructors chain down to the three-argument one.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace LanvaVan.Renteria
{   
    [Serializable]
    public class HEISetpointDac164 : HEISetpoint
    {
        /// <summary>
        /// Chains with an empty unit, so the setpoint ends up named "noname".
        /// </summary>
        protected HEISetpointDac164() : this("")
        { }
        public HEISetpointDac164(string unit) : this("noname", unit) 
        { }

        private HEISetpointDac164(string propertyName, string unit)
            : this(propertyName, 0, unit)
        { 
            // The chained call passes 0 as the divide factor, and this line then sets it to 1.
            this.DividefactorForResulting = 1;
        }
        public HEISetpointDac164(string propertyName, double dividefactorForResulting, string unit)
            : base(propertyName, dividefactorForResulting, new Dac164Convert(), unit)
        {
            
        }
        /// <summary>
        /// Deserialization constructor that hands the stored state to the base class.
        /// </summary>
        protected HEISetpointDac164(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
