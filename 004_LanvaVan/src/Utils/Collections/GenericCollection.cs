using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// A typed list on CollectionBase: every change goes through List, so the CollectionBase hooks
	/// (OnInsert, OnRemove, OnSet, OnClear and their Complete forms) run for it and derived classes
	/// can act on them.
	/// </summary>
	[Serializable]
	public class GenericCollection<T> : CollectionBase, IList<T>
	{
		public T this[int index]
		{
			get { return (T)List[index]; }
			set { List[index] = value; }
		}

		public int Add(T item)
		{
			return List.Add(item);
		}

		void ICollection<T>.Add(T item)
		{
			Add(item);
		}

		public void Insert(int index, T item)
		{
			List.Insert(index, item);
		}

		/// <summary>
		/// Removes the item; returns false when it was not in the collection.
		/// </summary>
		public bool Remove(T item)
		{
			if (!List.Contains(item))
			{
				return false;
			}
			List.Remove(item);
			return true;
		}

		public bool Contains(T item)
		{
			return List.Contains(item);
		}

		/// <summary>
		/// The first item that matches; default(T) when none does.
		/// </summary>
		public T Find(Predicate<T> match)
		{
			foreach (T item in this)
			{
				if (match(item))
					return item;
			}
			return default(T);
		}

		public bool Contains(Predicate<T> match)
		{
			foreach (T item in this)
			{
				if (match(item))
					return true;
			}
			return false;
		}

		public int IndexOf(T item)
		{
			return List.IndexOf(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			InnerList.CopyTo(array, arrayIndex);
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		public new IEnumerator<T> GetEnumerator()
		{
			foreach (object item in InnerList)
			{
				yield return (T)item;
			}
		}
	}
}
