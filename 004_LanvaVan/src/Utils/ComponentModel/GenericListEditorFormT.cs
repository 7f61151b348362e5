using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.ComponentModel
{
	/// <summary>
	/// The list editor dialog for a typed list; Add makes items of type T where T can be made.
	/// </summary>
	public class GenericListEditorForm<T> : GenericListEditorForm
	{
		public GenericListEditorForm()
			: base(typeof(T))
		{
		}

		/// <summary>
		/// Gets or sets the list that is edited.
		/// </summary>
		public List<T> SourceT
		{
			get { return Source as List<T>; }
			set { Source = value; }
		}
	}
}
