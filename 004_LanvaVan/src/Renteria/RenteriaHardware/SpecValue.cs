namespace LanvaVan.Renteria.RenteriaHardware
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [XmlInclude(typeof(IntSpecValue))]
    public abstract class SpecValue
    {
        private bool _override = false; // Allow override of higher level specs

        [Browsable(false)]
        public abstract object Value
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool Override
        {
            get { return _override; }
            set { _override = value; }
        }

        /// <summary>
        /// Merge another SpecValue into this one. If
        /// mergeValue=null or Override is not set, no merge takes place.
        /// </summary>
        /// <param name="mergeValue"></param>
        public void Merge(SpecValue mergeValue)
        {
            // A value is taken only when the incoming side has Override set. The flag is then
            // carried over, so the result overrides further layers too.
            if (mergeValue == null || !mergeValue.Override)
                return;
            Value = mergeValue.Value;
            Override = true;
        }
    }
}
