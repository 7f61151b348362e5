using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using System;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// This FH lets you can set up a "Repeat" loop. 
    /// It can be combined with a Wait CommandHexecution FH. 
    /// Typically you would use this for seeing the effect of long term 
    /// temperature changes of solutions etc in an acive electrochemical cell.
    /// </summary>
       
    [System.Serializable]
    public class FHRepeat : FunctionHandler
    {

        #region ParameterNames

        public class ParameterNames
        {
            public const string ParamNrOfRepeats = "NrOfRepeats";
            public const string RepeatCount = "RepeatCount";
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The initial HLongParameter value of 7 is replaced at once by the NrOfRepeats setter, so
        /// 5 is the effective default.
        /// </summary>
        public FHRepeat()
            : base("FHRepeat", 0)
        {
            ViewDataID = "FHRepeat";
            CommandParameters13.Add(
                new CommandHParameter("RepeatCount", "RepeatCount",new HLongParameter(0), 
                IParameterDirection.Out));
            CommandParameters13.Add(
                new CommandHParameter("NrOfRepeats", "NrOfRepeats",new HLongParameter(7)));
            // sets parent for all parameters
            CommandParameters13.SetParent(this);
            NrOfRepeats = 5;
        }

        #endregion

        #region NrOfRepeats

        [Category("Parameters"), Description("Nr of repeats")]
        public int NrOfRepeats
        {
            get
            {
                try
                {
                    // An unreadable stored value is reported as 0, even though the setter never
                    // stores less than 1.
                    return CommandParameters13["NrOfRepeats"].ValueAsInt;
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
                catch (FormatException)
                {
                    return 0;
                }
            }
            set
            {
                // Values below 1 are clamped, so 0 or a negative number becomes 1.
                if (value < 1)
                {
                    value = 1;
                }
                CommandParameters13["NrOfRepeats"].Value = value;
            }
        }
        #endregion

        private UInt32 _repeatCount;
        [NonSerialized]
        private double _repeatTimestamp;
        /// <summary>
        /// Gets the repeat count. 
        /// </summary>
        /// <value>The repeat count.</value>
        public UInt32 RepeatCount
        {
            get
            {
                // While connected the count is read from the device and cached; once disconnected
                // the last cached value is returned.
                if (IsConnected)
                {
                    _repeatCount = ERepeat.RepeatCount;
                }
                return _repeatCount;
            }
        }


        /// <summary>
        /// Gets the repeat timestamp.
        /// </summary>
        /// <param name="loopNbr">The loop nbr.</param>
        /// <returns></returns>
        public double GetRepeatTimestamp(UInt32 loopNbr)
        {
            return this.ERepeat.GetRepeatTimestamp(loopNbr);
        }


        /// <summary>
        /// Gets the number of commands.
        /// </summary>
        /// <value>The number of commands.</value>
        public int NrOfCommands
        {
            get
            {
                // Only FunctionHandler children that will actually run are counted; this count is
                // sent to the device as the loop body length.
                return Commands.OfType<FunctionHandler>().Count(cmd => cmd.WillBeExecuted());
            }
        }

        #region CommandUpdater
        protected override CommandUpdater CreateCommandUpdater()
        {
            // Polls once per poll unit and fires an update only when the count changes.
            return new RepeatCommandUpdater(this, 1);
        }

        private class RepeatCommandUpdater : CommandUpdater
        {
            private UInt32 _repeatCount;

            /// <summary>
            /// Initializes a new instance of the <see cref="RepeatCommandUpdater"/> class.
            /// </summary>
            /// <param name="fh">The fh.</param>
            /// <param name="polltime">The polltime.</param>
            public RepeatCommandUpdater(FHRepeat fh, double polltime)
                : base(fh, polltime)
            {
            }

            protected override void OnUpdate()
            {
                var fh = FunctionHandler as FHRepeat;
                if (fh == null) return;

                if (fh.RepeatCount != _repeatCount)
                {
                    _repeatCount = fh.RepeatCount;
                    FireUpdateEvent(false);
                }
            }
        }

        #endregion


        #region IRTParameters Members

        /// <summary>
        /// Gets all parameters which might have embedded objects
        /// and thus need the possibility to be updated while execution is in progress.
        /// </summary>
        /// <returns>List of realtime parameters in template</returns>
        public IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            yield return CommandParameters13["NrOfRepeats"];
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="FHRepeat"/> requires a HOLD for changing a parameter
        /// while being executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// true if require hold if parameter changed; otherwise, false.
        /// </returns>
        public bool RequiresHold(ICommandParameter parameter)
        {
            return false;
        }

        #endregion



         /// <inheritdoc />
        public override void SyncEmbeddedToHost()
        {
            foreach (CommandHParameter item in CommandParameters13.CommandParameters<CommandHParameter>())
            {
                if (item.RequireSyncFromEmbeddedToHost)
                {
                    item.SyncEmbeddedToHost();
                }
            }
        }

        #region EObjectBase Members


        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            var eRepeat = new ERepeat(fcl);
            // The body length is fixed when the object is created; commands enabled or added later
            // are not reflected until it is recreated.
            eRepeat.SetValue(41, new EmbValue(NrOfCommands));
            return eRepeat;
        }


        #endregion

        private ERepeat ERepeat
        {
            get { return EObjectBase as ERepeat; }
            }

        #region Protected methods


        /// <inheritdoc />
        public override string ToString()
        {
            UInt32 repeatCountDbl = Convert.ToUInt32(RepeatCount);
            UInt32 repeat = Convert.ToUInt32(RepeatCount) & 0xFFFFFFFF;
            // The display is one-based: a RepeatCount of 0 shows as 1 of NrOfRepeats. The
            // "seconds" field shows the timestamp of the current loop; like the count, it is read
            // while connected and the last read value is shown once disconnected.
            if (IsConnected)
            {
                _repeatTimestamp = GetRepeatTimestamp(repeatCountDbl);
            }
            return string.Format("Repeat ({0} of {1}, at {2} seconds)", repeat + 1, NrOfRepeats, _repeatTimestamp);
        }


        #endregion
    }
}
