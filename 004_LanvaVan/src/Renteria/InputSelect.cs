/*
 * Input source: internal is 0 and external is 1.
 */
namespace LanvaVan.Renteria
{
    public enum InputSelect
    {      
        Internal = 0,
        External = 1
    } 
}
