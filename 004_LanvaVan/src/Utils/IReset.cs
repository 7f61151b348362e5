/*
 * Internal contract for objects that can be put back by a single Reset call.
 */
namespace LanvaVan.Utils
{
    internal interface IReset
    {
        void Reset();
    }
}
