/*
 * Translates embedded property identifiers of type EI_PROPERTY_ID into EI_Property values, in this
 * direction only. Fifteen of the twenty-five codes are mapped. The AC potential and current,
 * charge, DC and array voltages, and the DSG, SG and EXT setpoints have no case and raise
 * ApkException.
 */
namespace LanvaVan.Renteria
{
    internal class EIPropertyConvert
    {
        public enum EI_PROPERTY_ID : int
        {
            EI_POTENTIAL = 0,
            EI_POTENTIALdivX = 1,
            EI_AC_POTENTIAL = 2,
            EI_CURRENT = 3,
            EI_AC_CURRENT = 4,
            EI_CHARGE = 5,
            EI_XTRA_VOLT1 = 6,
            EI_XTRA_VOLT2 = 7,
            EI_XTRA_VOLT3 = 8,
            EI_XTRA_VOLT4 = 9,
            EI_XTRA_VOLT5 = 10,
            EI_XTRA_VOLT6 = 11,
            EI_DC_VOLT1 = 12,
            EI_DC_VOLT2 = 13,
            EI_ARRAY_VOLT1 = 14,
            EI_ARRAY_VOLT2 = 15,
            EI_SP_E_STATIC = 16,
            EI_SP_E_DYNAMIC = 17,
            EI_SP_E_AC = 18,
            EI_SP_E_DSG = 19,
            EI_SP_E_SG = 20,  
            EI_SP_E_EXT = 21,
            EI_CALC_CHARGE = 22,
            EI_CALC_TIME = 23,
            EI_CALC_SP = 24
        }

        /// <summary>
        /// The switch matches by value, so the cases can appear in any order. Adding a mapping only
        /// needs a new case before the default branch.
        /// </summary>
        public static EI_Property ToEIProperty(EI_PROPERTY_ID p)
        {
            switch (p)
            {
                case (EI_PROPERTY_ID.EI_CURRENT):
                    return EI_Property.Current;
                case (EI_PROPERTY_ID.EI_POTENTIAL):
                    return EI_Property.Potential;
                case (EI_PROPERTY_ID.EI_CALC_TIME):
                    return EI_Property.Time;
                case (EI_PROPERTY_ID.EI_CALC_SP):
                    return EI_Property.CalcSetpoint;
                case (EI_PROPERTY_ID.EI_CALC_CHARGE):
                    return EI_Property.CalcCharge;
                case (EI_PROPERTY_ID.EI_SP_E_STATIC):
                    return EI_Property.RawSetpoint_E_Static;
                case (EI_PROPERTY_ID.EI_SP_E_DYNAMIC):
                    return EI_Property.RawSetpoint_E_Dynamic;
                case (EI_PROPERTY_ID.EI_SP_E_AC):
                    return EI_Property.RawSetpoint_E_AC;
                case (EI_PROPERTY_ID.EI_POTENTIALdivX):
                    return EI_Property.PotentialdivX;
                // The six extra voltage inputs map one-to-one and in the same order onto
                // UserDefined1 to UserDefined6.
                case (EI_PROPERTY_ID.EI_XTRA_VOLT1):
                    return EI_Property.UserDefined1;
                case (EI_PROPERTY_ID.EI_XTRA_VOLT2):
                    return EI_Property.UserDefined2;
                case (EI_PROPERTY_ID.EI_XTRA_VOLT3):
                    return EI_Property.UserDefined3;
                case (EI_PROPERTY_ID.EI_XTRA_VOLT4):
                    return EI_Property.UserDefined4;
                case (EI_PROPERTY_ID.EI_XTRA_VOLT5):
                    return EI_Property.UserDefined5;
                case (EI_PROPERTY_ID.EI_XTRA_VOLT6):
                    return EI_Property.UserDefined6;
                // An unmapped code reaches this branch; for example, EI_AC_CURRENT (4) throws
                // here.
                default:
                    throw new ApkException("EIPropertyConvert.ToEIProperty: Unknown ADK_EI_Property");
            }
        }
    }
}
