/*
 * A child view-data element that names one public property of its parent command's type.
 */
namespace LanvaVan.Shared.ViewData {
    public class PropertyViewDataElement
        : ViewDataElement {
        private string _propertyName;
        public string PropertyName { get { return _propertyName; } set { _propertyName = value; } }
    }
}
