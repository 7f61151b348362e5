/*
 * Sets up a current-interrupt measurement as a high-speed levels container holding exactly one
 * LevelShort, whose IInterrupt switch is turned on before the level and off after the container
 * finishes. The InterruptTime input parameter drives the level's duration, the container's
 * SampleTime and the level's poll time through ValueChanged. After acquisition, ProcessData
 * locates the interrupt as the largest jump between neighbouring Channel2 samples. It then
 * rewrites the raw time signal as seconds relative to that moment in the TimeIInterrupt output
 * parameter.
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
    class HighspeedLevelsContainerIInterrupt : HighspeedLevelsContainer
    {
        /// <summary>
        /// The single level starts at 0.010 with 10 as its second argument, and the IInterrupt
        /// switch values are read from the main electrochemical interface. The pre-values are
        /// attached to the level and the post-values to the container itself, so the switch-off
        /// runs once after the whole container.
        /// </summary>
        public HighspeedLevelsContainerIInterrupt()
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

            // InterruptTime starts from the level's own duration, so input and level agree until
            // the user changes the value.
            this.CommandParameters13.Add(new CommandParameter(this, "InterruptTime", "InterruptTime", new ParameterObject(oneLevel.Duration), IParameterDirection.In, "s", ParameterType.Double));
            CommandParameters13["InterruptTime"].ValueChanged += new ValueChangeEventHandler(ValueChanged);

            // The output list is created once and refilled in place by ProcessData.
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
            // Removing before adding leaves exactly one subscription, whether or not the handler
            // survived deserialization, so ValueChanged never runs twice per change.
            CommandParameters13["InterruptTime"].ValueChanged -= ValueChanged;
            CommandParameters13["InterruptTime"].ValueChanged += ValueChanged;
        }

        void ValueChanged(object sender, ValueChangeEventArgs e)
        {
            // Any added or removed LevelShort makes the count differ from one, and the exception
            // then blocks the update.
            IList<LevelShort> levels = CommandModel.CollectCommands<LevelShort>(this, null, null);
            if (levels.Count != 1)
            {
                throw new Exception("Only one level is allowed in i-Interrupt measurement");
            }
            levels[0].Duration = InterruptTime;
            // Sampling is tied to the interrupt length, for example InterruptTime 0.5 s gives
            // SampleTime 0.001 s, and the level polls at that same rate.
            this.SampleTime = InterruptTime / 500;
            levels[0].Polltime = this.SampleTime;
        }

        // IStable index where the current changes between neighbored
        // data points occur highest => IInterrupt
        private double IInterruptTime
        {
            get
            {
                // Channel2 is read as the stable-current trace, and a list with fewer than two
                // samples leaves the difference list empty, so Max throws.
                List<double> I_Stable = (List<double>)CommandParameters13["Channel2"].Value;

                List<double> differenceOfNeigboring = new List<double>();
                for (int sample = 0; sample < I_Stable.Count - 1; sample++)
                {
                    differenceOfNeigboring.Add(Math.Abs(I_Stable[sample] - I_Stable[sample + 1]));
                }
                // IndexOf returns the first maximum. For example, samples 1.0, 1.0, 0.2, 0.1 give
                // differences 0, 0.8, 0.1, so index 1 is chosen and the time at index 3 is
                // returned.
                int IInterruptSample = differenceOfNeigboring.IndexOf(differenceOfNeigboring.Max());

                // get the IStable time where IInterrupt took place.
                List<double> TimeOfSample = this.CommandParameters13["Raw" + SystemSignal.Time].Value as List<double>;

                // add 2 samples to set the IInterupt to the end of IInterrupt exponentional settling
                if (TimeOfSample.Count > IInterruptSample + 2)
                {
                    return TimeOfSample[IInterruptSample + 2];
                }
                else
                {
                    // When fewer than three samples follow the jump, the last recorded time is
                    // used instead.
                    return TimeOfSample[TimeOfSample.Count - 1];
                }
            }
        }     

        protected override void ProcessData()
        {
            base.ProcessData();
            // Base processing runs first so the raw signals exist, and the output list is emptied
            // so repeated processing does not append twice.
            TimeIInterrupt.Clear();

            IList<LevelShort> levels = CommandModel.CollectCommands<LevelShort>(this, null, null);
            if (levels.Count != 1)
            {
                throw new Exception("Only one level is allowed in i-Interrupt measurement");
            }

            // IInterrupt data is converted into seconds
            if (IsRootLevel && CommandParameters13.Contains("Raw" + SystemSignal.Time))
            {
                // The interrupt time is computed once before the loop. For example, raw times 100,
                // 200, 300 with a start of 200 become -0.0001, 0, 0.0001 s.
                double startSampleTime = this.IInterruptTime;
                List<double> IInterruptSampleTimes = CommandParameters13["Raw" + SystemSignal.Time].Value as List<double>;
                if (IInterruptSampleTimes != null)
                {
                    foreach (double IInterruptSampleTime in IInterruptSampleTimes)
                    {
                         TimeIInterrupt.Add((IInterruptSampleTime - startSampleTime) * 0.000001);
                    }
                }                   
            }
        }
    }
}
