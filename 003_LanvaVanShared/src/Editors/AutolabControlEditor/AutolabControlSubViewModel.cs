using LanvaVan.Renteria;
using System;
using System.ComponentModel;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Shared plumbing for the module panels. Every local property name becomes a parent key by
    /// prepending this module's prefix.
    /// </summary>
    internal abstract class AutolabControlSubViewModel : INotifyPropertyChanged
    {
        protected HRenteriaModuleBase _module;
        protected AutolabControlViewModel _parent;
        protected String _prefix; // Module name plus ".", is common for all properties of this module

        public AutolabControlSubViewModel(HRenteriaModuleBase module, AutolabControlViewModel parent)
        {
            _module = module;
            _parent = parent;
            // The module must also be an HEIObjectBase, or this cast throws. With display name
            // "Module1", "Cell" becomes the key "Module1.Cell".
            _prefix = ((HEIObjectBase)module).GetDisplayName() + ".";
            // Just forward event to my listeners
            parent.PropertyChanged += Parent_PropertyChanged;
        }

        public String ModuleName
        {
            get
            {
                return ((HEIObjectBase)_module).GetDisplayName();
            }
        }

        internal T GetValue<T>(String property)
        {
            return _parent.GetValue<T>(_prefix + property);
        }

        internal void SetValue(String property, Object value)
        {
            _parent.SetValue(_prefix + property, value);
        }

        internal Boolean IsChanged(String property)
        {
            return _parent.IsChanged(_prefix + property);
        }

        internal Utils.ValueLimits<T> GetValueLimits<T>(String propertyName)
        {
            return _parent.GetValueLimits<T>(_prefix + propertyName);
        }

        public void Reset(String property)
        {
            _parent.Reset(_prefix + property);
        }

        #region INotifyPropertyChanged api
        /// <summary>
        /// Turns parent keys back into local names, e.g. "Module1.Cell" becomes "Cell", and drops
        /// keys of other modules. The trailing dot keeps "Module1." from matching "Module10.Cell".
        /// </summary>
        private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only forward if property changed is a property of my module,
            // i.e. starting with my module name plus '.'
            if (e.PropertyName.StartsWith(_prefix))
            {
                // Clear the property name: Just notify my listeners with my own properties
                var property = e.PropertyName.Replace(_prefix, String.Empty);
                OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Occurs when property values of Autolab control sequence changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Helper method for raising events
        /// </summary>
        protected void OnPropertyChanged(String property)
        {
            // The event is raised only when someone is listening.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
