/*
 * Input coupling: AC is 0 and DC is 1.
 */
namespace LanvaVan.Renteria
{
    public enum InputCoupling
    {
        AC_Coupled=0,
        DC_Coupled=1
    }
}
