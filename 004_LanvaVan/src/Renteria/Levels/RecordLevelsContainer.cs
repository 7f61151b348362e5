/*
 * Level container that records sampled signals over several levels and repeats. The constructor
 * installs a multi-segment sampler and a property buffer container, and SetSamplerAndBuffer pushes
 * them down through nested containers and level items. Before a run, PreStart sizes the buffers
 * from the computed point count, capped at the USB-IF030 maximum. After the embedded side syncs
 * back, ProcessData fills the host buffers and, on the root, adds a Levelcount signal. PostStart
 * then adds a zero-based Corrected time signal and a 1-based Index signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Apk;

#pragma warning disable 1591

namespace LanvaVan.Renteria.Levels
{
	/// <summary>
	/// This is the main class for the acquisition of multiple types of signals
	/// during multiple time intervals.
	/// It is primarily designed to cope with relatively fast sampling rates,
	/// since the determination of the start and endtime of each level is performed
	/// in realtime, i.e. using the associated C++ class.
	/// </summary>
	[Serializable]
	public class RecordLevelsContainer
		: LevelsContainer, IGlobalSamplerSupport, ILocalSamplerSupport, IPropertyBufferSupport, IPrePostExecute
	{
		/// <summary>
		/// Slot var for the HEISampler instance.
		/// </summary>
		private HEISampler _hEISampler;

		/// <summary>
		/// Created lazily in SetSampler, then handed to MonitorAdc164 monitors of the level items.
		/// </summary>
		private HPropertyBufferContainer _hPropertybuffer;

		private bool _isGlobalSampler = true;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public RecordLevelsContainer()
		{
			Name = LocalizedText = "RecordLevelsContainer";
			ViewDataID = "Levels";
			// This blank sampler is replaced immediately, because SetSampler stores a clone of the
			// multi-segment sampler through SetSamplerAndBuffer.
			_hEISampler = new HEISampler();
			var instrument = TheRenteria.DefaultInstance.GetInstrument();
			// The buffers are sized from CalculatedNrOfPoints as it stands at this moment.
			SetSampler(HEISampler.CreateMultiSegmentSampler(instrument, true, true, true, 5000, 0));
			// SetSampler has just cleared this flag, so it is set again here.
			IsGlobalSampler = true;
		}

		protected override void GetPropertiesToHide(List<string> propertiesToHide)
		{
			propertiesToHide.Add("LevelsTimestamps");
			propertiesToHide.Add("DataArrays");
			propertiesToHide.Add("Sampler");
			propertiesToHide.Add("HPropertybuffer");
			base.GetPropertiesToHide(propertiesToHide);
		}

		/// <see cref="LevelsContainer.CreateOrAddRefEmbObject(FunctionCallLayer)"/>
		public override int CreateOrAddRefEmbObject(FunctionCallLayer fcl)
		{
			return CreateOrAddRefEmbObject( /*isRootLevel*/true, fcl);
		}

		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			var renteria = TheRenteria.FindInstance(fcl);
			if (renteria != null)
			{
				// Pre-sample values are registered only when a Renteria instance is found for the
				// call layer; otherwise only the base sub-components are created.
				AddPreSampleGetSetValues(renteria.GetInstrument().ElectrochemicalInterface);
			}

			base.CreateSubComponents(fcl);
		}

		protected override SetpointCalculator CreateSetpointCalculator()
		{
			TheRenteria renteria = null;
			// The instance is looked up from the first property the sampler collects. With no
			// properties, no calculator is created and null is returned.
			var properties = Sampler.CollectProperties();
			if (properties.Count > 0)
				renteria = TheRenteria.FindInstance(properties[0]);

			return renteria != null ? CreateSetpointCalculator(renteria.GetInstrument().ElectrochemicalInterface) : null;
		}

		/// <see cref="LanvaVan.Utils.Sequencer.LevelBase.SyncHostToEmbedded"/>
		public override void SyncHostToEmbedded()
		{
			base.SyncHostToEmbedded();
			// Level-time recording is turned on after the base sync, so the embedded side records
			// the timestamps that AddLevelCounters later reads.
			ELevelsContainer.RecordLevelTimes = true;
		}

		/// <see cref="LanvaVan.Utils.Sequencer.LevelBase.SyncEmbeddedToHost"/>
		public override void SyncEmbeddedToHost()
		{
			base.SyncEmbeddedToHost();
			// ProcessData runs only after the base sync has pulled the embedded data to the host.
			ProcessData();
		}

		/// <see cref="LanvaVan.Utils.Sequencer.ICommand.Commands"/>
		
		public override CommandCollection Commands
		{
			get { return base.Commands; }
			set
			{
				base.Commands = value;

				// The Defaultx50mVx1msSampler.ApkBufferSize and the
				// SetpointCalculator.ApkBufferSize must be the same and equal to
				// the total number of points.
				ReEvaluateBufferSize(this);
			}
		}

		protected override void OnLevelItemAdded(LevelItem item)
		{
			if (item != null)
			{
				// Every item added to this container monitors in Sample mode.
				item.LevelMonitorType = MonitorBase.LevelMonitorType.Sample;
			}
		}


		public override int Repeats
		{
			get { return base.Repeats; }
			set
			{
				base.Repeats = value;
				// The Defaultx50mVx1msSampler.ApkBufferSize and the
				// SetpointCalculator.ApkBufferSize must be the same and equal to
				// the total number of points.
				if (!IsConnected)
				{
					ReEvaluateBufferSize(this);
				}
			}
		}

		private IList FindRawTimeArray()
		{
			ICommandParameter cp;
			try
			{
				// A missing parameter surfaces as the caught ArgumentException and is treated as
				// null.
				cp = CommandParameters13["Raw" + SystemSignal.Time];
			}
			catch (ArgumentException)
			{
				cp = null;
			}

			if (cp == null)
				return null;

			var hLongBufferParameter = cp.Parameter as HInt64BufferParameter;
			// Int64 buffer parameters return only their available elements. Other parameters fall
			// back to their value as an IList, which is null for any other type.
			if (hLongBufferParameter != null)
				return hLongBufferParameter.AvailableElements();

			return cp.Parameter.Value as IList;
		}

		private void AddLevelCounters()
		{
			// The level start times are sorted ascending so that DetermineLevelNr can search for
			// the first larger stamp.
			var levelStamps = CollectLevelTimes(this, 1);
			levelStamps.Sort();

			var rawTimeArray = FindRawTimeArray();
			if (rawTimeArray == null)
			{
				// Avoid an exception when no data is returned.
				return;
			}

			var values = rawTimeArray.Count;
			var levelCounters = new List<int>();

			for (var i = 0; i < values; i++)
			{
				levelCounters.Add(DetermineLevelNr(Convert.ToInt64(rawTimeArray[i]), levelStamps));
			}

			// Levelcount is created once and its value is replaced on later runs.
			if (!CommandParameters13.Contains("Levelcount"))
			{
				CommandParameters13.Add(new CommandParameterDataArray("Levelcount", new ParameterObject(new List<int>()), IParameterDirection.Out, "", ParameterType.Signal));
				CommandParameters13["Levelcount"].Parent = this;
			}
			CommandParameters13["Levelcount"].Value = levelCounters;
		}

		private int DetermineLevelNr(long timestamp, List<long> levelStamps)
		{
			// The result is the number of stamps less than or equal to the timestamp. With stamps
			// 100, 200 and 300, a timestamp of 50 gives 0, 150 gives 1, 200 gives 2 and 350 gives
			// 3.
			for (var i = 0; i < levelStamps.Count; i++)
			{
				if (timestamp < levelStamps[i])
					return i;
			}
			return levelStamps.Count;
		}

		/// <see cref="LanvaVan.Utils.Sequencer.LevelBase.CalculatedNrOfPoints"/>
		public override int CalculatedNrOfPoints
		{
			get
			{
				int totalPoints = 0;
				foreach (LevelBase level in Levels)
				{
					totalPoints += level.CalculatedNrOfPoints;
				}
				// Two levels of 100 and 50 points with Repeats 3 give (100 + 50) * 3 = 450.
				totalPoints *= Repeats;
				return totalPoints;
			}
		}

		/// <see cref="LanvaVan.Utils.Sequencer.LevelBase.Duration"/>
		
		[ReadOnly(true)]
		public override double Duration
		{
			get
			{
				double totalTime = 0.0;
				foreach (LevelBase level in Levels)
				{
					totalTime += level.Duration;
				}
				// Duration is derived the same way as the point count, and the setter always
				// throws.
				totalTime *= Repeats;
				return totalTime;
			}
			set
			{
				throw new ApkException("Cannot set the duration of a level container.");
			}
		}

		/// <summary>
		/// Calculates the host buffers and, for the root level, the level counters.
		/// </summary>
		protected virtual void ProcessData()
		{
			if (HPropertybuffer != null)
			{
				HPropertybuffer.CalculateAllHostBuffers();
			}

			// Level counters are built only on the root, because only the root holds the raw time
			// signal they are matched against.
			if (IsRootLevel)
			{
				AddLevelCounters();
			}
		}

		/// <summary>
		/// Gets or sets the HEISampler used in (some of) the LevelItems in this RecordLevelsContainer.
		/// </summary>
		public virtual HEISampler Sampler
		{
			get { return _hEISampler; }
			set
			{
				_hEISampler = value;
				// The parent link is set only on the root level and only for a non-null sampler.
				if (IsRootLevel && value != null)
				{
					value.Parent = this;
				}
			}
		}

		public bool IsGlobalSampler
		{
			get { return _isGlobalSampler; }
			set { _isGlobalSampler = value; }
		}

		public virtual void SetSampler(HEISampler sampler)
		{
			// The point count is read before any buffer change and sizes every property buffered
			// below.
			var calculatedNrOfPoints = CalculatedNrOfPoints;
			if (HPropertybuffer == null)
			{
				HPropertybuffer = new HPropertyBufferContainer(this);
			}
			HEISampler snapSampler = null;

			if (sampler != null)
			{
				// From here on the container uses a clone of the passed sampler.
				snapSampler = sampler.Clone();
			}
			else
			{
				// When the sampler (set to null) is reset, the _Hpropertybuffer must be emptied.
				HPropertybuffer.HPropertyBufferCollection.Clear();
			}

			if (snapSampler != null)
			{
				HPropertybuffer.BufferProperties(snapSampler.CollectProperties(), calculatedNrOfPoints, true);
			}
			SetSamplerAndBuffer(snapSampler, HPropertybuffer);
			// Any call, including one with a null sampler, marks the container as non-global.
			IsGlobalSampler = false;
		}

		internal virtual void SetSamplerAndBuffer(HEISampler sampler, HPropertyBufferContainer propertyBuffer)
		{
			Sampler = sampler;

			// Nested containers recurse with the same sampler and buffer. Other commands that
			// support a global sampler get the sampler, and LevelItems with a MonitorAdc164 also
			// get the shared buffer. All other commands are left unchanged.
			foreach (ICommand command in Commands)
			{
				// deeper level
				if (command as RecordLevelsContainer != null)
				{
					(command as RecordLevelsContainer).SetSamplerAndBuffer(sampler, propertyBuffer);
					continue;
				}

				// local level
				if (command as IGlobalSamplerSupport != null)
				{
					(command as IGlobalSamplerSupport).SetSampler(sampler);

					var item = command as LevelItem;
					if (item != null &&
					    item.LevelMonitor is MonitorAdc164)
					{
						(item.LevelMonitor as MonitorAdc164).HPropertyBuffer = propertyBuffer;
					}
				}
			}
		}

		#region IPropertyBufferSupport members

		public virtual HPropertyBufferContainer HPropertybuffer
		{
			get { return _hPropertybuffer; }
			set { _hPropertybuffer = value; }
		}

		#endregion IPropertyBufferSupport members

		#region SimulatorHelper members

		public override SimulatorBase GetSimulator()
		{
			return new SimRecordLevelsContainer(this);
		}

		#endregion SimulatorHelper members

		public IList<HPropertyBufferContainer> PropertyBufferContainers
		{
			get
			{
				var result = new List<HPropertyBufferContainer>();
				// Only the root reports its buffer, so a nested container returns an empty list.
				if (IsRootLevel && HPropertybuffer != null)
				{
					result.Add(HPropertybuffer);
				}
				return result;
			}
		}

		#region IPrePostExecute Members

		/// <summary>
		/// Size of all the property buffers.
		/// </summary>
		[Description("Size of all the property buffers.")]
		[Category("Parameters - optional")]
		public int GlobalBufferSize { get; set; }

		/// <summary>
		/// Whether the GlobalBufferSize property overrides the size of all property buffers.
		/// </summary>
		[Description("Whether the GlobalBufferSize property overrides the size of all property buffers.")]
		[Category("Parameters - optional")]
		public bool GlobalBufferSizeOverride { get; set; }

		public bool PreStart()
		{
			if (IsRootLevel)
			{
				// property buffer size remains unset
				if (!GlobalBufferSizeOverride)
				{
					// Without the override, the buffer size follows the computed point count.
					GlobalBufferSize = CalculatedNrOfPoints;
				}

				// assure, that the buffer size can be handled by the USB-IF030
				if (HPropertybuffer != null)
				{
					var bufferSize = GlobalBufferSize;
					// If 12000 points meet a maximum of 10000, the buffer gets 10000 while
					// GlobalBufferSize stays at 12000.
					int maxBufferSize = HPropertybuffer.CalculateMaxNrOfElements(0, ProcessorType.USB_IF030);
					if (bufferSize > maxBufferSize)
					{
						bufferSize = maxBufferSize;
					}
					HPropertybuffer.GlobalBufferSize = bufferSize;
					// The host buffers are reset after resizing, so each run starts empty.
					HPropertybuffer.ResetAllHostBuffers();
                }
			}

			return true;
		}

		public void Execute()
		{
		}

		public void PostStart()
		{
			// The previous state is restored in the finally block, even when post-processing
			// throws.
			var previousCommandState = CommandState;
			try
			{
				CommandState = CommandState.PostProcessing;

				if (IsRootLevel)
				{
					if (CommandParameters13.Contains("Calc" + SystemSignal.Time))
					{
						var calcTimeList = CommandParameters13["Calc" + SystemSignal.Time].Value as List<double>;
						if (calcTimeList != null && calcTimeList.Count > 0)
						{
							var list = new List<double>(calcTimeList.Count);
							var startValue = calcTimeList[0];
							foreach (var calcTime in calcTimeList)
							{
								// Each time is shifted so the first sample is 0, and negative
								// results are clamped. For example, 2.5, 2.6 and 2.4 become 0, 0.1
								// and 0.
								list.Add(Math.Max(0.0, calcTime - startValue));
							}
							if (!CommandParameters13.Contains("Corrected time"))
							{
								CommandParameters13.Add(new CommandParameterDataArray("Corrected time", new ParameterObject(new List<double>()), IParameterDirection.Out, "s", ParameterType.Signal));
								CommandParameters13["Corrected time"].Parent = this;
							}

							CommandParameters13["Corrected time"].Value = list;
						}
					}

					// This is the longest non-input signal list other than Index. At least one
					// such IList must exist, because Max throws on an empty sequence.
					int maxLength =
						CommandParameters13.SignalCommandParameters.Where(cp => cp.Name != "Index" && cp.Direction != IParameterDirection.In)
							.Select(signal => signal.Value).OfType<IList>().Max(list => list.Count);
					// A longest list of 4 gives Index values 1, 2, 3 and 4; the Index parameter
					// must already be present.
					CommandParameters13["Index"].Value = Enumerable.Range(1, maxLength).ToList();
				}
			}
			finally
			{
				CommandState = previousCommandState;
			}
		}

		#endregion IPrePostExecute Members
	}
}
