using System.Collections.Generic;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Base class for a list of items that can be found by name or id name.
    /// </summary>
    public abstract class SdkList<T>
    {

        public abstract string[] Names { get; }

        public abstract string[] IdNames { get; }

        public abstract T this[string name] { get; }



        /// <summary>
        /// Builds the full Names array on every call, so each lookup costs a walk over the whole
        /// list.
        /// </summary>
        public bool Contains(string name)
        {
            return new List<string>(this.Names).Contains(name);
        }


        /// <summary>
        /// Same as Contains, but it compares against the internal id names.
        /// </summary>
        public bool ContainsId(string name)
        {
            return new List<string>(this.IdNames).Contains(name);
        }
    }   



}
