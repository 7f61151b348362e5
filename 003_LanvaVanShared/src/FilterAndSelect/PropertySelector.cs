using System;
using System.Reflection;

namespace LanvaVan.Shared.FilterAndSelect
{
    /// <summary>
    /// A selector that can link on an property specified by a PropertyInfo object
    /// </summary>
    [Serializable]
    public class PropertySelector : Selector
    {
        /// <summary>
        /// Creates a new and empty <see cref="PropertySelector"/> instance
        /// </summary>
        /// <param name="text">A descriptive user text</param>
        /// <param name="propertyInfo">A propertyinfo object describing the property</param>
        public PropertySelector(string text, PropertyInfo propertyInfo) : base(text)
        {
            // Only the name is kept, so the property is looked up on each object's own type when a
            // value is selected.
            this._propertyName = propertyInfo.Name;
        }
        protected string _propertyName = string.Empty;
        protected override object SelectFunction(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj.GetType().GetProperty(_propertyName).GetValue(obj, null);
        }
    }
}
