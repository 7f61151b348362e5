/*
 * Holds one command's entry in the view data: its type's qualified name and its display-group ID.
 */
namespace LanvaVan.Shared.ViewData {
    public class ClassViewDataElement
        : ViewDataElement {
        private string _commandType;
        private string _group;
        public string FullyQualifiedName { get { return _commandType; } set { _commandType = value; } }
        public string GroupID { get { return _group; } set { _group = value; } }
    }
}
