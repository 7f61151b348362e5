/*
 * Runs a current-interrupt measurement as a recorded levels container holding exactly one
 * LevelShort, with IInterrupt switched on before the level and off after the container. Changing
 * the InterruptTime input sets the level's duration and poll time. After acquisition, ProcessData
 * turns the raw timestamps into seconds relative to the level's embedded timestamp. It adds a
 * fixed delay that IInterruptDelay picks from the instrument's main module and embedded processor
 * type, and the result is written to the TimeIInterrupt output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Levels;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ExperimentMonitor
{
    /// <summary>
    /// LevelsContainer for current interrupt measurements
    /// </summary>
    [Serializable]
    class RecordLevelsContainerIInterrupt : RecordLevelsContainer
    {
        /// <summary>
        /// The level and IInterrupt switching are built the same way as in the high-speed variant.
        /// The pre-values go on the level and the post-values on the container, so the switch-off
        /// follows the whole container.
        /// </summary>
        public RecordLevelsContainerIInterrupt()
            : base()
        {
            LevelShort oneLevel = new LevelShort(0.010, 10);
            oneLevel.Text = "Level";
            oneLevel.Parent = this;

            HEI hei = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();            
            oneLevel.PreGetSetValues = new List<GetSetValue>();
            oneLevel.PreGetSetValues.Add(DefaultSequences.GetAndPrepare(values, "IInterrupt", OnOff.On));

            values = hei.GetGetSetValueDescriptor().GetSetValues();
            this.PostGetSetValues = new List<GetSetValue>();
            this.PostGetSetValues.Add(DefaultSequences.GetAndPrepare(values, "IInterrupt", OnOff.Off));
            Commands.Add(oneLevel);

            // The input starts from the level's duration, and its ValueChanged handler keeps the
            // level in step with later edits.
            this.CommandParameters13.Add(new CommandParameter(this, "InterruptTime", "InterruptTime", new ParameterObject(oneLevel.Duration), IParameterDirection.In, "s", ParameterType.Double));
            CommandParameters13["InterruptTime"].ValueChanged += new ValueChangeEventHandler(ValueChanged);

            this.CommandParameters13.Add(new CommandParameter(this, "TimeIInterrupt", "TimeIInterrupt", new ParameterObject(new List<double>()), IParameterDirection.Out, "s", ParameterType.DoubleList));
        }

        private double InterruptTime
        {
            get
            {
                return this.CommandParameters13["InterruptTime"].ValueAsDouble;
            }
            set
            {
                this.CommandParameters13["InterruptTime"].Value = value;
            }
        }

        private List<double> TimeIInterrupt
        {
            get
            {
                return this.CommandParameters13["TimeIInterrupt"].Value as List<double>;
            }
            set
            {
                this.CommandParameters13["TimeIInterrupt"].Value = value;
            }
        }

        [System.Runtime.Serialization.OnDeserialized()]
        void OnDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            // Unsubscribing first guarantees a single subscription after deserialization, whatever
            // state the event was restored in.
            CommandParameters13["InterruptTime"].ValueChanged -= ValueChanged;
            CommandParameters13["InterruptTime"].ValueChanged += ValueChanged;
        }

        void ValueChanged(object sender, ValueChangeEventArgs e)
        {
            // The level count is checked first, so a container with zero or several LevelShort
            // commands throws before anything is changed.
            IList<LevelShort> levels = CommandModel.CollectCommands<LevelShort>(this, null, null);
            if (levels.Count != 1)
            {
                throw new Exception("Only one level is allowed in i-Interrupt measurement");
            }
            levels[0].Duration = InterruptTime;
            // Poll time is one hundredth of the interrupt time with a floor of 0.00001. For
            // example, 0.5 gives 0.005, while 0.0005 would give 0.000005 and is raised to 0.00001.
            levels[0].Polltime = Math.Max(InterruptTime / 100, 0.01 / 1000);
        }

        // time difference between trigger faster channel and command transmission with LevelShort
        // measured by AREADC
        // time = internal processing delay + current settling time on the channel
        private double IInterruptDelay
        {
            get
            {
                double delay = 0;
                typeof(LanvaVan.Renteria.FunctionHandlers.FunctionHandler).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                // The private _fcl field of FunctionHandler is looked up by reflection and read
                // from this instance to reach the FunctionCallLayer, which in turn identifies the
                // instrument.
                System.Reflection.FieldInfo fldFcl = typeof(LanvaVan.Renteria.FunctionHandlers.FunctionHandler).GetField("_fcl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (fldFcl != null)
                {
                    object fcl = fldFcl.GetValue(this);
                    FunctionCallLayer fcLayer = fcl as FunctionCallLayer;
                    if (fcLayer != null)
                    {
                        // Each lookup along the chain (field, layer, instrument, interface) is
                        // null-checked, and any miss leaves the delay at 0.
                        TheRenteria autolab = TheRenteria.FindInstance(fcLayer);
                        if (autolab != null)
                        {
                            ProcessorType processor = autolab.Connection.EmbeddedProcessor.ProcessorType;
                            HEI hei = autolab.GetMainElectrochemicalInterface();
                            if (hei != null)
                            {
                                // The delay depends on the main module group and on whether the
                                // processor is EC03, pc or AC01. Those three processors get the
                                // smaller of the two values in each group, and modules not listed
                                // fall to the default pair.
                                switch (hei.MainModule.RenteriaModule)
                                {
                                    case RenteriaModule.µRenteria_III:
                                    case RenteriaModule.PGSTAT128N:
                                        if (processor == ProcessorType.EC03 || processor == ProcessorType.pc || processor == ProcessorType.AC01)
                                        {
                                            delay = 111;
                                        }
                                        else
                                        {
                                            delay = 203;
                                        }
                                        break;
                                    case RenteriaModule.GAMRY_SOLUTIONS:
                                    case RenteriaModule.HYBRID:
                                        if (processor == ProcessorType.EC03 || processor == ProcessorType.pc || processor == ProcessorType.AC01)
                                        {
                                            delay = 123;
                                        }
                                        else
                                        {
                                            delay = 215;
                                        }
                                        break;
                                    default:
                                        if (processor == ProcessorType.EC03 || processor == ProcessorType.pc || processor == ProcessorType.AC01)
                                        {
                                            delay = 75;
                                        }
                                        else
                                        {
                                            delay = 167;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                // The result is added directly to TimeStampEmbedded, so it is expressed in the
                // same units.
                return delay;
            }
        }

        protected override void ProcessData()
        {
            base.ProcessData();
            // Base processing fills the raw signals first, and clearing the output prevents values
            // from a previous pass from accumulating.
            TimeIInterrupt.Clear();
            IList<LevelShort> levels = CommandModel.CollectCommands<LevelShort>(this, null, null);
            if (levels.Count != 1)
            {
                throw new Exception("Only one level is allowed in i-Interrupt measurement");
            }
            // interrupt at timestep, gap = duration of LevelShort command in us
            // start = sample time ist sampled at ISTABLE,
            // ISTABLE is up to 25 us later sampled then IScanned. Correct this value by -25 us
            double pulsesStart = levels[0].TimeStampEmbedded + IInterruptDelay;

            // IInterrupt data is converted into seconds
            if (IsRootLevel && CommandParameters13.Contains("Raw" + SystemSignal.Time))
            {
                // The raw time parameter is read here as a long array, unlike the double list used
                // by the high-speed container.
                foreach (Int64 pulseTime in (CommandParameters13["Raw" + SystemSignal.Time].Value as long[]))
                {                   
                    // Each timestamp is shifted by 25, rebased to the start and scaled by
                    // 0.000001. With a start of 1111, the raw values 1086 and 2086 become 0 and
                    // 0.001 s.
                    TimeIInterrupt.Add((pulseTime+25 - pulsesStart) * 0.000001);
                }
            }
        }
    }
}
