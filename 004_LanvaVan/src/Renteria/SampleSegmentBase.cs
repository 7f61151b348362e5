/*
 * Abstract base for sample segments, holding the item list, a start time and a duration stored net
 * of SoftwareOverheadTime. Clone makes a deep copy by a binary serialization round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace LanvaVan.Renteria
{
	[Serializable]
	public abstract class SampleSegmentBase : HObjectBase, ISampleSegment
	{
		/// <summary>
		/// Stored without overhead: with the default overhead of 50, Duration reads 100, and
		/// setting Duration to 300 stores 250.
		/// </summary>
		private int					_duration = 50;
		protected IList<ISampleSegmentItem>	_items;
		protected int				_startTime;

		/// <summary>
		/// Items
		/// </summary>
		public IList<ISampleSegmentItem> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns></returns>
		public ISampleSegment Clone()
		{
			MemoryStream memoryStream = new MemoryStream();
			BinaryFormatter binaryFormatter = new BinaryFormatter();

			binaryFormatter.Serialize(memoryStream, this);
			// The stream is rewound so Deserialize reads from the start of the bytes just written.
			memoryStream.Position = 0;
			return (ISampleSegment) binaryFormatter.Deserialize(memoryStream);
		}

		/// <summary>
		/// Duration
		/// </summary>
		public virtual int Duration
		{
			get { return _duration + SoftwareOverheadTime; }
			set { _duration = value - SoftwareOverheadTime; }
		}

		/// <summary>
		/// protected SampleSegmentBase
		/// </summary>
		protected SampleSegmentBase()
		{
		}

		/// <summary>
		/// StartTime
		/// </summary>
		public virtual int StartTime
		{
			get { return _startTime; }
			set { _startTime = value; }
		}

		/// <summary>
		/// SoftwareOverheadTime in microseconds.
		/// </summary>
		public virtual int SoftwareOverheadTime
		{
			get { return 50; }
		}
	}
}
