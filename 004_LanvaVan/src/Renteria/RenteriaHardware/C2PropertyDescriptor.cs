/*
 * Exposes the single C2 current-follower constant of a signal module as an editable string
 * property named C2. It follows the same rules as the C1 descriptor: a set parses the string and
 * marks the value overridden, a reset returns it to 0 without override, and both raise
 * ValueChanged.
 */
using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.RenteriaHardware
{
    internal class C2PropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The signal module whose C2 value is read and written. The component argument is ignored.
        /// </summary>
        private readonly SignalModuleProperties _smp;

        public C2PropertyDescriptor(SignalModuleProperties smp)
            : base("C2", new Attribute[] { new BrowsableAttribute(true), new CategoryAttribute("C2") })
        {
            _smp = smp;
        }

        public override bool CanResetValue(Object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(CurrentFollowerPropertyMapper);
            }
        }

        public override Object GetValue(Object component)
        {
            // Formatted with G5, so at most five significant digits are shown and written back
            // after editing.
            return _smp.CurrentFollowerC2.DblValue.ToString("G5");
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(string);
            }
        }

        public override void ResetValue(Object component)
        {
            _smp.CurrentFollowerC2.DblValue = 0;
            _smp.CurrentFollowerC2.Override = false;
            OnValueChanged(this, EventArgs.Empty);
        }

        public override void SetValue(Object component, Object value)
        {
            // Double.Parse uses the current culture and throws on unreadable text before the
            // override flag is touched.
            _smp.CurrentFollowerC2.Value = Double.Parse((string)value);
            _smp.CurrentFollowerC2.Override = true;
            OnValueChanged(this, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(Object component)
        {
            // Serialized only while C2 carries an explicit override.
            return _smp.CurrentFollowerC2.Override;
        }
    }
}
