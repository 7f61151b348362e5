using System;
using System.Threading;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Repeat step that starts its child steps every IntervalTime seconds for Duration seconds:
	/// 200 s at 20 s gives 10 passes, started at 0, 20, ..., 180 s. After a pass it waits for the
	/// next start time and reports the time left through Delayed.
	/// </summary>
	[Serializable]
	public class ExecCommandTimedRepeat : ExecCommandRepeat2
	{
		public new class ParameterNames
		{
			public const string Duration = "Duration";
			public const string IntervalTime = "IntervalTime";
			public const string NrOfRepeats = "NrOfRepeats";
			public const string Time = "Time";
		}

		[NonSerialized]
		private ValueEventHandler<TimeSpan> _delayed;

		[NonSerialized]
		private DateTime _startTime;

		public ExecCommandTimedRepeat()
		{
			LocalizedText = Name = "ExecCommandTimedRepeat";
			ViewDataID = "ExecCommandTimedRepeat";
			CommandParameters13.Add(new CommandParameter(ParameterNames.Duration, ParameterNames.Duration, new ParameterObject(60.0), IParameterDirection.In, "s"));
			CommandParameters13.Add(new CommandParameter(ParameterNames.IntervalTime, ParameterNames.IntervalTime, new ParameterObject(10.0), IParameterDirection.In, "s"));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Time, ParameterNames.Time, new ParameterObject(0.0), IParameterDirection.Out, "s"));
			CommandParameters13.SetParent(this);
		}

		/// <summary>
		/// How long, in seconds, passes are started.
		/// </summary>
		public double Duration
		{
			get { return CommandParameters13[ParameterNames.Duration].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.Duration].Value = value; }
		}

		/// <summary>
		/// Seconds from the start of one pass to the start of the next.
		/// </summary>
		public double IntervalTime
		{
			get { return CommandParameters13[ParameterNames.IntervalTime].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.IntervalTime].Value = value; }
		}

		/// <summary>
		/// Seconds from the start of this step to the start of the current pass.
		/// </summary>
		public double Time
		{
			get { return CommandParameters13[ParameterNames.Time].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.Time].Value = value; }
		}

		/// <summary>
		/// The passes that start within Duration; none without a positive interval.
		/// </summary>
		public override int NrOfRepeats
		{
			get
			{
				if (IntervalTime <= 0 || Duration <= 0)
					return 0;
				return (int)Math.Ceiling(Duration / IntervalTime);
			}
		}

		/// <summary>
		/// Raised while waiting for the next pass with the time left, and with zero when the wait
		/// is over.
		/// </summary>
		public event ValueEventHandler<TimeSpan> Delayed
		{
			add { _delayed += value; }
			remove { _delayed -= value; }
		}

		protected void OnDelayed(ValueEventArgs<TimeSpan> e)
		{
			if (_delayed != null)
				_delayed(this, e);
		}

		protected override void OnStart(object[] args)
		{
			_startTime = DateTime.Now;
			base.OnStart(args);
		}

		protected override void StartingIteration(ExecCommandSequence sequence)
		{
			Time = (DateTime.Now - _startTime).TotalSeconds;
			base.StartingIteration(sequence);
		}

		/// <summary>
		/// Waits until the next pass is due; an abort or stop ends the wait.
		/// </summary>
		protected override void Delay()
		{
			if (Repeat <= 0)
				return;

			DateTime next = _startTime.AddSeconds(RepeatNumber * IntervalTime);
			TimeSpan left = next - DateTime.Now;
			while (left > TimeSpan.Zero && !CommandState.IsFinished())
			{
				OnDelayed(new ValueEventArgs<TimeSpan>(left));
				Thread.Sleep(left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
				left = next - DateTime.Now;
			}
			OnDelayed(new ValueEventArgs<TimeSpan>(TimeSpan.Zero));
		}

		public override EnumCommandType Type
		{
			get { return EnumCommandType.Control; }
		}
	}
}
