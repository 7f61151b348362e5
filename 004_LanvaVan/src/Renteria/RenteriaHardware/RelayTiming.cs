/*
 * Holds two relay times, open and close, each an IntSpecValue, and merges them from another
 * RelayTiming only where the source flags Override.
 */
namespace LanvaVan.Renteria.RenteriaHardware
{
    public class RelayTiming : ModuleProperties
    {
        #region Fields
        /// <summary>
        /// Both times default to 1000 when built with the parameterless constructor.
        /// </summary>
        private IntSpecValue _timeToOpen = new IntSpecValue(1000);
        private IntSpecValue _timeToClose = new IntSpecValue(1000);
        #endregion

        #region Constructor
        public RelayTiming()
            : base()
        {
        }

        public RelayTiming(int timeToOpen, int timeToClose)
            : this()
        {
            // The chained constructor has already created the spec values, so only their IntValue
            // is overwritten here.
            TimeToOpen.IntValue = timeToOpen;
            TimeToClose.IntValue = timeToClose;
        }
        #endregion

        #region Used by XML Serialization
        public IntSpecValue TimeToOpen
        {
            get { return _timeToOpen; }
            set { _timeToOpen = value; }
        }

        public IntSpecValue TimeToClose
        {
            get { return _timeToClose; }
            set { _timeToClose = value; }
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            return string.Format("{0}(o={1},c={2})",
                Description, TimeToOpen, TimeToClose);
        }

        public override void Merge(object mergeObject)
        {
            // A non-RelayTiming argument becomes null, and the typed overload ignores it.
            Merge(mergeObject as RelayTiming);
        }

        public virtual void Merge(RelayTiming mergeObject)
        {
            if (mergeObject == null)
                return;
            TimeToClose.Merge(mergeObject.TimeToClose);
            TimeToOpen.Merge(mergeObject.TimeToOpen);
        }
        #endregion
    }
}
