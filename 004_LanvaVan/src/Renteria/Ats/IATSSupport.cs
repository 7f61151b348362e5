/*
 * Lets an object hand out its AtsSupport through GetAtsSupport.
 */
using LanvaVan.Utils.Datastore;


namespace LanvaVan.Renteria.Ats
{
    public interface IAtsSupport
    {
        AtsSupport GetAtsSupport();               
    }
}
