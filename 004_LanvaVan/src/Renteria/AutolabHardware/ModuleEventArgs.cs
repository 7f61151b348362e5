using System;

namespace LanvaVan.Renteria.AutolabHardware
{
    /// <summary>
    /// Event args für ModuleEvents zum Informieren über den Status des Moduls, z.B. "im Temperiervorgang").
    /// </summary>
    public class ModuleEventArgs : EventArgs
    {
        private bool _exclude;
        /// <summary>
        /// Starts as true, so an event created without arguments reports the module as available.
        /// </summary>
        private bool _available = true;

        /// <summary>
        /// Standard-Konstruktor ohne Inizialisierung. Erzeugt diese Instanz mit Available = true.
        /// </summary>
        public ModuleEventArgs()
        {
        }
        /// <summary>
        /// Konstruktor mit Initialisierung.
        /// </summary>
        /// <param name="enabled">Der Wert von Available dieses Events</param>
        public ModuleEventArgs(bool enabled)
            : this()
        {
            this.Available = enabled;
        }


        /// <summary>
        /// Aktivität, die nicht in den Eigenschaften-Dialog eingetragen werden soll.
        /// </summary>
        public bool Exclude
        {
            get { return _exclude; }
            set { _exclude = value; }
        }


        /// <summary>
        /// "Status des Geräts".
        /// </summary>
        public bool Available
        {
            get { return _available; }
            set { _available = value; }
        }
    }
}
