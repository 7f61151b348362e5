using System;
using System.Text;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Host object for SampleSegment (ADC164)
	/// </summary>
	[Serializable]
	public class SampleSegmentAdc164 : SampleSegmentBase
	{
		// timeInMicroseconds is the ADC sample time
		private int		_timeInMicroSeconds;
		// autogain stops or continues autoranging
		private bool	_autoGain;

		private bool    _optimizedSet;
		private bool    _optimized;

		private int		_sampleTechnique = (int) Renteria.SampleTechnique.GainSwitching;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="TimeInMicroSeconds"></param>
		/// <param name="bAutogain"></param>
		public SampleSegmentAdc164(int TimeInMicroSeconds, bool bAutogain) 
		{
			// The time and gain are only stored here; they reach the device in
			// ConnectWithEmbObject, which passes them to AddSampleSegment.
			_timeInMicroSeconds = TimeInMicroSeconds;
			_autoGain = bAutogain;

			// The handlers are hooked before the collection is stored, so every later insert,
			// remove, clear or replace is mirrored to the device while connected.
			SampleSegmentItemCollection items = new SampleSegmentItemCollection();
			items.InsertComplete += SegmentItems_InsertComplete;
			items.RemoveComplete += SegmentItems_RemoveComplete;
			items.Clearing += SegmentItems_Clearing;
			items.Set += SegmentItems_Set;
			_items = items;

			DefaultSampleTechnique = Renteria.SampleTechnique.GainSwitching;
		}
		/// <summary>
		/// constructor
		/// </summary>
		public SampleSegmentAdc164()
			: this(20000, true)
		{
		}
		/// <summary>
		/// CreateTheEmbObject
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		public override int CreateTheEmbObject(Renteria.Apk.FunctionCallLayer fcl) 
		{
			// This segment is never created on its own; it only connects through
			// ConnectWithEmbObject with a sampler.
			throw new ApkException("Cannot CreateTheEmbObject() in SampleSegmentAdc164");
		}

		/// <summary>
		/// ConnectWithEmbObject
		/// </summary>
		/// <param name="p"></param>
		public void ConnectWithEmbObject(EEISampler2 p) 
		{
			// Gain switching needs a sample time of at least 100 microseconds; 99 throws here
			// before anything is added to the sampler.
			if (SampleTechnique == Renteria.SampleTechnique.GainSwitching  &&  _timeInMicroSeconds < 100)
			{
				throw new ArgumentOutOfRangeException("sample mean time to small for gainswitching");
			}
			EEISampleSegment efSampleSegment = p.AddSampleSegment(_timeInMicroSeconds, _autoGain);
			base.ConnectWithEmbObject(efSampleSegment);
			// The technique is written after base.ConnectWithEmbObject, because EEISampleSegment
			// only resolves once the embedded object is attached.
			EEISampleSegment.SampleTechnique = _sampleTechnique;
			foreach (HSampleSegmentItem segItem in Items)
			{
				AddSampleSegmentItem(segItem);
			}
			// The local reference from AddSampleSegment is released once the base object holds the
			// segment and all items are added.
			efSampleSegment.Release();
		}

		/// <summary>
		/// ReleaseSubComponents
		/// </summary>
		protected override void ReleaseSubComponents() 
		{
			foreach (HSampleSegmentItem i in Items)
			{
				RemoveSampleSegmentItem(i);
			}
		}

		/// <summary>
		/// TimeInMicroseconds
		/// </summary>
		public int TimeInMicroseconds 
		{
			get
			{
				return _timeInMicroSeconds;
			}
			set
			{
				_timeInMicroSeconds = value;
				if (IsConnected) 
				{
					EEISampleSegment.TimeInMicroseconds = value;
				}
			}
		}

		/// <summary>
		/// Optimized
		/// </summary>
		public bool Optimized
		{
			get
			{
				// Until SetOptimized has been called, any positive sample time counts as
				// optimized.
				if (!_optimizedSet)
					return TimeInMicroseconds > 0;
				return _optimized;
			}
		}

		/// <summary>
		/// SetOptimized
		/// </summary>
		/// <param name="optimized"></param>
		public void SetOptimized(bool optimized)
		{
			if (optimized)
			{
				TheRenteria renteria = null;
				// The line frequency comes from the first item whose property belongs to a known
				// instance; with no items, or none found, 50 Hz is assumed.
				foreach (ISampleSegmentItem segItem in Items)
				{
					renteria = TheRenteria.FindInstance(segItem.Property);
					if (renteria != null)
						break;
				}
				LineFrequency lineFreq = renteria != null ? renteria.LineFrequency : LineFrequency._50Hz;
				// An optimized segment samples for exactly one line period, which averages out
				// mains hum.
				SetOptimized(optimized, TheRenteria.LinePeriodTimeInMicroseconds(lineFreq));
			}
			else
			{
				// Turning optimization off sets the sample time to 0.
				SetOptimized(optimized, 0);
			}
		}

		/// <summary>
		/// SetOptimized
		/// </summary>
		/// <param name="optimized"></param>
		/// <param name="timeInMicroseconds"></param>
		public void SetOptimized(bool optimized, int timeInMicroseconds)
		{
			_optimized = optimized;
			_optimizedSet = true;
			// Goes through the property setter so a connected segment gets the new time at once.
			TimeInMicroseconds = timeInMicroseconds;
		}

		/// <summary>
		/// SoftwareOverheadTime
		/// </summary>
		public override int SoftwareOverheadTime 
		{
			get
			{
				int softwareOverheadTime = 60;
				// With no items the overhead is just the 60 microsecond base.
				if (Adc164SegmentItems.Count == 0)
					return softwareOverheadTime;
				// The first item's property is assumed to be an HRawPropertyAdc164; any other type
				// makes this cast throw.
				HAdc164 hAdc164 = ((HRawPropertyAdc164) Adc164SegmentItems[0].Property).HAdc164;
				int gainSettlingTime = 60;
				if (hAdc164 != null)
				{
					gainSettlingTime = ((Adc164ModuleProperties) hAdc164.GetRenteriaModuleProperties()).GainSettlingTime.IntValue;
				}
				// Autogain or several channels need a second gain change, so settling is doubled
				// and 20 is added. With the default 60: 60 + 20 + 120 = 200 microseconds, against
				// 120 for one fixed-gain channel.
				if (AutoGain || Adc164SegmentItems.Count > 1)
				{
					gainSettlingTime *= 2;
					softwareOverheadTime += 20;
				}
				softwareOverheadTime += gainSettlingTime;
				return softwareOverheadTime;
			}
		}

		internal static int StandardSoftwareOverheadTime
		{
			get
			{
				return 150;
			}
		}

		/// <summary>
		/// Duration
		/// </summary>
		public override int Duration
		{
			get { return TimeInMicroseconds + SoftwareOverheadTime; }
			// The overhead depends on items and AutoGain, so a Duration set now reads back
			// differently once those change.
			set { TimeInMicroseconds = value - SoftwareOverheadTime; }
		}

		/// <summary>
		/// AutoGain
		/// </summary>
		public bool AutoGain
		{
			get { return _autoGain; }
			set { _autoGain = value; }
		}

		/// <summary>
		/// EEISampleSegment
		/// </summary>
		public EEISampleSegment EEISampleSegment 
		{
			get
			{
				return EObjectBase as EEISampleSegment;
			}
		}

		/// <summary>
		/// Adc164SegmentItems
		/// </summary>
		public SampleSegmentItemCollection Adc164SegmentItems 
		{
			get
			{
				return Items as SampleSegmentItemCollection;
			}
		}

		/// <summary>
		/// ToString
		/// </summary>
		public override string ToString() 
		{
			StringBuilder builder = new StringBuilder("Seg");
			// An empty segment prints as "Seg", with no markers and no brackets.
			if (Items.Count == 0)
			{
				return builder.ToString();
			}
			if (SampleTechnique == Renteria.SampleTechnique.GainSwitching)
			{
				builder.Append("*");
			}
			if (Optimized)
			{
				builder.Append(Symbols.SigmaCapital);
			}
			builder.Append("(");
			foreach (HSampleSegmentItem segItem in Items)
			{
				if (segItem.Property != null)
				{
					builder.Append(segItem.Property.Name + ",");
				}
			}
			// Drops the trailing comma; if no item has a property, this removes the "(" instead.
			builder.Remove(builder.Length - 1, 1);
			builder.Append(")");
			return builder.ToString();
		}

		private void CheckNumberOfItems(int sampleTechnique)
		{
			// Gain switching allows at most 6 items. The check runs after an insert, so the
			// seventh item is already in the collection when this throws.
			if (Items.Count > 6  &&  sampleTechnique == (int) Renteria.SampleTechnique.GainSwitching)
			{
				throw new ApkException("Too many segment items (max = 6) for GainSwitching");
			}
		}

		// Event handler when an item is added (refresh time!)
		private void SegmentItems_InsertComplete(object sender, CollectionEventArgs e)
		{
			CheckNumberOfItems(_sampleTechnique);
			if (IsConnected)
			{
				AddSampleSegmentItem(e.Value as HSampleSegmentItem);
			}
		}

		// private function to add the item to this object, or this object to the item.	
		private void AddSampleSegmentItem(HSampleSegmentItem p)
		{
			// Adding an item increases the item's embedded reference count;
			// RemoveSampleSegmentItem releases it again.
			p.CreateOrAddRefEmbObject(true, EEISampleSegment.FunctionCallLayer);
			EEISampleSegment.Add(p.ESampleSegmentItem);
		}

		// Event handler when an item is removed
		private void SegmentItems_RemoveComplete(object sender, CollectionEventArgs e)
		{
			if (IsConnected)
			{
				RemoveSampleSegmentItem(e.Value as HSampleSegmentItem);
			}
		}

		private void RemoveSampleSegmentItem(HSampleSegmentItem p)
		{
			// A lost device connection is only traced, so the host item's connection is still
			// released below.
			try
			{
				EEISampleSegment.Remove(p.ESampleSegmentItem);
			}
			catch (System.UnauthorizedAccessException)
			{
				EcoTrace.TraceInfo("Connection unavailable during SampleSegmentAdc164.RemoveSampleSegmentItem");
			}
			catch (ApkException)
			{
				EcoTrace.TraceInfo("Connection unavailable during HEI.ReleaseSubComponents");
			}
			catch (AccessViolationException)
			{
				EcoTrace.TraceInfo("Connection unavailable during SampleSegmentAdc164.RemoveSampleSegmentItem");
			}
			p.ReleaseConnection();
		}

		// Event handler when the items are cleared.
		private void SegmentItems_Clearing(object sender, CollectionEventArgs e)
		{
			if (IsConnected)
			{
				foreach (HSampleSegmentItem segmentItem in Items)
				{
					RemoveSampleSegmentItem(segmentItem);
				}
			}
		}

		// Event handler when the items are changed
		private void SegmentItems_Set(object sender, CollectionEventArgs e)
		{
			if (IsConnected)
			{
				// The old item is removed before the new one is added, so the device never holds
				// both.
				RemoveSampleSegmentItem(e.OldValue as HSampleSegmentItem);
				AddSampleSegmentItem(e.Value as HSampleSegmentItem);
			}
		}

		/// <summary>
		/// The sampletechnique of this segment if no sampletechnique is available on the renteria device.
		/// </summary>
		public SampleTechnique DefaultSampleTechnique { get; set; }

		/// <summary>
		/// SeqmentAutotype describes if and which optimization is to be used for every Segment.
		/// </summary>
		public SampleTechnique SampleTechnique {
			get
			{
				if (IsConnected)
				{
					// While connected the device value wins and overwrites the cached one.
					_sampleTechnique = EEISampleSegment.SampleTechnique;
				}
				// A value the device reports outside the enum is mapped to Error and is not passed
				// on as a cast.
				return Enum.IsDefined(typeof(SampleTechnique), _sampleTechnique)
					       ? (SampleTechnique) _sampleTechnique
					       : Renteria.SampleTechnique.Error;
			}
			set
			{
				// The item limit is checked against the new technique, before the new
				// value is written.
				CheckNumberOfItems((int) value);
				_sampleTechnique = (int) value;
				if (IsConnected)
				{
					EEISampleSegment.SampleTechnique = _sampleTechnique;
				}
			}
		}

		/// <summary>
		/// Create a segment for the given parameters:
		/// </summary>
		/// <param name="timeInusec"></param>
		/// <param name="signalProperties"></param>
		/// <returns></returns>
		public static SampleSegmentAdc164 CreateSegment(int timeInusec, params HRawProperty[] signalProperties)
		{
			SampleSegmentAdc164 result = new SampleSegmentAdc164(timeInusec, true);

			foreach (HRawProperty rawProperty in signalProperties)
			{
				HRawPropertyAdc164 hProp = rawProperty as HRawPropertyAdc164;
				// Only ADC164 properties are accepted; the first other type aborts and leaves the
				// half-built segment unused.
				if (hProp == null)
					throw new System.ArgumentException("All signalProperties should be of the type SampleSegmentAdc164");

				result.Adc164SegmentItems.Add(hProp);
			}
			return result;
		}
	}
}
