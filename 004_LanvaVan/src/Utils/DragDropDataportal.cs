/*
 * Holds one object, given once to the constructor and read back through DataObject.
 */
using System.Windows.Forms;


namespace LanvaVan.Utils
{
    public class DragDropDataportal
    {
        private readonly object _dataObject;

        public DragDropDataportal(object dataObject)
        {
            _dataObject = dataObject;
        }

        public object DataObject
        {
            get { return _dataObject; }
        }
    }
}
