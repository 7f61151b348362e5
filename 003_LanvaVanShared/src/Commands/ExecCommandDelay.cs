using System;
using System.Threading;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Commands
{
	/// <summary>
	/// The ExecCommandDelay class provides the ability to suspend the execution of
	/// a sequence. It will suspend the calculating thread. Depending on the number
	/// of threads this can affect the performance of the sequence execution.
	/// </summary>
	[Serializable]
	public class ExecCommandDelay : ExecCommandBase
	{
		#region Nested classes

		/// <summary>
		/// Class holding the parameter names.
		/// </summary>
		public class ParameterNames
		{
			#region Constants

			/// <summary>
			/// Name for intervaltime parameter.
			/// </summary>
			public const string IntervalTime = "IntervalTime";

			/// <summary>
			/// Name for count parameter.
			/// </summary>
			public const string Count = "Count";

			/// <summary>
			/// Name for elapsedcount parameter.
			/// </summary>
			public const string ElapsedCount = "ElapsedCount";

			#endregion
		}

		#endregion

		#region Member fields

		/// <summary>
		/// Abort counter, written through Interlocked from OnAbort while OnStart loops on another
		/// thread; any value above zero ends the loop.
		/// </summary>
		int _abort;

		#endregion

		#region Construction
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ExecCommandDelay()
			: this(1000, 5)
		{ }

		/// <summary>
		/// Constructor with parameters
		/// </summary>
		/// <param name="intervalTime">The delay interval between Count loop.</param>
		/// <param name="count">The number of loop</param>
		public ExecCommandDelay(int intervalTime, int count)
		{
			// Default is 5 loops of 1000 ms, so a freshly created delay waits about 5 seconds.
			LocalizedText = Name = "ExecCommandDelay";

			CommandParameters13.Add(new CommandParameter(ParameterNames.IntervalTime, "IntervalTime", new ParameterObject(), IParameterDirection.In));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Count, "Count", new ParameterObject(), IParameterDirection.In));
			// uses for keep track of insteration
			CommandParameters13.Add(new CommandParameter(ParameterNames.ElapsedCount, "ElapsedCount", new ParameterObject(), IParameterDirection.Out));

			IntervalTime = intervalTime;
			Count = count;
			// ElapsedCount is an output parameter that reports progress, counting how many
			// intervals have completed.
			InnerElapsedCount = 0;
			CommandParameters13.SetParent(this);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Value representing the number of loop (time delay). Setting and returning value are type of integer.
		/// </summary>
		public int Count
		{
			get { return CommandParameters13[ParameterNames.Count].ValueAsInt; }
			set { CommandParameters13[ParameterNames.Count].Value = value; }
		}

		/// <summary>
		/// Delay of a single loop in milliseconds. Setting and returning value are type of integer.
		/// </summary>
		public int IntervalTime
		{
			get { return CommandParameters13[ParameterNames.IntervalTime].ValueAsInt; }
			set { CommandParameters13[ParameterNames.IntervalTime].Value = value; }
		}

		/// <summary>
		/// Gets the elapsed count.
		/// </summary>
		/// <value>The elapsed count.</value>
		public int ElapsedCount
		{
			get { return InnerElapsedCount; }
		}

		/// <summary>
		/// Innermost elapsed count.
		/// </summary>
		private int InnerElapsedCount
		{
			get { return CommandParameters13[ParameterNames.ElapsedCount].ValueAsInt; }
			set { CommandParameters13[ParameterNames.ElapsedCount].Value = value; }
		}

		/// <summary>
		/// Gets the type: Miscellaneous.
		/// </summary>
		public override EnumCommandType Type
		{
			get { return EnumCommandType.Other; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a delay with the given Count and IntervalTime
		/// </summary>
		protected override void OnStart(object[] obj)
		{
			Console.WriteLine("ExecCommandDelay.Start()");

			// Both are reset on each start so a repeated run does not inherit an earlier abort or
			// progress.
			_abort = 0;
			InnerElapsedCount = 0;
			// Count and interval are read once, so changing them during the run has no effect
			// until the next start.
			int totalcount = Count;
			int duration = IntervalTime;
			// A zero or negative Count skips the loop and finishes at once with ElapsedCount 0.
			for (int i = 0; i < totalcount; i++)
			{
				EcoTrace.TraceVerbose("ExecCommandDelay execute...[{0}]", (totalcount - i));
				Thread.Sleep(duration);
				InnerElapsedCount++;
				// Abort and Stop are only checked after a full sleep, so stopping can lag by up to
				// one IntervalTime.
				if (_abort > 0 || CommandState.IsStoppedOrAborted())
				{
					break;
				}
			}

			base.OnStart(obj);
		}

		protected override void OnAbort()
		{
			EcoTrace.TraceVerbose("ExecCommandDelay.Abort()");

			// Interlocked makes the increment visible to the looping thread; repeated aborts only
			// raise the counter further.
			Interlocked.Increment(ref _abort);

			base.OnAbort();
		}
		#endregion
	}
}
