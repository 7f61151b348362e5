/*
 * Adds a limit switch and upper and lower limit values to the shared IO settings; Merge handles
 * the base fields first, so an input also takes the source's common settings.
 */
using LanvaVan.Renteria.AutolabHardware;
namespace LanvaVan.Renteria.RenteriaHardware
{
    public class InputProperties : IOProperties
    {
        #region Fields

        /// <summary>
        /// Limits default to off, with both bounds at 0.0.
        /// </summary>
        private BooleanSpecValue _uselimits = new BooleanSpecValue(false);
        private DoubleSpecValue _upperlimit = new DoubleSpecValue(0.0);
        private DoubleSpecValue _lowerlimit = new DoubleSpecValue(0.0);

        #endregion

        #region Used by XML Serialization

        /// <summary>
        /// If "false", this input doesn't limit the current.
        /// </summary>
        public BooleanSpecValue UseLimits
        {
            get { return _uselimits; }
            set { _uselimits = value; }
        }

        /// <summary>
        /// Upper limit (NA)
        /// </summary>
        public DoubleSpecValue UpperLimit
        {
            get { return _upperlimit; }
            set { _upperlimit = value; }
        }

        /// <summary>
        /// Lower limit (NA)
        /// </summary>
        public DoubleSpecValue LowerLimit
        {
            get { return _lowerlimit; }
            set { _lowerlimit = value; }
        }

        #endregion

        #region Methods

        public override void Merge(IOProperties source)
        {
            base.Merge(source);
            if (source==null)
                return;
            // A source of another IOProperties kind, such as an OutputProperties, contributes only
            // the base fields merged above.
            InputProperties ip = source as InputProperties;
            if (ip==null)
                return;
            UseLimits.Merge(ip.UseLimits);
            UpperLimit.Merge(ip.UpperLimit);
            LowerLimit.Merge(ip.LowerLimit);
        }

        #endregion

    }
}
