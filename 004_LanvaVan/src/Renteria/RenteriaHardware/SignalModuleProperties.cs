/*
 * Describes a main signal module as a RenteriaModuleProperties with a table of current range
 * properties, a highest and lowest current range, relay timings and a current follower value. The
 * array setters make this object the Parent of each element, which ties the children's ItemRoleUri
 * to this module. Merge first runs the base merge; for a SignalModuleProperties source it then
 * merges child entries matched by ItemRole, appends source entries missing here, and finally
 * merges the range limits.
 */
using LanvaVan.Renteria.AutolabHardware;
namespace LanvaVan.Renteria.RenteriaHardware
{
    using LanvaVan.Renteria.RenteriaHardware;
    using LanvaVan.Utils;

    public class SignalModuleProperties : RenteriaModuleProperties
    {
        #region Fields

        private CurrentRangeProperties[] _currentRangeProperties = new CurrentRangeProperties[0];

        /// <summary>
        /// Default range limits are CR07_1A as highest and CR15_10nA as lowest.
        /// </summary>
        private CurrentRangeSpecValue _currentrange_Highest = new CurrentRangeSpecValue(CurrentRange.CR07_1A);
        private CurrentRangeSpecValue _currentrange_Lowest = new CurrentRangeSpecValue(CurrentRange.CR15_10nA);
        private RelayTiming[] _relayTimings = new RelayTiming[0];
        private DoubleSpecValue _currentFollowerC2 = new DoubleSpecValue(0);

        #endregion

        #region Constructor

        public SignalModuleProperties()
        {
            // A new instance reports itself as a PGSTAT10 main module until deserialization or
            // other code sets these.
            RenteriaModule = RenteriaModule.PGSTAT10;
            ItemRoleAsModuleRole = ModuleRole.MainModule;
        }

        #endregion

        #region Used by XML Serialization

        /// <summary>
        /// This table solely depend of product
        /// </summary>
        public CurrentRangeProperties[] CurrentRangeProperties
        {
            get
            {
                return _currentRangeProperties;
            }
            set
            {
                // Array Equals compares references, so reassigning the same array returns early;
                // any other array, even with equal contents, replaces the field and is reparented.
                if (_currentRangeProperties.Equals(value))
                    return;
                _currentRangeProperties = value;
                ModuleProperties[] omp = _currentRangeProperties;
                SetParent(omp);
            }
        }

        /// <summary>
        /// Search for current range properties
        /// </summary>
        /// <param name="cr"></param>
        /// <returns></returns>
        public CurrentRangeProperties FindCurrentRangeProperties(CurrentRange cr)
        {
            foreach (CurrentRangeProperties crp in CurrentRangeProperties)
                if (crp.CurrentRange.Equals(cr))
                    return crp;
            return null;
        }
        
        public CurrentRangeSpecValue Currentrange_Highest 
        {
            get 
            { 
                return _currentrange_Highest; 
            }
            set 
            { 
                _currentrange_Highest = value; 
            }
        }

        public CurrentRangeSpecValue Currentrange_Lowest
        {
            get 
            { 
                return _currentrange_Lowest; 
            }
            set 
            { 
                _currentrange_Lowest = value; 
            }
        }
        
        public RelayTiming[] RelayTimings
        {
            get
            {
                return _relayTimings;
            }
            set
            {
                // Unlike CurrentRangeProperties, this setter reparents even when given the array
                // it already holds.
                _relayTimings = value;
                ModuleProperties[] omp = _relayTimings;
                SetParent(omp);
            }
        }

        public DoubleSpecValue CurrentFollowerC2
        {
            get
            {
                return _currentFollowerC2;
            }
            set
            {
                _currentFollowerC2 = value;
            }
        }

        #endregion

        #region Methods

        public override void Merge(RenteriaModuleProperties source)
        {
            base.Merge(source);
            // A null source also fails this test, so only a SignalModuleProperties gets past it.
            if (!(source is SignalModuleProperties))
                return;
            SignalModuleProperties smp = source as SignalModuleProperties;
            CurrentFollowerC2.Merge(smp.CurrentFollowerC2);
            // The cast selects the object overload of Merge; FindModuleByItemRole returns null
            // when the source has no entry with this ItemRole and throws if the source array is
            // null.
            foreach (CurrentRangeProperties crp in CurrentRangeProperties)
            {
                ((ModuleProperties)crp).Merge(ModuleProperties.FindModuleByItemRole(
                    smp.CurrentRangeProperties, crp.ItemRole));
            }
            // Merge source into current instance
            foreach (CurrentRangeProperties crp in smp.CurrentRangeProperties)
            {
                if (ModuleProperties.FindModuleByItemRole(
                    CurrentRangeProperties, crp.ItemRole) == null)
                {
                    // Assigning through the property rather than the field reparents every
                    // element, so the appended source object now has this module as its Parent.
                    CurrentRangeProperties =
                        ModuleProperties.AddItem<CurrentRangeProperties>(
                        CurrentRangeProperties, crp);
                }
            }

            foreach (RelayTiming rt in RelayTimings)
            {
                rt.Merge(ModuleProperties.FindModuleByItemRole(
                    smp.RelayTimings, rt.ItemRole));
            }

            // Merge source into current instance
            foreach (RelayTiming rt in smp.RelayTimings)
            {
                if (ModuleProperties.FindModuleByItemRole(RelayTimings, rt.ItemRole) == null)
                {
                    // As above, the setter reparents the appended source timing to this module.
                    RelayTimings = ModuleProperties.AddItem(
                        RelayTimings, rt);
                }
            }

            // The range limits are merged last; each changes only if the source flags Override.
            Currentrange_Highest.Merge(smp.Currentrange_Highest);
            Currentrange_Lowest.Merge(smp.Currentrange_Lowest);
        }

        /// <summary>
        /// Passes the debug arguments to every current range and relay timing before the base
        /// handler.
        /// </summary>
        internal override void foo(object[] args)
        {
            foreach (CurrentRangeProperties crp in CurrentRangeProperties)
                crp.foo(args);
            foreach (RelayTiming rt in RelayTimings)
                rt.foo(args);
            base.foo(args);
        }
        #endregion

    }
}
