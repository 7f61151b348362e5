/*
 * Presents a signal module's current-follower constants to a property grid as a flat set of
 * properties: one C1 entry per current range up to a given highest range, followed by one C2
 * entry. Through ICustomTypeDescriptor the grid sees only these descriptors and not the class's
 * own members. Each descriptor's ValueChanged is wired to SetDirty, so any edit or reset in the
 * grid marks the mapper dirty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    internal class CurrentFollowerPropertyMapper : PropertyMapper, ICustomTypeDescriptor
    {
        /// <summary>
        /// Built once in the constructor and returned for every property query, so the set of
        /// ranges is fixed for the mapper's lifetime.
        /// </summary>
        readonly PropertyDescriptorCollection _properties;

        public CurrentFollowerPropertyMapper(SignalModuleProperties moduleProperties, CurrentRange highest)
            : base(moduleProperties)
        {
            // Ranges that compare above highest are left out, matching the ranges that automatic
            // configuration fills with C1 constants.
            var dcvs = moduleProperties.CurrentRangeProperties.Where(crp => crp.CurrentRange <= highest).Select(crp => new C1PropertyDescriptor(crp));
            PropertyDescriptor[] pds = dcvs.ToArray();
            _properties = new PropertyDescriptorCollection(pds);
            // C2 is appended after the C1 entries, so it is always last and index 0 is the first
            // C1 entry whenever one exists.
            _properties.Add(new C2PropertyDescriptor(moduleProperties));

            foreach (PropertyDescriptor property in _properties)
            {
                // Descriptors raise ValueChanged from both SetValue and ResetValue, so either one
                // ends in SetDirty.
                property.AddValueChanged(property, PropertyChanged);
            }
        }

        void PropertyChanged(Object sender, EventArgs e)
        {
            SetDirty();
        }

        public AttributeCollection GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        public String GetClassName()
        {
            return typeof(CurrentFollowerPropertyMapper).Name;
        }

        public string GetComponentName()
        {
            return typeof(CurrentFollowerPropertyMapper).Name;
        }

        public TypeConverter GetConverter()
        {
            return null;
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            // The first C1 entry, or C2 when no range qualifies, since C2 is always present.
            return _properties[0];
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        /// <summary>
        /// The attribute filter is ignored; both overloads return the same collection.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return _properties;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return _properties;
        }

        /// <summary>
        /// The descriptors hold their own target objects and ignore the component, so returning
        /// this is enough.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
