/*
 * Wraps any object given at construction and hands it back unchanged through the read-only
 * DataObject property.
 */
namespace LanvaVan.Shared
{
	public class DragDropDataportal
	{
		public DragDropDataportal(object dataObject)
		{
			_dataObject = dataObject;
		}

		private readonly object _dataObject;

		public object DataObject
		{
			get
			{
				return _dataObject;
			}
		}
	}
}
