/*
 * A child view-data element that names a command parameter and holds a unit string; the editor
 * shades these nodes silver.
 */
namespace LanvaVan.Shared.ViewData {
    public class ParameterViewDataElement
        : ViewDataElement {
        private string _parameterName;
        private string _unit;
        public string ParameterName { get { return _parameterName; } set { _parameterName = value; } }
        public string Unit { get { return _unit; } set { _unit = value; } }
    }
}
