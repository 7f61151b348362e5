/*
 * A list of RenteriaModule that also exposes itself through ThisModules; assigning that property
 * replaces the contents with a copy of the given list, and null leaves it empty.
 */
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class SubModule : List<RenteriaModule>
    {
        public List<RenteriaModule> ThisModules
        {
            get
            {
                return this;
            }
            set
            {
                this.Clear();
                if (value != null)
                {
                    this.AddRange(value);
                }
            }
        }

        public SubModule()
        {
        }

        /// <summary>
        /// Copies the elements through the ThisModules setter rather than keeping the passed list.
        /// </summary>
        public SubModule(List<RenteriaModule> array)
        {
            this.ThisModules = array;
        }
    }
}
