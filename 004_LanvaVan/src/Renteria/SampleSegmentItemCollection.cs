using System;
using System.Collections.Generic;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The items of a sample segment. Changes raise the collection events, so a connected segment
	/// can mirror them to the embedded segment.
	/// </summary>
	[Serializable]
	public class SampleSegmentItemCollection : CollectionBaseWithEvents, IList<ISampleSegmentItem>
	{
		/// <summary>
		/// Indexer.
		/// </summary>
		public ISampleSegmentItem this[int index]
		{
			get { return (ISampleSegmentItem)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		public int Add(ISampleSegmentItem item)
		{
			return List.Add(item);
		}

		/// <summary>
		/// Adds a new item that samples the given raw property, which must be an ADC164 raw
		/// property.
		/// </summary>
		public int Add(HRawProperty rawProperty)
		{
			return Add(new HSampleSegmentItem((HRawPropertyAdc164)rawProperty));
		}

		/// <summary>
		/// Adds a new item that samples the given integrator raw property and gives the calculated
		/// property chosen by calcIx (charge or integrated current).
		/// </summary>
		public int Add(HRawPropertyIntegrator integrator, HRawPropertyIntegrator.CalcTypes calcIx)
		{
			return Add(new HSampleSegmentItem(integrator) { CalcIx = calcIx });
		}

		/// <summary>
		/// Adds a new item for the given calculated property.
		/// </summary>
		public int Add(HCalcProperty calcProperty)
		{
			return Add(new HSampleSegmentItem(calcProperty));
		}

		void ICollection<ISampleSegmentItem>.Add(ISampleSegmentItem item)
		{
			Add(item);
		}

		public void Insert(int index, ISampleSegmentItem item)
		{
			List.Insert(index, item);
		}

		/// <summary>
		/// Removes the item; returns false when it was not in the collection.
		/// </summary>
		public bool Remove(ISampleSegmentItem item)
		{
			if (!List.Contains(item))
			{
				return false;
			}
			List.Remove(item);
			return true;
		}

		public bool Contains(ISampleSegmentItem item)
		{
			return List.Contains(item);
		}

		public int IndexOf(ISampleSegmentItem item)
		{
			return List.IndexOf(item);
		}

		public void CopyTo(ISampleSegmentItem[] array, int arrayIndex)
		{
			InnerList.CopyTo(array, arrayIndex);
		}

		bool ICollection<ISampleSegmentItem>.IsReadOnly
		{
			get { return false; }
		}

		public new IEnumerator<ISampleSegmentItem> GetEnumerator()
		{
			foreach (object item in InnerList)
			{
				yield return (ISampleSegmentItem)item;
			}
		}
	}
}
