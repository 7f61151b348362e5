using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.EI.EIParameters
{
    /// <summary>
    /// Keeps each parameter's embedded object in step with the collection: items are connected on
    /// insert and released on remove or clear, but only while the interface is connected.
    /// </summary>
    public class PropertyAsHCommandParameterCollection : CommandParameterCollection
    {
        private readonly HEI _ei;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyAsHCommandParameterCollection"/> class.
        /// </summary>
        internal PropertyAsHCommandParameterCollection(HEI ei)
            : base(null)
        {
            _ei = ei;
        }

        /// <summary>
        /// Adds the property as a command parameter named after the property; the parameter points
        /// at the property.
        /// </summary>
        public int Add(HProperty property)
        {
            return Add(new CommandHParameter(property.Name, property.Name, new HObjectParameter(property)));
        }

        /// <summary>
        /// Index of the command parameter that points at the property; -1 when there is none.
        /// </summary>
        public int IndexOf(HProperty property)
        {
            for (int i = 0; i < Count; i++)
            {
                if (ReferenceEquals(((CommandHParameter)this[i]).HParameter.Value, property))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The command parameter with the given name, or null.
        /// </summary>
        public CommandHParameter GetAsCommandHParameter(string name)
        {
            return Contains(name) ? this[name] as CommandHParameter : null;
        }

        /// <inheritdoc/>
        protected override void OnClear()
        {
            // Items are released before base.OnClear so the collection still holds them while they
            // are enumerated.
            if (_ei.IsConnected)
            {
                foreach (var item in this)
                {
                    var property = ((CommandHParameter)item).HParameter;
                    property.ReleaseConnection();
                }
            }
            base.OnClear();
        }

        /// <inheritdoc/>
        protected override void OnInsertComplete(int index, object value)
        {
            // Skipped when disconnected; connecting the interface later is then responsible for
            // creating the embedded objects.
            if (_ei.IsConnected)
            {
                ((CommandHParameter)value).HParameter.CreateOrAddRefEmbObject(_ei.EEI.FunctionCallLayer);
            }
            base.OnInsertComplete(index, value);
        }

        /// <inheritdoc/>
        protected override void OnRemoveComplete(int index, object value)
        {
            // Releases only while connected, matching the create in OnInsertComplete, so the
            // reference counts stay balanced.
            if (_ei.IsConnected)
            {
                ((CommandHParameter)value).HParameter.ReleaseConnection();
            }
            base.OnRemoveComplete(index, value);
        }
    }
}
