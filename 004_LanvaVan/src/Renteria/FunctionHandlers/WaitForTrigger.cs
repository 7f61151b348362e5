using System;
using System.Timers ;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer ;

namespace LanvaVan.Renteria.FunctionHandlers
{
	/// <summary>
	/// Holds the sequence until the checked bit pattern matches the mask or the time limit expires.
	/// </summary>
	[Serializable]
	public abstract class WaitForTrigger : FHHold
	{
		#region Member variables.
		#region Non Serialized
        [NonSerialized()]
        System.Timers.Timer _timer;		// timer
        [NonSerialized()]
        DateTime _timerStart;			// timestamp for starting 'time out'
        /// <summary>
        /// While paused, the timeout is not checked and the mask does not end the wait; the bit
        /// pattern is still reported.
        /// </summary>
        [NonSerialized()]
        bool _paused;					// to make 'time out' on passive time only
        [NonSerialized()]
        ValueEventHandler<string> _bitPatternChanged;
        [NonSerialized()]
        ValueEventHandler<TimeSpan> _timeRemainingChanged;
		#endregion
		#endregion

		#region Public declarations

		#endregion

		#region Private declarations

		#region Parameter defaults

		/// <summary>
		/// 'x' means don't care; only '1' and '0' characters in the mask are checked.
		/// </summary>
		private const string	_defaultMask = "xxxxxxxx";
		private const bool		_defaultTimeOut = false;
		private const int		_defaultTimeLimit = 5;

		#endregion

		#region Parameter names
        /// <summary>
        /// Collecting parameter names as constants.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Name of parameter Mask
            /// </summary>
            public const string Mask = "Mask";
            /// <summary>
            /// Name of parameter TimeOut
            /// </summary>
            public const string TimeOut = "TimeOut";
            /// <summary>
            /// Name of parameter TimeLimit
            /// </summary>
            public const string TimeLimit = "TimeLimit";
        }
		#endregion

        #region Events
        /// <summary>
        /// Event that will be fired when the signal that is checked gives a new value
        /// </summary>
        public event ValueEventHandler<string> BitPatternChanged
        {
            add
            {
                this._bitPatternChanged += value;
            }
            remove
            {
                this._bitPatternChanged -= value;
            }
        }
        /// <summary>
        /// Event handling if the BitPatterChanged event is called.
        /// </summary>
        /// <param name="bitPattern">bitPattern string</param>
        protected void OnBitPatternChanged(string bitPattern)
        {
            if (this._bitPatternChanged != null)
            {
                this._bitPatternChanged(this, new ValueEventArgs<string>(bitPattern));
            }
        }

        /// <summary>
        /// Event that will be fired when the time remaining value changes 
        /// </summary>
        public event ValueEventHandler<TimeSpan> TimeRemainingChanged
        {
            add
            {
                this._timeRemainingChanged += value;
            }
            remove
            {
                this._timeRemainingChanged -= value;
            }
        }

        /// <summary>
        /// Event handling if the time remaining has changed.
        /// </summary>
        protected void OnTimeRemainingChanged(TimeSpan timeSpan)
        {
            if (this._timeRemainingChanged != null)
            {
                this._timeRemainingChanged(this, new ValueEventArgs<TimeSpan>(timeSpan));
            }
        }
        #endregion
		#endregion

		#region Construction/destruction.

        public WaitForTrigger()
        {
            // setup parameters
            CommandParameters13.Add(new CommandParameter(
                ParameterNames.Mask,
                ParameterNames.Mask,
                new ParameterObject(_defaultMask),
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.TimeOut,
                ParameterNames.TimeOut,
                new ParameterObject(_defaultTimeOut),
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(
                ParameterNames.TimeLimit,
                ParameterNames.TimeLimit,
                new ParameterObject(_defaultTimeLimit),
                IParameterDirection.In));

            CommandParameters13.SetParent(this);
        }
		#endregion Construction/destruction.

		#region miscellaneous functions.
        /// <summary>
        /// Abstract property to determine how many digits the signal that is checked has
        /// </summary>
        protected abstract int NumberOfBits
        {
            get;
        }

        /// <summary>
        /// Abstract function to get the value that is available to check.
        /// </summary>
        /// <returns>Value to check</returns>
        protected abstract byte GetCurrentValue();

        /// <summary>
        /// Parameter Mask tells which bits are to check when waiting for external trigger
        /// </summary>
        public string Mask
		{
			get
			{
				return CommandParameters13[ParameterNames.Mask].ValueAsString;
			}
			set
			{
				CommandParameters13[ParameterNames.Mask].Value = value;
			}
		}

		/// <summary>
		/// Parameter TimeOut determines if Timeout or Trigger has to be used.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
		public bool TimeOut
		{
			get
			{
				bool returnValue = _defaultTimeOut;

                try
                {
                    returnValue = CommandParameters13[ParameterNames.TimeOut].ValueAsBoolean;
                }
                catch
                {
                    // return default value
                }

				return returnValue;
			}
			set
			{
				CommandParameters13[ParameterNames.TimeOut].Value = value;
			}
		}

		/// <summary>
		/// Parameter TimeLimit determines the period of waiting time for timeout. This is in seconds.
		/// </summary>
		public int TimeLimit
		{
			get
			{
				int returnValue = _defaultTimeLimit;

                try
                {
                    returnValue = CommandParameters13[ParameterNames.TimeLimit].ValueAsInt;
                }
                catch
                {
                    // return default value
                }

				return returnValue;
			}
			set
			{
				CommandParameters13[ParameterNames.TimeLimit].Value = value;
			}
		}

        /// <summary>
        /// The monitoring interval (in msec). Default = 100;
        /// </summary>
        private double _timerInterval = 100.0;
        public double TimerInterval
        {
            get
            {
                return _timerInterval;
            }
            set
            {
                _timerInterval = value;
            }
        }

        /// <summary>
		/// See base class.
		/// </summary>
        public override void ActOnCommandInHold2()
        {
            // create timer

            _timer = new System.Timers.Timer(_timerInterval);	// msec
            // Elapsed fires on a thread-pool thread; the caller below blocks until that thread
            // pulses this object.
            _timer.Elapsed += new ElapsedEventHandler(TimerElapsed);
            // The lock is taken before Start, so a tick cannot pulse before this thread waits.
            lock (this)
            {
                _timer.Start();

                // Start time for the timeout, taken after Start; the timeout compares against each
                // tick's SignalTime.
                _timerStart = DateTime.Now;

                // wait for...

                // Blocks the sequencer thread until StopTimer or a state change sends a pulse.
                System.Threading.Monitor.Wait(this);
            }
        }


		/// <summary>
		/// See base class.
		/// </summary>
		public override void OnHold()
		{
			_paused = true;
		}

		/// <summary>
		/// See base class.
		/// </summary>
        public override void OnContinue()
		{
			_paused = false;
		}

		#region Intermix status
		/// <summary>
		/// Is called after the time-interval and check for triggers and timelimits
		/// </summary>
		private void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			#region check for timeout

			// Serializes ticks, since System.Timers.Timer can raise Elapsed again before the
			// previous handler returns.
			lock(_timer)
			{

                if (CommandState == CommandState.Running)
                {
                    if (!_paused)
                    {
                        if (TimeOut)
                        {
                            // The timeout is measured from the start in wall-clock time, so paused
                            // time also counts toward it.
                            if (e.SignalTime.Subtract(_timerStart) > TimeSpan.FromSeconds(TimeLimit))
                            {
                                StopTimer();
                                return;
                            }
                        }
                    }

                    // Calculate time still left for warning
                    if (TimeOut == true)
                    {
                        TimeSpan timeValue = e.SignalTime.Subtract(_timerStart);
                        timeValue = TimeSpan.FromSeconds(TimeLimit).Subtract(timeValue);
                        // Clamped so the displayed remaining time never goes negative.
                        if (timeValue.CompareTo(TimeSpan.Zero) < 0)
                        {
                            timeValue = TimeSpan.Zero;
                        }
                        this.OnTimeRemainingChanged(timeValue);
                    }

                    { // Getting the curren bit pattern
                        byte currentValue = GetCurrentValue();

                        // communicating with gui (and user)
                        OnBitPatternChanged(this.ByteToString(currentValue));

                        // check mask

                        if (!_paused)
                        {
                            if (this.MatchesMask(currentValue))
                            {
                                StopTimer();
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // When the command is no longer running, the waiting thread is released
                    // without calling Done.
                    _timer.Stop();
                    lock (this)
                    {
                        System.Threading.Monitor.Pulse(this);//pulse to the actonhold (waitstatement)
                        return;
                    }
                }
			}
			#endregion
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		private void StopTimer()
		{
			_timer.Stop();

			// to the act on command in hold - wait statement
			lock(this)
			{
				System.Threading.Monitor.Pulse(this);
			}

			// Done is called after the pulse, so the held thread is already free to go on.
			Done();
		}

		#region helpers
		/// <summary>
		/// True when the mask is a bit pattern of '0' and '1' with a leading zero, which is not
		/// read as a decimal byte.
		/// </summary>
		internal bool MaskIsBitPattern
		{
			get
			{
				string mask = this.Mask;
				return mask != null && mask.Length > 1 && mask[0] == '0' && mask.Trim('0', '1').Length == 0;
			}
		}

		/// <summary>
		/// Method that checks is the current value contains the mask or not
		/// </summary>
		/// <param name="value">The current value</param>
		/// <returns>Result: True if if Mask matches with value</returns>
		private bool MatchesMask(byte value)
		{
            byte input;
            // A mask that parses as a decimal byte is compared to the whole value, for example "5"
            // matches only 00000101, unless it is a bit pattern.
            if (!MaskIsBitPattern && byte.TryParse(this.Mask, out input))
            {
                return (input == value);
            }
            if (this.NumberOfBits == 4)
            {
                return this.MatchesMask4(value);
            }
            else
            {
                return this.MatchesMask8(value);
            }

		}

		/// <summary>
		/// Compares the 8 bits present in one byte with the expected mask
        /// </summary>
        /// <param name="value">The current value</param>
        /// <returns>Result: True if if Mask matches with value</returns>
		private bool MatchesMask8(byte value)
		{
			bool result = true;

			// A mask shorter than 8 characters checks only its leading bits; an empty mask always
			// matches.
			for (int index = 0; (index < 8) && (index < Mask.Length); index ++)
			{
				if  (Mask[index] == '1')
				{
					// Mask character 0 is the most significant bit, so "1xxxxxxx" needs bit 0x80
					// set.
					if ((value & (0x80 >> index)) == 0)
					{
						result = false;
						break;
					}
				}
				else if (Mask[index] == '0')
				{
					if ((value & (0x80 >> index)) > 0)
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
        /// Compares the four number of the bits in the lower nible of the input value with the expected mask
        /// </summary>
        /// <param name="value">The current value</param>
        /// <returns>Result: True if if mask matches with value</returns>
        private bool MatchesMask4(byte value)
        {
            bool result = true;

            for (int index = 0; (index < 4) && (index < Mask.Length); index++)
            {
                if (Mask[index] == '1')
                {
                    // In 4-bit mode the first character maps to 0x08, so "1xxx" tests bit 3 of the
                    // low nibble.
                    if ((value & (0x08 >> index)) == 0)
                    {
                        result = false;
                        break;
                    }
                }
                else if (Mask[index] == '0')
                {
                    if ((value & (0x08 >> index)) > 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }


		/// <summary>
		/// Formats the value as a bit pattern followed by its decimal value
		/// </summary>
		/// <param name="value">The byte value to formate</param>
		/// <returns>The string to show to the user</returns>
		private string ByteToString(byte value)
		{
            if (this.NumberOfBits == 4)
            {
                // Only the low nibble is shown as bits, but the decimal in brackets is the full
                // byte.
                return string.Format("{0} ({1})", Convert.ToString((value & 0x0F), 2).PadLeft(4, '0'), value);
            }
			return string.Format("{0} ({1})", Convert.ToString(value, 2).PadLeft(8, '0'), value );
		}
		#endregion
		#endregion miscellaneous functions.


		#endregion Implementation of ICommand.
	}
}
