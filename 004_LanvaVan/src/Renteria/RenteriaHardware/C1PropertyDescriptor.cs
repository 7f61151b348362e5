/*
 * Exposes one current range's C1 current-follower value to a property grid as an editable string,
 * named after the range and grouped under C1. Reads format the value with G5. Writes parse the
 * string, mark the value overridden and raise ValueChanged, which CurrentFollowerPropertyMapper
 * turns into SetDirty. Reset sets the value to 0 and clears the override, and the value counts as
 * serialized only while it is overridden.
 */
using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    internal class C1PropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The range properties this descriptor reads and writes. The component argument of each
        /// member is ignored in favour of this.
        /// </summary>
        private readonly CurrentRangeProperties _crp;

        public C1PropertyDescriptor(CurrentRangeProperties crp)
            : base(EcoConvert.ConvertToString<CurrentRange>(crp.CurrentRange),new Attribute[] { new BrowsableAttribute(true), new CategoryAttribute("C1") })
        {
            _crp = crp;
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
            // G5 keeps at most five significant digits, so 0.000123456 shows as 0.00012346, and
            // saving the edited text stores the rounded value.
            return _crp.CurrentFollowerC1.DblValue.ToString("G5");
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
            _crp.CurrentFollowerC1.DblValue = 0;
            _crp.CurrentFollowerC1.Override = false;
            OnValueChanged(this, EventArgs.Empty);
        }

        public override void SetValue(Object component, Object value)
        {
            // double.Parse uses the current culture and throws on unreadable text before anything
            // is changed, so the value and override stay as they were.
            _crp.CurrentFollowerC1.Value = double.Parse((string)value);
            _crp.CurrentFollowerC1.Override = true;
            OnValueChanged(this,EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(Object component)
        {
            // A range's C1 counts as changed exactly when it carries an explicit override, whether
            // from editing or from automatic configuration.
            return _crp.CurrentFollowerC1.Override;
        }
    }
}
