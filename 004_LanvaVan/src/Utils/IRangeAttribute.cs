/*
 * Exposes maximum and minimum bounds as untyped objects, so callers must cast them.
 */
namespace LanvaVan.Utils
{
    public interface IRangeAttribute
    {
        object MaxValue { get; }
        object MinValue { get; }
    }
}
