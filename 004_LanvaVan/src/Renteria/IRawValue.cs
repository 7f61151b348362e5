/*
 * A value that also exposes its raw form, typed as T.
 */
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public interface IRawValue<T> : IValue
    {
        T RawValue { get; set; }
    }
}
