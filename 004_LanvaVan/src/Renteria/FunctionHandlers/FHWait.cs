using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Class representing the wait command. When this command is executed, the program
    /// waits a specified period of time.
    /// </summary>
    [DefaultProperty("Time")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [Serializable]
    [MainParameter("Time")]
    public class FHWait : FunctionHandler, ISimulatable, IRealtimeParameterUpdates
    {
        /// <summary>
        /// Constructor which waits for five seconds.
        /// </summary>
        public FHWait()
                : this(5.0)
        {
        }

        /// <summary>
        /// Constructor sets number of seconds to wait.
        /// </summary>
        /// <param name="time">Time in seconds to wait</param>
        public FHWait(double time)
                : this(time, 1000)
        {
        }

        /// <summary>
        /// Constructor sets number of seconds to wait and interval time.
        /// </summary>
        /// <param name="time">Time in seconds to wait</param>
        /// <param name="uIntervalTime">Interval Time in µs</param>
        public FHWait(double time, int uIntervalTime)
                : base("FHWait", 1)
        {
            // The interval is stored in µs and the wait time in seconds. With the defaults, that
            // is 1000 µs and 5.0 s.
            ViewDataID = "FHWait";
            // The order of the parameters sets their indices: IntervalTime 0, Time 1, ElapsedTime
            // 2. The properties and ParameterIndices depend on this order.
            CommandParameters13.Clear();
            CommandParameters13.Add(new CommandHParameter(ParameterNames.IntervalTime, "IntervalTime", new HLongParameter(uIntervalTime), "µs"));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.Time, ParameterNames.Time, new HDoubleParameter(time)));
            // ElapsedTime is an output that starts at 0. It is updated while the command runs.
            CommandParameters13.Add(new CommandHParameter(ParameterNames.ElapsedTime, "ElapsedTime", new HDoubleParameter(0.0), IParameterDirection.Out));
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Sets/gets the interval time in µs, default 1000.
        /// </summary>
        [Description("Interval time in µs")]
        [Category("Configuration")]
        public virtual int IntervalTime
        {
            get
            {
                return CommandParameters13[0].ValueAsInt;
            }

            set
            {
                CommandParameters13[0].Value = value;
            }
        }

        /// <summary>
        /// Sets/gets the duration (in seconds) to wait, until the command is finished.
        /// </summary>
        [Description("Time (s) to wait")]
        [Category("Configuration")]
        public virtual double Time
        {
            get
            {
                return CommandParameters13[1].ValueAsDouble;
            }

            set
            {
                CommandParameters13[1].Value = value;
            }
        }

        /// <summary>
        /// Gets the elapsed time (paused time is not taken into account).
        /// </summary>
        [Category("Data/values")]
        [Description("Elapsed time (s), not including paused time")]
        public double ElapsedTime
        {
            get
            {
                return CommandParameters13[2].ValueAsDouble;
            }
        }

        protected override CommandUpdater CreateCommandUpdater()
        {
            // Only ElapsedTime is watched, and it is refreshed at the 280 ms draw interval.
            var updater = new CommandUpdater(this, 280.0); // 280ms = Draw frequency for data point updates 

            updater.AddParameterToWatch(ParameterNames.ElapsedTime);
            return updater;
        }

        public override double GetEstimatedDuration()
        {
            // The estimate is the configured time only. The interval is not added.
            return Time;
        }

        /// <summary>
        /// This runs after the standard serializer restores the object, so it can rewrite the
        /// parameter list of an older saved procedure.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Conversion from counts to double value for backwards compatibility
            if (CommandParameters13.Contains("ElapsedCounts"))
            {
                // In the older layout, index 0 is the interval in µs and index 1 is a count of
                // intervals.
                int intervalTime = CommandParameters13[0].ValueAsInt;
                int count = CommandParameters13[1].ValueAsInt;
                // For example, a 1000 µs interval with 5000 counts gives (1000 / 1e6) * 5000 = 5.0
                // s. Dividing by the double 1e6 keeps the fraction.
                double time = (intervalTime / 1e6) * count;
                // Only FHWaitSec keeps links from other commands to its old index-1 parameter.
                // These links must be collected before the Clear below discards that parameter.
                List<ICommandParameter> downStreamDependencies = this is FHWaitSec
                    ? CommandModel.FindAllDataProviderCommandParameters(this, CommandParameters13[1])
                    : null;

                // The converted command takes the plain wait name and view, even when the object
                // is an FHWaitSec.
                Name = "FHWait";
                ViewDataID = "FHWait";
                CommandParameters13.Clear();
                // This rebuilds the same three parameters, in the same order, as the constructor.
                CommandParameters13.Add(new CommandHParameter(ParameterNames.IntervalTime, "IntervalTime", new HLongParameter(intervalTime), "µs"));
                CommandParameters13.Add(new CommandHParameter(ParameterNames.Time, ParameterNames.Time, new HDoubleParameter(time)));
                CommandParameters13.Add(new CommandHParameter(ParameterNames.ElapsedTime, "ElapsedTime", new HDoubleParameter(0.0), IParameterDirection.Out));
                CommandParameters13.SetParent(this);
                // Only the first found dependency is re-linked, and it is linked to the new Time
                // parameter.
                if (downStreamDependencies != null && downStreamDependencies.Count > 0) CommandParameters13["Time"].LinkTo(downStreamDependencies[0]);
            }
        }

        public override string ToString()
        {
            // For example, Time 5 gives "Wait(5)" under the default name. Any other name gives
            // "Name (5)".
            return Name == "FHWait" ? $"Wait({Time})" : $"{Name} ({Time})";
        }

        #region ISimulatable

        #region Public Methods

        /// <summary>
        /// Gets the simulator that will simulate a specific implementation based on the <see cref="ISimulatable"/>-interface.
        /// </summary>
        /// <returns>The simulator.</returns>
        public SimulatorBase GetSimulator()
        {
            return new FHWaitSimulator(this);
        }
        #endregion

        #endregion

        #region "IRealtimeParameterUpdates"
        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{ICommandParameter}"/> of all parameters of
        /// the implementing class that are requiring real time updates.
        /// </summary>
        /// <returns>
        /// Returns and <see cref="System.Collections.Generic.IEnumerable{ICommandParameter}"/> of all parameters of
        /// the implementing class that are requiring real time updates.
        /// </returns>
        public IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            // Time is the only parameter that can be changed while the command runs.
            yield return CommandParameters13[ParameterNames.Time];
        }

        /// <summary>
        /// Determines if a command parameter requires the CommandEngine to hold even it does not determine consumption of any command parameters.
        /// </summary>
        /// <param name="parameter">The parameter to determine the hold requirement.</param>
        /// <returns>Returns true if the engine should hold, otherwise false.</returns>
        public bool RequiresHold(ICommandParameter parameter)
        {
            // No parameter of this command makes the engine hold.
            return false;
        }
        #endregion

        /// <summary>
        /// Class storing the parameter indices.
        /// </summary>
        public class ParameterIndices
        {
            /// <summary>
            /// Index of the IntervalTime parameter.
            /// </summary>
            public const int Index_IntervalTime = 0;

            /// <summary>
            /// Index of the Time parameter.
            /// </summary>
            public const int Index_Time = 1;

            /// <summary>
            /// Index of the ElapsedTime parameter.
            /// </summary>
            public const int Index_ElapsedTime = 2;

            /// <summary>
            /// Index of the Options parameter.
            /// </summary>
            public const int Index_Options = 3;
        }

        /// <summary>
        /// Names of the command parameters
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Interval time in µs
            /// </summary>
            public const string IntervalTime = "Interval time";

            /// <summary>
            /// Duration (s) to wait, until the command is done.
            /// </summary>
            public const string Time = "Time";

            /// <summary>
            /// The elapsed time
            /// </summary>
            public const string ElapsedTime = "Elapsed time";

            /// <summary>
            /// The options
            /// </summary>
            public const string Options = "Options";
        }
    }

    /// <summary>
    /// The simulation of a wait command.
    /// </summary>
    public class FHWaitSimulator : SimFHSimulatorBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FHWaitSimulator"/>.
        /// </summary>
        /// <param name="fhWait">The function handler to simulate.</param>
        public FHWaitSimulator(FHWait fhWait)
            : base(fhWait)
        {
        }

        /// <summary>
        /// The cast assumes the simulator was built with an FHWait. The constructor enforces this.
        /// </summary>
        private FHWait FHWait
        {
            get { return (FHWait)ExecCommand; }
        }
        #region SimulatorBase
        /// <summary>
        /// Simulates an experiment.
        /// </summary>
        /// <param name="simulatorData">Data that can be used to simulate.</param>
        /// <param name="fix">Defines if the simulator should fix the command, so that it works or not.</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);
        }
        #endregion
    }

    /// <summary>
    /// Class representing the WaitSec command. When this command is executed, the program
    /// waits a specified period of seconds time.
    /// </summary>
    [DefaultProperty("Time")]
    [Serializable]
    [MainParameter("Time")]
    public class FHWaitSec : FHWait
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FHWaitSec"/>.
        /// </summary>
        public FHWaitSec()
        {
        }
    }
}
