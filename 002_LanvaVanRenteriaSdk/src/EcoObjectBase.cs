/*
 * Holds the wrapped instrument handle for each SDK wrapper. The handle is fixed at construction,
 * because only the constructor calls the private setter.
 */
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    [ClassInterface(ClassInterfaceType.None)]
    public class EcoObjectBase<T>
    {
        private T _ecoObject;

        internal EcoObjectBase(T ecoObject)
        {
            EcoObject = ecoObject;
        }

        internal T EcoObject
        {
            get
            {
                return _ecoObject;
            }
            private set
            {
                _ecoObject = value;
            }
        }
    }
}
