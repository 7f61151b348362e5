using System;
using LanvaVan.Renteria.Apk;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class HEISetpointFra : HEISetpoint
    {
        /// <summary>
        /// This protected Constructor should not used. It's only used
        /// because the base class is HDllObject
        /// </summary>
        protected HEISetpointFra()
            : this("", 1, "")
        {

        }

        /// <summary>
        /// Constructor
        /// <param name="propertyName">Name of the Property e.g. I_Applied</param>
        /// <param name="dividefactorForResulting">Depending to the Hardware set <see cref="SetPoint_Resulting"/> through this Factor.</param>
        /// </summary>
        public HEISetpointFra(string propertyName, double dividefactorForResulting, string unit)
            : base(propertyName, dividefactorForResulting, new FraSetpointConvert(), unit)
        {
        }

        /// <summary>
        /// This Constructor is used during deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected HEISetpointFra(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Create a new Instance of a Inheriting Class from HEmbeddedObject
        /// </summary>
        /// <param name="fcl"></param>
        /// <returns></returns>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // No embedded object is ever created for this setpoint; callers receive null.
            return null;
        }

        /// <summary>
        /// Releases the Connection to the Setpoint
        /// </summary>
        /// <returns>Successcode of the function called</returns>
        public override int ReleaseConnection()
        {
            // Reports 1 without doing anything, since this setpoint holds no connection.
            return 1;
        }


        /// <summary>
        /// You dont need to set Actual - you can ignore this property
        /// </summary>
        public override double SetPoint_Actual
        {
            get
            {
                throw new ApkException("Cannot get actual setpoint of SetpointFra");
            }
            // Writes are accepted and discarded, so generic code that assigns the setpoint keeps
            // running, while any read still throws.
            set
            {
            }
        }

        /// <summary>
        /// You don't need to Set the SetPoint_Resulting Property by calling a Dll Function, 
        /// you can ignore this function.
        /// </summary>
        public override double SetPoint_Resulting
        {
            get
            {
                // Both directions throw here, unlike SetPoint_Actual, so a caller must not touch
                // this property for this type.
                throw new ApkException("Cannot get resulting setpoint of SetpointFra");
            }
            set
            {
                throw new ApkException("Cannot set resulting setpoint of SetpointFra");
            }
        }


        /// <summary>
        /// This Value is needed when autoranging is turned on and an experiment has started.
        /// Maps the Max Voltage
        /// </summary>
        public override double Max_ActualSetpointValue
        {
            get
            {
                // Fixed bound that ignores the divide factor and unit given to the constructor;
                // with Min this gives a 20 V span.
                return 10.0;
            }
        }

        /// <summary>
        /// This Value is needed when autoranging is turned on and an experiment has started.
        /// Maps the Min Voltage 
        /// </summary>
        public override double Min_ActualSetpointValue
        {
            get
            {
                return -10.0;
            }
        }

        #region Nested type: EISetpointFraDescriptor
        /// <summary>
        /// Defines a GetSetValueDecriptor
        /// </summary>
        public class EISetpointFraDescriptor : GetSetValueDescriptor
        {
            public EISetpointFraDescriptor(HEISetpointFra eiSetpoint)
                : base(eiSetpoint)
            {
            }

            private HEISetpointFra HEISetpointFra
            {
                // Yields null if Target is not an HEISetpointFra.
                get { return Target as HEISetpointFra; }
            }

            #region IGetSetValueDescriptor Members

            public override GetSetValues GetSetValues()
            {
                return base.GetSetValues();
            }

            public override int GetValueID(string name)
            {
                // Every name, including null or empty, maps to -1 because no value names are
                // supported.
                return -1;
            }

            public override System.Collections.Generic.List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }

            public class ValueNames
            {
                internal static System.Collections.Generic.List<string> GetSupportValueNames()
                {
                    // A new empty list on each call, so a caller that adds names to it changes no
                    // other caller's list.
                    return new System.Collections.Generic.List<string>();
                }
            }

            #endregion
        }
        #endregion

        public override GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            // Each call builds a separate descriptor around this instance.
            return new EISetpointFraDescriptor(this);
        }
    }
}
