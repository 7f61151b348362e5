namespace LanvaVan.Shared.Windower
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;

    /// <summary>
    /// Signal boundary with a begin and an end value
    /// </summary>
    [Serializable]
    public class SignalBoundary
    {
        /// <summary>
        /// value grenzwert links
        /// </summary>
        private object _begin = "-1";

        /// <summary>
        /// value grenzwert rechts
        /// </summary>
        private object _end = "1";

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalBoundary"/> class
        /// </summary>
        public SignalBoundary()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalBoundary"/> class
        /// </summary>
        /// <param name="begin">begin value of boundary</param>
        /// <param name="end">end value of boundary</param>
        public SignalBoundary(object begin, object end)
        {
            // Values are stored as given, with no check or conversion; the windowing code converts
            // them to the signal's element type later.
            this._begin = begin;
            this._end = end;
        }

        /// <summary>
        /// value grenzwert links
        /// </summary>
        [TypeConverter(typeof(SignalBoundariesConverter))]
        public object Begin
        {
            // Begin may be a string or the signal's element type, depending on whether a windowing
            // pass has already converted it.
            get
            {
                return this._begin;
            }

            set
            {
                this._begin = value;
            }
        }

        /// <summary>
        /// value grenzwert rechts
        /// </summary>
        [TypeConverter(typeof(SignalBoundariesConverter))]
        public object End
        {
            // End may be greater or smaller than Begin; the windowing test accepts either order.
            get
            {
                return this._end;
            }

            set
            {
                this._end = value;
            }
        }
    }
}
