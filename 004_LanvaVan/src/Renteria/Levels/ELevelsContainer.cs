/*
 * Host wrapper for an embedded levels container. The constructor without a handle creates the
 * embedded object with function id 27. The nested LevelCollection mirrors each insert and clear to
 * the embedded side before it updates its own list. Properties map to fixed value indices through
 * GetValue and SetValue. Recorded level timestamps can be read one at a time or as one block from
 * the data transfer layer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

#pragma warning disable 1591

namespace LanvaVan.Renteria.Levels
{
	public class ELevelsContainer
		: ELevelBase
	{
		private const int FunctionId_Create = 27;
		private const int ValueIndex_AddLevel = 10;
		private const int ValueIndex_Clear = 11;
		private const int ValueIndex_Repeats = 12;
		private const int ValueIndex_LevelsTimestamp = 13;
		private const int ValueIndex_NrofLevelTimestamps = 14;
		private const int ValueIndex_RecordLevelTimes = 15;
		private const int ValueIndex_IsRootlevel = 16;
		private const int ValueIndex_LevelsTimestampPointer = 17;

		private readonly LevelCollection _levels;

		public ELevelsContainer(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
			_levels = new LevelCollection(this);
		}

		public ELevelsContainer(FunctionCallLayer fcl)
			: this(0, fcl)
		{
			// The chained constructor has already built _levels while the handle was 0, and the
			// real handle is assigned only here, after creation.
			_handle = CreateEmbeddedObject(FunctionId_Create);
		}

		public ELevelsContainer.LevelCollection Levels
		{
			get { return _levels; }
		}

		internal void Add(ELevelBase item)
		{
			// Only the child's handle is sent, so the child's embedded object must already exist;
			// a child whose handle is 0 is sent as 0.
			SetValue(ValueIndex_AddLevel, item.Handle);
		}

		internal void Clear()
		{
			SetValue(ValueIndex_Clear, 0);
		}

		internal long GetLevelTimestamp(int index)
		{
			return GetValue(ValueIndex_LevelsTimestamp, new EmbValue(index)).int64;
		}

		internal int LevelTimestampPointer
		{
			get
			{
				return GetValue(ValueIndex_LevelsTimestampPointer).IntValue;
			}
		}

		internal long[] GetLevelTimestamps()
		{
			int levelTimestampPointer = LevelTimestampPointer;
			int nrOfLevelTimestamps = NrOfLevelTimestamps;
			// Each timestamp takes 8 bytes, so 4 timestamps read a 32-byte block starting at the
			// pointer from index 17.
			byte[] binaryData = FunctionCallLayer.GetDataTransferLayer().RetrieveDataBlock(levelTimestampPointer, 8 * nrOfLevelTimestamps);

			long[] dataArray = new long[nrOfLevelTimestamps];
			// The raw bytes are reinterpreted as longs in machine byte order, and the copy length
			// follows the received block, which has to fit the count * 8 array.
			System.Buffer.BlockCopy(binaryData, 0, dataArray, 0, System.Buffer.ByteLength(binaryData));

			return dataArray;
		}

		internal int NrOfLevelTimestamps
		{
			get { return GetValue(ValueIndex_NrofLevelTimestamps).intVal; }
		}

		public int Repeats
		{
			get { return GetValue(ValueIndex_Repeats).intVal; }
			set { SetValue(ValueIndex_Repeats, value); }
		}

		public bool RecordLevelTimes
		{
			get { return GetValue(ValueIndex_RecordLevelTimes).intVal != 0; }
			set
			{
				// The embedded side gets 1 or 0, and the getter treats any nonzero value as true.
				if (value)
					SetValue(ValueIndex_RecordLevelTimes, 1);
				else
					SetValue(ValueIndex_RecordLevelTimes, 0);
			}
		}

		internal bool IsRootlevel
		{
			get { return GetValue(ValueIndex_IsRootlevel).boolVal; }
			set { SetValue(ValueIndex_IsRootlevel, value); }
		}

		public override string ToString()
		{
			return "ELevelsContainer";
		}

		[Editor(typeof(ELevelsCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public class LevelCollection : Collection<ELevelBase>
		{
			internal ELevelsContainer _parent;

			internal LevelCollection(ELevelsContainer parent)
			{
				_parent = parent;
			}

			/// <summary>
			/// Only inserts and clears reach the embedded side; removals and replacements change
			/// the host list alone.
			/// </summary>
			protected override void InsertItem(int index, ELevelBase item)
			{
				// The embedded side is updated first, so if SetValue throws, the item never enters
				// the host list.
				_parent.Add(item);
				base.InsertItem(index, item);
			}

			protected override void ClearItems()
			{
				_parent.Clear();
				base.ClearItems();
			}
		}
	}
}
