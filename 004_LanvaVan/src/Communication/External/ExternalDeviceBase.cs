/*
 * Shared base for external devices: name and flags are stored in a SettingsTable, and named
 * "specials" are string-to-string handlers that subclasses register in two dictionaries, one that
 * performs an operation and one that checks its input first. Callers list the registered names
 * through Specials and run one through Special, and they can call ValidateSpecial first, where an
 * empty result means the input is accepted.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
    public abstract class ExternalDeviceBase : IExternalDevice
    {

        #region Life cycle

        /// <summary>
        /// Settings must be assigned first, because Name and ParallelOperation are stored in the
        /// table rather than in fields.
        /// </summary>
        protected ExternalDeviceBase()
            : base()
        {
            Settings = new SettingsTable();
            Name = "Generic";
            ParallelOperation = false;
        }

        /// <summary>
        /// Uses the given table as it is; Name and ParallelOperation are read from whatever entries
        /// it already holds.
        /// </summary>
        public ExternalDeviceBase(SettingsTable settings)
            : base()
        {
            Settings = settings;
        }

        protected delegate string DoSpecial(string input);
        private readonly Dictionary<string, DoSpecial> _specials = new Dictionary<string, DoSpecial>();
        protected Dictionary<string, DoSpecial> SpecialsFunctions
        {
            get
            {
                return _specials;
            }
        }

        protected delegate string DoValidateSpecial(string input);
        private readonly Dictionary<string, DoValidateSpecial> _validatespecials = new Dictionary<string, DoValidateSpecial>();
        protected Dictionary<string, DoValidateSpecial> ValidateSpecialsFunctions
        {
            get
            {
                return _validatespecials;
            }
        }

        #endregion

        #region Interface

        public string Name
        {
            get { return Settings["Name"].ToString(); }
            set { Settings["Name"] = value; }
        }

        public bool ParallelOperation
        {
            // Unboxing cast, so the stored entry must be a bool.
            get { return (bool)Settings["ParallelOperation"]; }
            set { Settings["ParallelOperation"] = value; }
        }

        private SettingsTable _settingsTable;
        public SettingsTable Settings
        {
            set { _settingsTable = value; }
            get { return _settingsTable; }
        }
        
        public abstract bool IsInitialized { get; }
        public abstract void Initialize();
        public abstract void Close();

        public virtual bool IsReady
        {
            get { return true; }
        }
        public abstract int Send(string command);
        public abstract string Receive();

        public List<string> Specials
        {
            get
            {
                // Returns a new list copied from the keys, so changes to it do not touch the
                // registered handlers.
                return new List<string>(SpecialsFunctions.Keys);
            }
        }

        /// <summary>
        /// Default abort is a full restart: Close, then Initialize, in that order.
        /// </summary>
        public virtual void Abort()
        {
            Close();
            Initialize();
        }

        public virtual string Special(string special, string input)
        {
            // There is no lookup guard here, so an unregistered name makes the dictionary indexer
            // throw KeyNotFoundException.
            return SpecialsFunctions[special](input);
        }

        public virtual string ValidateSpecial(string special, string input)
        {
            if (ValidateSpecialsFunctions.ContainsKey(special))
            {
                return ValidateSpecialsFunctions[special](input);
            }
            // A missing validator counts as valid input, since callers treat an empty message as
            // success.
            return string.Empty;               
        }
        #endregion
    }
}
