/*
 * Event data for tree events, carrying an optional tree map, a changed flag and an optional
 * message.
 */
using System;

namespace LanvaVan.Utils.Collections.Tree
{
    public class EcoTreeEventArgs : EventArgs
    {
        /// <summary>
        /// Map is null when the parameterless constructor is used.
        /// </summary>
        private readonly ITreeMap _map;
        private readonly bool _hasChanged;
        private readonly string _msg;
        public EcoTreeEventArgs() {
            _map = null;
            _hasChanged = false;
        }

        public EcoTreeEventArgs(ITreeMap map) {
            _map = map;
            _hasChanged = false;
        }

        public EcoTreeEventArgs(ITreeMap map, bool hasChanged) {
            _map = map;
            _hasChanged = hasChanged;
        }

        /// <summary>
        /// Chains to the map-only constructor, so HasChanged is false; Message stays null in every
        /// other constructor.
        /// </summary>
        public EcoTreeEventArgs(ITreeMap map, string msg)
            : this(map) {
            _msg = msg;
        }

        public ITreeMap Map {
            get { return _map; }
        }

        public bool HasChanged {
            get { return _hasChanged; }
        }

        public string Message {
            get { return _msg; }
        }
    }
}
