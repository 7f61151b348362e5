/*
 * Holds the HEISetpoint objects of one setpoint control and gives typed access by position, by
 * name or by SystemSignal. Adding a setpoint makes the owning control its PropertyProvider, which
 * is how a setpoint finds its control and parent HEI.
 */
using LanvaVan.Utils.Collections;

namespace LanvaVan.Renteria
{
    public class HEISetpointCollection : CollectionBaseWithEvents
    {
        private readonly HEISetpointControl _parent;

        #region Constructors

        internal HEISetpointCollection(HEISetpointControl parent)
        {
            this._parent = parent;
        }
        #endregion

        #region Collection specific

        /// <summary>
        /// Typed enumeration of the items.
        /// </summary>
        public new System.Collections.Generic.IEnumerator<HEISetpoint> GetEnumerator()
        {
            foreach (object item in InnerList)
            {
                yield return (HEISetpoint)item;
            }
        }

        public int Add(HEISetpoint aHEISetpoint)
        {
            // Set before insertion. A setpoint added to both collections of one control keeps that
            // same control as provider.
            aHEISetpoint.PropertyProvider = _parent;
            return List.Add(aHEISetpoint);
        }

        public HEISetpoint this[SystemSignal signal]
        {
            get
            {
                // Looks up by the enum member's name, so each SystemSignal matches the setpoint
                // whose Name equals that name.
                return this[signal.ToString()];
            }
        }

        public HEISetpoint this[string name]
        {
            get
            {
                // Linear search that returns the first exact, case-sensitive match, or null when
                // none matches. A setpoint with a null Name makes the search throw.
                foreach (HEISetpoint setpoint in this)
                {
                    if (setpoint.Name.Equals(name)) return (setpoint);
                }
                return null;
            }
        }

        public HEISetpoint this[int index]
        {
            get
            {
                return List[index] as HEISetpoint;
            }
            set
            {
                List[index] = value;
            }
        }

        public bool Contains(HEISetpoint aSetpoint)
        {
            return List.Contains(aSetpoint);
        }
        #endregion
    }
}
