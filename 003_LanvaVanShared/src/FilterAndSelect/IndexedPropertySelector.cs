using System;
using System.Reflection;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.FilterAndSelect
{
	/// <summary>
	/// A selector that can link on an property specified by a PropertyInfo object 
	/// Property has to be BindingList<double>
	/// It provides the value of a given index.
	/// </summary>
	[Serializable]
	public class IndexedPropertySelector : PropertySelector
	{
		public IndexedPropertySelector(string text, PropertyInfo propertyInfo, int index)
			: base(text, propertyInfo)
		{
			this._index = index;
		}

		/// <summary>
		/// Index
		/// </summary>
		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}
		private int _index;

		/// <summary>
		/// Reads the property through an indexer argument. Any exception from the getter, such as
		/// one from an out-of-range index, yields null.
		/// </summary>
		protected override object SelectFunction(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			object[] index = new object[] { this._index };
			object selected;
			// A property missing from the object's runtime type yields null.
			if (obj.GetType().GetProperty(_propertyName) != null)
			{
				try
				{
					selected = obj.GetType().GetProperty(_propertyName).GetValue(obj, index);
				}
				catch
				{
					selected = null;
				}
			}
			else
			{
				return null;
			}
			return selected;
		}
	}
}
