using System;
using System.ComponentModel.Design;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Collection editor of an instrument's input properties (HRawPropertyCollection).
	/// </summary>
	public class HRawPropertyCollectionEditor : CollectionEditor
	{
		public HRawPropertyCollectionEditor(Type type)
			: base(type)
		{
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(HRawProperty);
		}
	}
}
