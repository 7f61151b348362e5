/*
 * Validates one level item of a Levels sequence. The duration must be positive and not above 4294,
 * the poll time must be positive, and the effective sampling interval must not exceed the
 * duration. Each failing check adds its own error, and the base validation always runs afterwards.
 */
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    internal class SimLevelItem : SimFHSimulatorBase
    {
        public SimLevelItem(Levels.LevelItem levelItem)
            : base(levelItem)
        { }

        private Levels.LevelItem Level
        { get { return (Levels.LevelItem)ExecCommand; } }

        /// <summary>
        /// Walks up from the level's parent through a chain of RecordLevelsContainer items and
        /// returns the first HighspeedLevelsContainer found; reaching the root, or any other
        /// ancestor type, gives null.
        /// </summary>
        private Levels.HighspeedLevelsContainer HasHighspeedLevelsContainerParent()
        {
            var curItem = Level.Parent;
            while (curItem != null)
            {
                var highspeedContainer = curItem as Levels.HighspeedLevelsContainer;
                if (highspeedContainer != null)
                    return highspeedContainer;
                if (!(curItem is Levels.RecordLevelsContainer))
                    break;
                curItem = curItem.Parent;
            }
            return null;
        }
        
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            if (Level.Duration > 4294)
            {
                string valstring = string.Format(Properties.Resource.ValidationStringLevel_MaxDuration, Level.Text, Level.Duration);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, valstring, ExecCommand));
            }
            if (Level.Duration <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringLevel_DurationGreaterThanZero, ExecCommand));
            }
            if (Level.Polltime <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringLevel_IntervaltimeGreaterThanZero, ExecCommand));
            }

            // Check samplerate against duration
            Levels.HighspeedLevelsContainer hslContainer = HasHighspeedLevelsContainerParent();
            // Inside a high-speed container the container's SampleTime is the interval; otherwise
            // the level's own Polltime is used. For example, a SampleTime of 0.5 with a Duration
            // of 0.2 is an error even if Polltime is smaller.
            var sampleRate = hslContainer != null ? hslContainer.SampleTime : Level.Polltime;
            if (sampleRate > Level.Duration)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringLevel_IntervaltimeLessThanDuration, ExecCommand));
            }

            base.Validate(simulatorData, fix);
        }
    }
}
