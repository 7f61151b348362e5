using System;
using System.ComponentModel;
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation;


namespace LanvaVan.Renteria.Levels
{
    /// <summary>
    /// Base class of levels in a multilevel experiment.
    /// </summary>
    [Serializable]
    public abstract class LevelBase : FunctionHandler, ISimulatable
    {
        /// <summary>
        /// Only the root level reports a command type. Nested levels run as part of their root.
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                if (!IsRootLevel)
                {
                    return EnumCommandType.None;
                }
                return base.Type;
            }
        }
        /// <summary>
        /// Gets the e level base.
        /// </summary>
        /// <value>The e level base.</value>
        [Browsable(false)]
        public ELevelBase ELevelBase { get { return EObjectBase as ELevelBase; } }

        [TypeConverter(typeof(LevelCommandCollectionTypeConverter))]
        public override CommandCollection Commands
        {
            get
            {
                return base.Commands;
            }
            set
            {
                base.Commands = value;
            }
        }

        [DisplayName("Number of points")]
        public abstract int CalculatedNrOfPoints { get; }
        [DisplayName("Duration (s)")]
        public abstract double Duration { get; set; }
                
        public override double GetEstimatedDuration()
        {
            return Duration;
        }

        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("IsRootLevel");
            propertiesToHide.Add("Commands");
            base.GetPropertiesToHide(propertiesToHide);
            // Text is kept visible even when a base class hides it, because ToString shows it.
            if (propertiesToHide.Contains("Text"))
            {
                propertiesToHide.Remove("Text");
            }
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Finds the root level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        public static LevelBase FindRootLevel(LevelBase level)
        {
            // Climbs parents while they are levels. The result is the topmost level, or the
            // argument itself if its parent is not a level.
            while (level.Parent is LevelBase)
                level = level.Parent as LevelBase;
            return level;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is root level.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is root level; otherwise, <c>false</c>.
        /// </value>
        public bool IsRootLevel
        {
            get
            {
                return !(Parent is LevelBase);
            }
        }

        /// <summary>
        /// Set buffer size or firstly after adding a line or changing the duration or interval.
        /// </summary>
        /// <param name="level"></param>
        public static void ReEvaluateBufferSize(LevelBase level)
        {
            // Re-applying the root sampler recomputes buffers and timings. Roots without global
            // sampler support are skipped.
            LevelsContainer root = FindRootLevel(level) as LevelsContainer;
            if (root is IGlobalSamplerSupport)
            {
                ((IGlobalSamplerSupport)root).SetSampler(((IGlobalSamplerSupport)root).Sampler);
            }
        }

        #region ISimulatable Members

        /// <summary>
        /// Gets the simulator.
        /// </summary>
        /// <returns></returns>
        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHSimulatorBase(this);
        }

        #endregion
    }
}
