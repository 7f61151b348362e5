/*
 * Untyped object list whose indexer, Add, Remove, Contains, IndexOf and Insert all delegate to the
 * base class's List view.
 */
using System;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Collection of ObjectWithEvents
	/// </summary>
	[Serializable]
	public class ObjectCollectionWithEvents : CollectionBaseWithEvents
	{
		public object this[int index]
		{
			get{return this.List[index];}
			set{this.List[index] = value;}
		}
		public int Add(object item)
		{
			return this.List.Add(item);
		}

		public void Remove(object item)
		{
			this.List.Remove(item);
		}
		
		public bool Contains(object item)
		{
			return this.List.Contains(item);
		}

		public int IndexOf(object item)
		{
			return this.List.IndexOf(item);
		}

		public void Insert(int index, object item)
		{
			this.List.Insert (index, item);
		}

		public virtual ObjectCollectionWithEvents Clone()
		{
			ObjectCollectionWithEvents c = new ObjectCollectionWithEvents();
			foreach(object item in this)
				c.Add(item);
			return c;
		}

		public override string ToString()
		{
			string txt="";

			foreach(object item in List)
			{
				// A null first item throws here, while later nulls join as empty text. If an
				// item's text is empty, txt stays empty and the next item is joined without a
				// separator.
				if(txt=="")
					txt=item.ToString();
				else
					txt+= "; " + item;
			}
			return txt;
		}
	}
}
