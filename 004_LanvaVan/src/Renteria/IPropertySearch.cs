/*
 * Looks up a property of type T, which must derive from HProperty. Lookup can use a role URI or
 * system signal alone, or a module given as a role string, a module object, or a role plus an
 * index, paired with a signal role or system signal.
 */
namespace LanvaVan.Renteria
{
    public interface IPropertySearch<T> where T : HProperty
    {
        T SearchProperty(string itemRoleUri);
        T SearchProperty(SystemSignal systemSignal);
        T SearchProperty(string moduleRole, string signalRole);
        T SearchProperty(HRenteriaModuleBase module, string signalRole);
        T SearchProperty(HRenteriaModuleBase module, SystemSignal systemSignal);
        T SearchProperty(ModuleRole moduleRole, int index, string signalRole);
        T SearchProperty(ModuleRole moduleRole, int index, SystemSignal systemSignal);
    }
}
