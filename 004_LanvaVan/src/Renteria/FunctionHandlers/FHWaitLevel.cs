
namespace LanvaVan.Renteria.FunctionHandlers
{
	/// <summary>
	/// Waits for a certain specified time. The measurement frequency is
	/// unchanged (scan-frequency), but no measurement data are created.
	/// </summary>
	/// <remarks>
	/// <para>If the Wait-Level is used as a measure-level, the number of data
	/// points created is in most cases one, namely the last measurement before
	/// (or, if the Wait-time is very short, exactly at the moment) when the
	/// time is running out.</para>
	/// <para>The Wait-Level is normally used as a non-measure-level (typically
	/// a sub-level) to get a certain time shift at the beginning of a level
	/// or at the end.</para>
	/// <para>The Wait-Level holds the scanrate of its superlevel.</para>
	/// </remarks>
	[System.Serializable]
	public class FHWaitLevel : FHLevel
	{
		/// <summary>
		/// Creates a new <c>FHWaitLevel</c> function handler level, and takes
		/// the necessary initialization values from the instrument's default
		/// configuration.
		/// </summary>
		public FHWaitLevel(Instrument instrument) : this(instrument, TheRenteria.FindInstance(instrument).LinePeriodTimeInMicroseconds())
		{			
		}
		public FHWaitLevel(Instrument instrument, int linePeriodTimeInMicroseconds) : base(instrument, 0.1, 50, true)
		{
			Name = "FHWaitLevel";
			// Whenever a real Renteria is connected, the following is required. However, some 
			// unit tests pass false as the boolean value in the FHLevel constructor
			// which actually tells the level NOT to initialize itself with self-generated
			// values. They instead rely on the values being initialized by the firmware.
			// This if() statement allows Sampler to be null, but initializes the time segment
			// if there IS one.
			if (null != Sampler)
			{
				// Every Adc164 segment gets one line period as its sample time; with no segments
				// nothing changes.
				foreach(SampleSegmentAdc164 seg in this.Sampler.SampleSegments.SampleSegmentsAdc164)
				{
					// Wait times should be equal to the linePeriodTime because
					// this allows capturing the state of the electrochemical system
					// in a fairly timely manner - users adjust to this requirement
					// and it is now forever 'the way it was always meant to be'.
					seg.TimeInMicroseconds = linePeriodTimeInMicroseconds;
				}
			}
			// Goes through base because this class's own PropertyBufferContainer throws on set.
			// The `new` property only hides the base one, so code holding an FHLevel reference
			// still reaches the base property and reads null.
			base.PropertyBufferContainer = null;
		}
		/// <summary>
		/// Deserialization needs this constructor on each ISerializable subclass; it only forwards
		/// to the base.
		/// </summary>
		protected FHWaitLevel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context):base(info, context) {}
		/// <summary>
		/// Reads the line period from the default instance through the instrument constructor.
		/// </summary>
		public FHWaitLevel():this(TheRenteria.DefaultInstance.GetInstrument())
		{
		}

		/// <summary>
		/// Creates a new <c>FHWaitLevel</c> function handler level, using
		/// default values from the instrument's default configuration. Then it
		/// will set the value of the property <see cref="TimeToWait"/> to the
		/// given value.
		/// </summary>
		public FHWaitLevel(double timeToWait):this()
		{
			// Set after the chained constructor, so it replaces whatever duration the base gave.
			TimeToWait = timeToWait;
		}

		/// <summary>
		/// Creates a new <c>FHWaitLevel</c> function handler level, and takes
		/// the necessary initialization values from the instrument's default
		/// configuration. Then it will set the value of the property
		/// <see cref="TimeToWait"/> to the given value.
		/// </summary>
		public FHWaitLevel(Instrument instrument, double timeToWait):this(instrument)
		{
			TimeToWait = timeToWait;
		}

		[System.ComponentModel.Browsable(false)]
		public override double IntervalTime
		{
			get {return base.IntervalTime;}
			// Interval is fixed by the base level; only reading it is allowed.
			set {throw new ApkException("Cannot set Intervaltime for WaitLevel");}
		}
		// Never should be used to do a measurement => forbidden by taking off
		// from design.
		[System.ComponentModel.Browsable(false)]
		public override int TotalNrOfDataPointsToMeasure
		{
			get { return base.TotalNrOfDataPointsToMeasure; }
			set { base.TotalNrOfDataPointsToMeasure = value; }
		}

		/// <summary>
		/// Gets or sets the time in seconds to wait.
		/// </summary>
		[System.ComponentModel.Description
			("The time to wait in seconds.")]
		[System.ComponentModel.Category("Configuration")]
		public double TimeToWait
		{
			// TimeToWait is another name for Duration; no range check is done here.
			get {return Duration;}
			set {Duration = value;}
		}

		// Allow no PropertyBufferContainers
		public new HPropertyBufferContainer PropertyBufferContainer
		{
			// Both accessors throw, so within this class the base member must be used, as the
			// constructor does.
			get {throw new System.NotSupportedException("Wait Level does not support PropertyBufferContainers. Please use FHLevel if PropertyBufferContainers are req'd");}
			set {throw new System.NotSupportedException("Wait Level does not support PropertyBufferContainers. Please use FHLevel if PropertyBufferContainers are req'd");}
		}
	}
}
