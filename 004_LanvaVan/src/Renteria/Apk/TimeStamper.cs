namespace LanvaVan.Renteria.Apk
{
	/// <summary>
	/// Elapsed time and so on.
	/// </summary>
	public class TimeStamper
	{
		private readonly AST _theAst;

		/// <summary>
		/// Each method maps to one AST value index: 2 elapsed time, 3 latch, 4 start, 5 reset, 6
		/// start and reset, 7 wait test, 8 timing source.
		/// </summary>
		internal TimeStamper(AST theAst)
		{
			_theAst = theAst;
		}

		public uint LatchTimers()
		{
			return _theAst.GetValue(3).uint32;
		}

		public long ElapsedTime()
		{
			return _theAst.GetValue(2).Int64Value;
		}

		public void ElapsedTimeSet(long value)
		{
			_theAst.SetValue(2, new EmbValue(value));
		}

		public void Start()
		{
			_theAst.SetValue(4, new EmbValue(0)); // Null included to use equal names in embedded and pc code.
		}

		public void Reset()
		{
			_theAst.SetValue(5, new EmbValue(0)); // Null included to use equal names in embedded and pc code.
		}

		public void StartAndReset()
		{
			_theAst.SetValue(6, new EmbValue(0)); // Null included to use equal names in embedded and pc code.
		}

		/// <summary>
		/// To permit the waiting on polling or other actions for a certain msec.
		/// </summary>
		/// <param name="msec">The time to wait in ms.</param>
		public uint WaitTest(int msec)
		{
			// The wait time travels as the GetValue argument. The reply is read as an unsigned
			// 32-bit value.
			return _theAst.GetValue(7, new EmbValue(msec)).uint32;
		}

		/// <summary>
		/// Determine if we are using the internal or external hardware timer.
		/// </summary>
		public bool ExternalTiming()
		{
			// Any nonzero int means external timing.
			return _theAst.GetValue(8).intVal != 0;
		}
	}
}
