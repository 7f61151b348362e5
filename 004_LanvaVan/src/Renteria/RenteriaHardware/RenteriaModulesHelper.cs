/*
 * Wraps one RenteriaModules instance and collects, from its available modules with valid type
 * names, the created hardware objects of a requested type.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class RenteriaModulesHelper
    {
        private RenteriaModules _renteriaModules;

        public RenteriaModulesHelper(RenteriaModules renteriaModules)
        {
            this.RenteriaModules = renteriaModules;
        }

        public RenteriaModules RenteriaModules
        {
            get { return _renteriaModules; }
            private set { _renteriaModules = value; }
        }

        /// <summary>
        /// A module whose hardware object is null or of another type is skipped, because "is T" is
        /// false for null; the list is rebuilt on each call in module order.
        /// </summary>
        public List<T> AvailableRenteriaModules<T>() where T : HRenteriaModuleBase
        {
            List<T> availableHardware = new List<T>();
            foreach (RenteriaModuleProperties modProps in this.RenteriaModules.AvailableRenteriaModules)
            {
                if (modProps.HRenteriaModule is T)
                {
                    availableHardware.Add((T)modProps.HRenteriaModule);
                }
            }
            return availableHardware;
        }
    }
}
