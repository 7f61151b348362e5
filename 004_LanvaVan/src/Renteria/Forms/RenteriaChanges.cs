namespace LanvaVan.Renteria.Forms
{
    /// <summary>
    /// Summary description for BooleanEventArgs.
    /// </summary>
    public class BooleanEventArgs : System.EventArgs
    {
        /// <summary>
        /// Readonly and set only in the constructor, so a handler cannot alter the state that later
        /// handlers of the same event see.
        /// </summary>
        readonly bool _onoff;

        /// <summary>
        /// Initialisiert neue Instanz für boolesche Ereignisargumente
        /// </summary>
        public BooleanEventArgs(bool onoff)
        {
            this._onoff = onoff;
        }

        /// <summary>
        /// Aktueller Zustand
        /// False = Aus, True = An
        /// </summary>
        public bool OnOff { get { return _onoff; } }
    }

    /// <summary>
    /// Ereignisparameter für Ereignis der Änderung des Strommessbereiches
    /// </summary>
    public class CurrentRangeChangeEventArgs : LanvaVan.Renteria.CurrentRangeChangeEventArgs
    {
        /// <summary>
        /// Internal so that only this assembly raises range-change events; the range value and its
        /// storage come from the base class, and this subclass adds no state of its own.
        /// </summary>
        internal CurrentRangeChangeEventArgs(LanvaVan.Utils.CurrentRange cr)
            : base(cr)
        {
        }
    }

    /// <summary>
    /// Enhält den Renteria-PG-Stat Mode
    /// </summary>
    public class PGStatModeChangeEventArgs : System.EventArgs
    {
        readonly Mode _renteriaMode;
        /// <summary>
        /// Internal constructor: code outside this assembly can read the mode but cannot create
        /// these arguments.
        /// </summary>
        internal PGStatModeChangeEventArgs(Mode renteriaMode)
        {
            this._renteriaMode = renteriaMode;
        }

        /// <summary>
        /// Mode des PGStat
        /// </summary>
        public Mode PGStatMode { get { return _renteriaMode; } }

    }


    /// <summary>
    /// Enthält die neue Bandbreite
    /// </summary>
    public class BandWidthChangeEventArgs : System.EventArgs
    {
        readonly Bandwidth _bandWidth;
        /// <summary>
        /// Internal like the mode arguments; the bandwidth is fixed once the arguments are
        /// constructed.
        /// </summary>
        internal BandWidthChangeEventArgs(Bandwidth bandWidth)
        {
            this._bandWidth = bandWidth;
        }

        /// <summary>
        /// Neue Bandbreite
        /// </summary>
        public Bandwidth BandWidth { get { return _bandWidth; } }
    }
}
