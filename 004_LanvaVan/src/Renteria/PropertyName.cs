/*
 * Declares property and setpoint identifiers and maps three system signal names to setpoint
 * identifiers. EI_Setpoint takes its four shared members from EI_Property, so those values always
 * match, and it adds E_SG (20) and E_EXT (21).
 */
using System;

namespace LanvaVan.Renteria
{
    public class PropertyName
    {
        /// <summary>
        /// Codes 12 to 15, 20 and 21 have no member here, and Unknown takes 25.
        /// </summary>
        public enum EI_Property : int //see EI_PROPERTY_ID
        {
            Potential = 0,
            PotentialdivX = 1,
            ACPotential = 2,
            Current = 3,
            ACCurrent = 4,
            QMeas = 5,
            UserDefined1 = 6,
            UserDefined2 = 7,
            UserDefined3 = 8,
            UserDefined4 = 9,
            UserDefined5 = 10,
            UserDefined6 = 11,
            RawSetpoint_E_Static = 16,
            RawSetpoint_E_Dynamic = 17,
            RawSetpoint_E_AC = 18,
            RawSetpoint_E_DSG = 19,
            CalcCharge = 22,
            Time = 23,
            CalcSetpoint = 24,
            Unknown = 25
        }

        public enum EI_Setpoint : int
        {
            Static = EI_Property.RawSetpoint_E_Static,
            Dynamic = EI_Property.RawSetpoint_E_Dynamic,
            Ac = EI_Property.RawSetpoint_E_AC,
            E_DSG = EI_Property.RawSetpoint_E_DSG,
            E_SG = 20,
            E_EXT = 21,
        }
        
        /// <summary>
        /// Matches by ordinal, case-sensitive comparison with each signal's ToString text.
        /// OffsetSetpoint gives 16, FastSetpoint 17 and ACSetpoint 18. Any other name, including
        /// null, throws ArgumentException.
        /// </summary>
        public static int ConvertToEmbeddedId(string propertyName)
        {
            if (propertyName == SystemSignal.OffsetSetpoint.ToString())
            {
                return (int)EI_Property.RawSetpoint_E_Static;
            }
            else if (propertyName == SystemSignal.FastSetpoint.ToString())
            {
                return (int)EI_Property.RawSetpoint_E_Dynamic;
            }
            else if (propertyName == SystemSignal.ACSetpoint.ToString())
            {
                return (int)EI_Property.RawSetpoint_E_AC;
            }
            else
            {
                throw new ArgumentException(String.Format("Cannot convert {0} to embedded id", propertyName));
            }
        }
    }
}
