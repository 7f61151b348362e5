/*
 * Extends the shared IO settings with a bandwidth and a function code, which are merged after the
 * base fields only when the source is also an OutputProperties.
 */
using LanvaVan.Renteria.AutolabHardware;
namespace LanvaVan.Renteria.RenteriaHardware
{
    public class OutputProperties : IOProperties
    {
        #region Fields

        /// <summary>
        /// Bandwidth starts at -1.0 and Function at 0.
        /// </summary>
        private DoubleSpecValue _bandWidth = new DoubleSpecValue(-1.0);
        private IntSpecValue _function = new IntSpecValue(0);

        #endregion

        #region Used by XML Serialization

        public DoubleSpecValue BandWidth
        {
            get { return _bandWidth; }
            set { _bandWidth = value; }
        }

        /// <summary>
        /// DC=0, AC=1
        /// </summary>
        public IntSpecValue Function
        {
            get { return _function; }
            set { _function = value; }
        }

        #endregion

        #region Methods

        public override void Merge(IOProperties source)
        {
            base.Merge(source);
            if (source == null)
                return;
            // For an input or plain IOProperties source, only the base fields above are merged.
            OutputProperties op = source as OutputProperties;
            if (op == null)
                return;
            BandWidth.Merge(op.BandWidth);
            Function.Merge(op.Function);
        }
        #endregion
    }
}
