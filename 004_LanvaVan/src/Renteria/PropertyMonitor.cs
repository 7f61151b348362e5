/*
 * Mirrors a property of a device object into its simulator. Each Update reads the property by
 * reflection and, when a get/set value name is set, writes that value through the owning
 * instance's Simulator.
 */
using System;
using System.Reflection;

namespace LanvaVan.Renteria
{
    public class PropertyMonitor<T> : PropertyMonitor
    {
        /// <summary>
        /// Enabled is always true here, but with no GetSetValueName, Update reads the property
        /// without writing it anywhere.
        /// </summary>
        public PropertyMonitor(object target, string property)
        {
            PropertyInfo = target.GetType().GetProperty(property, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            Target = target;
            Property = property;
            Enabled = true;
        }

        public PropertyMonitor(HEIObjectBase target, string property, string getSetValueName)
        {
            PropertyInfo = target.GetType().GetProperty(property, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            Target = target;
            Property = property;
            GetSetValueName = getSetValueName;
            var gsvd = target as IGetSetValueDescriptor;
            // The monitor is enabled only when the target describes its get/set values and
            // supports this name.
            Enabled = gsvd != null && gsvd.GetGetSetValueDescriptor().SupportsValue(getSetValueName);
        }

        public override bool Enabled { get; set; }
        public override object Target { get; set; }
        public override string Property { get; set; }
        public string GetSetValueName { get; set; }

        private PropertyInfo PropertyInfo { get; set; }

        public override void Update()
        {
            if (Enabled)
            {
                // The boxed value is cast to T. For value types, T must be the property's exact
                // type or the cast throws.
                var value = (T)PropertyInfo.GetValue(Target, null);
                var hEiObjectBase = Target as HEIObjectBase;
                if (hEiObjectBase != null && !String.IsNullOrEmpty(GetSetValueName))
                {
                    var instance = TheRenteria.FindInstance(hEiObjectBase);
                    instance.Simulator.GetSetValue_Set(hEiObjectBase, GetSetValueName, value);
                }
            }
        }

    }

    public abstract class PropertyMonitor
    {
        public abstract bool Enabled { get; set; }

        public abstract object Target { get; set; }

        public abstract string Property { get; set; }

        public abstract void Update();
    }
}
