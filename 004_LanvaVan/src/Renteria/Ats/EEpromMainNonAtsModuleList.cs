/*
 * Maps 17 revision entries, one for each named module, onto a shared byte array from a given
 * offset, with entry i starting at offset+2i. Each entry is created once in the constructor and
 * subscribed to. Named properties, SetValues and CopyNonAtsModuleVersions change an entry by
 * copying its Major and Minor rather than replacing it, so the entry keeps its byte position and
 * its subscription. Member changes are re-raised as NonAtsChanged, carrying the entry index. A
 * CollectionEditor subclass restores entries after a cancelled edit, and a converter blanks the
 * collection's summary text in the grid.
 */
using LanvaVan.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
	[Serializable]
	[Editor(typeof(NonAtsModuleListEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[TypeConverter(typeof(NonAtsModuleListConverter))]
	public class EEPromMainNonAtsModuleList : ICollection
	{
		private List<EEPromMainNonAtsRevision> _list = new List<EEPromMainNonAtsRevision>();
		private readonly int _offset;
		private readonly byte[] _bytes;
		/// <summary>
		/// The number of entries and of names below. The name order fixes each entry's byte
		/// position.
		/// </summary>
		private const int ListCount = 17;

		/// <summary>
		/// Leaves the offset and bytes at their defaults, with an empty list.
		/// </summary>
		protected EEPromMainNonAtsModuleList() { }

		public EEPromMainNonAtsModuleList(int offset, byte[] bytes)
			: this()
		{
			_offset = offset;
			_bytes = bytes;
			List<string> tmpNames = new List<string>();
			tmpNames.Add("ADC164");
			tmpNames.Add("Analog Bus");
			tmpNames.Add("Analog Card");
			tmpNames.Add("Control Amplifier");
			tmpNames.Add("DAC164");
			tmpNames.Add("Digital Bus");
			tmpNames.Add("ECD");
			tmpNames.Add("ECN");
			tmpNames.Add("FI20");
			tmpNames.Add("FRA2");
			tmpNames.Add("MUX");
			tmpNames.Add("PGxxx Digital");
			tmpNames.Add("PGxxx Front");
			tmpNames.Add("PG100 CMP");
			tmpNames.Add("Power Supply");
			tmpNames.Add("Reserved 1");
			tmpNames.Add("Reserved 2");
			for (int i = 0; i < ListCount; i++)
			{
				// For example, with offset 40, entry 3 (Control Amplifier) starts at byte 46.
				List.Add(new EEPromMainNonAtsRevision(tmpNames[i], _offset + 2 * i, bytes));
				List[i].NonAtsMemberChanged += new ValueEventHandler<int>(EEPromMainNonAtsModuleList_NonAtsMemberChanged);
			}
		}

		private void EEPromMainNonAtsModuleList_NonAtsMemberChanged(object sender, ValueEventArgs<int> e)
		{
			// Treats the event value as the entry's byte position, so position 46 with offset 40
			// gives index 3.
			int ix = (e.Value - _offset) / 2;
			OnNonAtsChanged(new ValueEventArgs<int>(ix));
		}

		public void CopyNonAtsModuleVersions(EEPromMainNonAtsModuleList versionsToCopy)
		{
			// Runs over this list's count, so the source list must have at least as many entries.
			for (int i = 0; i < List.Count; i++)
			{
				SetNewVersion(versionsToCopy.List[i], i);
			}
		}

		/// <summary>
		/// Raises no NonAtsChanged itself; any notification comes from the entry's own change
		/// event.
		/// </summary>
		private void SetNewVersion(EEPromMainNonAtsRevision value, int index)
		{
			_list[index].Major = value.Major;
			_list[index].Minor = value.Minor;
		}

		[Browsable(false), XmlIgnore]
		public byte[] Bytes
		{
			get { return _bytes; }
		}

		[Browsable(false), XmlIgnore]
		public int Offset
		{
			get { return _offset; }
		}

		[Browsable(false), XmlIgnore]
		public List<EEPromMainNonAtsRevision> List
		{
			get { return _list; }
			set { _list = value; }
		}

		public void SetValues(EEPromMainNonAtsModuleList values)
		{
			// Copies the fixed 17 entries regardless of either list's current count.
			for (int i = 0; i < ListCount; i++)
			{
				SetNewVersion(values.List[i], i);
			}
		}

		[DisplayName("ADC164")]
		public virtual EEPromMainNonAtsRevision ADC164
		{
			get { return _list[0]; }
			set { SetNewVersion(value, 0); }
		}

		[DisplayName("Analog Bus")]
		public virtual EEPromMainNonAtsRevision AnalogBus
		{
			get { return _list[1]; }
			set { SetNewVersion(value, 1); }
		}

		[DisplayName("Analog Card")]
		public virtual EEPromMainNonAtsRevision AnalogCard
		{
			get { return _list[2]; }
			set { SetNewVersion(value, 2); }
		}

		[DisplayName("Control Amplifier")]
		public virtual EEPromMainNonAtsRevision ControlAmplifier
		{
			get { return _list[3]; }
			set { SetNewVersion(value, 3); }
		}

		[DisplayName("DAC164")]
		public virtual EEPromMainNonAtsRevision DAC164
		{
			get { return _list[4]; }
			set { SetNewVersion(value, 4); }
		}

		[DisplayName("Digital Bus")]
		public virtual EEPromMainNonAtsRevision DigitalBus
		{
			get { return _list[5]; }
			set { SetNewVersion(value, 5); }
		}

		[DisplayName("ECD")]
		public virtual EEPromMainNonAtsRevision ECD
		{
			get { return _list[6]; }
			set { SetNewVersion(value, 6); }
		}

		[DisplayName("ECN")]
		public virtual EEPromMainNonAtsRevision ECN
		{
			get { return _list[7]; }
			set { SetNewVersion(value, 7); }
		}

		[DisplayName("FI20")]
		public virtual EEPromMainNonAtsRevision FI20
		{
			get { return _list[8]; }
			set { SetNewVersion(value, 8); }
		}

		[DisplayName("FRA2")]
		public virtual EEPromMainNonAtsRevision FRA2
		{
			get { return _list[9]; }
			set { SetNewVersion(value, 9); }
		}

		[DisplayName("MUX")]
		public virtual EEPromMainNonAtsRevision MUX
		{
			get { return _list[10]; }
			set { SetNewVersion(value, 10); }
		}

		[DisplayName("PGxxx Digital")]
		public virtual EEPromMainNonAtsRevision PGxxxDigital
		{
			get { return _list[11]; }
			set { SetNewVersion(value, 11); }
		}

		[DisplayName("PGxxx Front")]
		public virtual EEPromMainNonAtsRevision PGxxxFront
		{
			get { return _list[12]; }
			set { SetNewVersion(value, 12); }
		}

		[DisplayName("PG100 CMP")]
		public virtual EEPromMainNonAtsRevision PG100CMP
		{
			get { return _list[13]; }
			set { SetNewVersion(value, 13); }
		}

		[DisplayName("Power Supply")]
		public virtual EEPromMainNonAtsRevision PowerSupply
		{
			get { return _list[14]; }
			set { SetNewVersion(value, 14); }
		}

		/// <summary>
		/// The reserved entries have no setter, so only SetValues, the copy method or the indexer
		/// can change them.
		/// </summary>
		[DisplayName("Reserved 1")]
		public virtual EEPromMainNonAtsRevision Reserved1
		{
			get { return _list[15]; }
		}

		[DisplayName("Reserved 2")]
		public virtual EEPromMainNonAtsRevision Reserved2
		{
			get { return _list[16]; }
		}

		public void CopyTo(Array array, int index)
		{
			// The target must be an EEPromMainNonAtsRevision array; any other array type throws
			// InvalidCastException at the cast.
			List.CopyTo((EEPromMainNonAtsRevision[])array, index);
		}

		[Browsable(false)]
		public bool IsSynchronized
		{
			get { return false; }
		}

		[Browsable(false)]
		public object SyncRoot
		{
			get { return ((ICollection)List).SyncRoot; }
		}

		[Browsable(false)]
		public int Count
		{
			get { return List.Count; }
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return List.GetEnumerator();
		}

		public IEnumerator<EEPromMainNonAtsRevision> GetEnumerator()
		{
			return List.GetEnumerator();
		}

		public EEPromMainNonAtsRevision this[int index]
		{
			get
			{
				return List[index];
			}
			set
			{
				// Replaces the stored object rather than copying its numbers, and reports the
				// index directly. The new object gets no subscription from this list, and
				// assigning the same reference raises nothing.
				if (List[index] != value)
				{
					List[index] = value;
					OnNonAtsChanged(new ValueEventArgs<int>(index));
				}
			}
		}

		/// <summary>
		/// Appended items get no change subscription and no named property.
		/// </summary>
		public void Add(EEPromMainNonAtsRevision item)
		{
			List.Add(item);
		}

		public event ValueEventHandler<int> NonAtsChanged;

		private void OnNonAtsChanged(ValueEventArgs<int> e)
		{
			if (NonAtsChanged != null)
			{
				NonAtsChanged(this, e);
			}
		}
	}

	public class NonAtsModuleListEditor : CollectionEditor
	{
		public NonAtsModuleListEditor()
			: base(typeof(EEPromMainNonAtsModuleList))
		{
		}

		/// <summary>
		/// Workaround to restore the previous values, as there is no way to determine a cancel of the selection dialog of the '...' button.
		/// The 'Cancel changes' is invoked for every new item selection in the dropdown list.
		/// </summary>
		private bool _Cancelled = false;

		protected override void CancelChanges()
		{
			_Cancelled = true;
			base.CancelChanges();
		}

		/// <summary>
		/// Builds a second list over the same offset and bytes before editing. If the dialog was
		/// cancelled, that list's Major and Minor values are copied back into each entry of the
		/// result, and the flag is cleared for the next edit.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			EEPromMainNonAtsModuleList current = value as EEPromMainNonAtsModuleList;
			if (current != null)
			{
				EEPromMainNonAtsModuleList previous = new EEPromMainNonAtsModuleList(current.Offset, current.Bytes);
				object res = base.EditValue(context, provider, value);
				EEPromMainNonAtsModuleList resEEprom = res as EEPromMainNonAtsModuleList;
				if (_Cancelled)	// exit via cancel button
				{
					for (int i = 0; i < resEEprom.List.Count; i++)
					{
						resEEprom.List[i].Major = previous.List[i].Major;
						resEEprom.List[i].Minor = previous.List[i].Minor;
					}
					_Cancelled = false;
				}
				return res;
			}
			else
			{
				// Other value types get the plain CollectionEditor behaviour.
				return base.EditValue(context, provider, value);
			}
		}
	}

	public class NonAtsModuleListConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// An empty string replaces the default text for any collection, so the grid row shows
			// nothing beside the expand box.
			if (destinationType == typeof(string) && value is ICollection)
			{
				// any not null value
				return string.Empty;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

}
