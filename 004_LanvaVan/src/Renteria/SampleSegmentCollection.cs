using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The sample segments of a sampler, in sampling order. Changes raise the collection events,
	/// so a connected sampler can mirror them to the embedded sampler.
	/// </summary>
	[Serializable]
	public class SampleSegmentCollection : CollectionBaseWithEvents, IEnumerable<ISampleSegment>
	{
		/// <summary>
		/// Indexer.
		/// </summary>
		public ISampleSegment this[int index]
		{
			get { return (ISampleSegment)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a segment at the end.
		/// </summary>
		public int Add(ISampleSegment segment)
		{
			return List.Add(segment);
		}

		/// <summary>
		/// Inserts a segment at the given position.
		/// </summary>
		public void Insert(int index, ISampleSegment segment)
		{
			List.Insert(index, segment);
		}

		public void Remove(ISampleSegment segment)
		{
			List.Remove(segment);
		}

		public bool Contains(ISampleSegment segment)
		{
			return List.Contains(segment);
		}

		/// <summary>
		/// The ADC164 segments, in order.
		/// </summary>
		public List<SampleSegmentAdc164> SampleSegmentsAdc164
		{
			get { return InnerList.OfType<SampleSegmentAdc164>().ToList(); }
		}

		/// <summary>
		/// The get-value segments, in order.
		/// </summary>
		public List<SampleSegmentGetValues> SampleSegmentGetValues
		{
			get { return InnerList.OfType<SampleSegmentGetValues>().ToList(); }
		}

		/// <summary>
		/// The ADC164 segments that sample optimized (over one line period), in order.
		/// </summary>
		public List<SampleSegmentAdc164> OptimizedSampleSegmentsAdc164
		{
			get { return SampleSegmentsAdc164.FindAll(segment => segment.Optimized); }
		}

		/// <summary>
		/// Finds the first sample segment item, in any segment, whose property has the given name;
		/// null when there is none.
		/// </summary>
		public HSampleSegmentItem FindSampleSegmentItem(string propertyName)
		{
			foreach (ISampleSegment segment in this)
			{
				foreach (ISampleSegmentItem item in segment.Items)
				{
					HSampleSegmentItem segmentItem = item as HSampleSegmentItem;
					if (segmentItem != null && segmentItem.Property != null && segmentItem.Property.Name == propertyName)
					{
						return segmentItem;
					}
				}
			}
			return null;
		}

		public new IEnumerator<ISampleSegment> GetEnumerator()
		{
			foreach (object segment in InnerList)
			{
				yield return (ISampleSegment)segment;
			}
		}
	}
}
