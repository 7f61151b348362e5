namespace LanvaVan.Shared.Windower
{
    using System.ComponentModel;

    /// <summary>
    /// Klasse enthält distinct Liste von Grenzwerten
    /// </summary>
    public class SignalBoundaryDistinct
    {
        /// <summary>
        /// Defines whether the value is checked
        /// </summary>
        private bool _checked;

        /// <summary>
        /// Некоторая value vom Grenzwert
        /// </summary>
        private object _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalBoundaryDistinct"/> class.
        /// </summary>
        /// <param name="value">
        /// Wert vom Grenzwert
        /// </param>
        public SignalBoundaryDistinct(object value)
        {
            // The value is fixed at construction; only Checked changes later.
            this.Value = value;
        }

        /// <summary>
        /// Ruft den Wert Valueindikator ab, der angibt, ob ein Element ausgewählt wird oder nicht, oder legt ihn auf dessen Valueindikator fest, der angibt, ob ein Element ausgewählt wird oder nicht.
        /// </summary>
        public bool Checked
        {
            get { return this._checked; }
            set { this._checked = value; }
        }

        /// <summary>
        /// Некоторая value vom Grenzwert
        /// </summary>
        [TypeConverter(typeof(SignalBoundariesConverter))]
        public object Value
        {
            get
            {
                return this._value;
            }

            // The setter is private so the grid can show the value through the converter but
            // cannot edit it.
            private set
            {
                this._value = value;
            }
        }
    }
}
