/*
 * Estimates how long one measurement takes by adding a fixed software overhead to three optional
 * parts: the sampler's duration, a cost per buffered property, and a cost per automatic current
 * ranging option found anywhere in an option tree. The parts come either from the full constructor
 * or from an IExecCommand probed for its optional interfaces. CalculateTotalDuration does the
 * summing and can leave out single parts. The read-only properties show each part on its own in a
 * property grid, grouped under "Overhead times".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Simulation.Analyzers
{
    /// <summary>
    /// Object contains list of additional functions which effect the duration
    /// time of measuring.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DurationCalculator
    {
        #region constructors
        /// <summary>
        /// Stores each part as given. Any of the sampler, containers or options may be null, and
        /// CalculateTotalDuration then leaves that part out of the sum.
        /// </summary>
        public DurationCalculator(double softwareOverheadtimeFunction, 
                                  HEISampler sampler,
                                  IList<HPropertyBufferContainer> propertyBufferContainer,
                                  HOption options)
        {
            this.SoftwareOverheadtimeFunction = softwareOverheadtimeFunction;
            this.HEISampler = sampler;
            this.PropertyBufferContainers = propertyBufferContainer;
            this.Options = options;
        }
        
        /// <summary>
        /// Zero overhead and no parts, so the total is 0 until properties are set.
        /// </summary>
        public DurationCalculator() : this(0, null, null, null)
        {            
        }

        /// <summary>
        /// Each part is taken only if the command implements the matching interface. A command that
        /// implements none of them leaves sampler, containers and options null.
        /// </summary>
        public DurationCalculator(IExecCommand execCommand) : this()
        {
            var iLocalSamplerCommand = execCommand as ILocalSamplerSupport;
            if (iLocalSamplerCommand != null)
            {
                this.HEISampler = iLocalSamplerCommand.Sampler;
            }

            var iHPropertyBufferContainersCommand = execCommand as IPropertyBufferSupport;
            if (iHPropertyBufferContainersCommand != null)
            {
                // An empty container list is not taken, so PropertyBufferContainers stays null. An
                // empty list would add 0 anyway.
                if (iHPropertyBufferContainersCommand.PropertyBufferContainers.Count > 0)
                {
                    this.PropertyBufferContainers = iHPropertyBufferContainersCommand.PropertyBufferContainers;
                }
            }

            IOptionSupport options = execCommand as IOptionSupport;
            if (options != null)
            {
                this.Options = options.Options;
            }
        }

        /// <summary>
        /// The command constructor runs first, so this overhead replaces the 0 set by the default
        /// constructor.
        /// </summary>
        public DurationCalculator(IExecCommand command, double overhead) : this(command)
        {
            this.SoftwareOverheadtimeFunction = overhead;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets the software overhead time for the function handler to function properly.
        /// </summary>
        [Category("Overhead times")]
        [Description("Software overhead time for the function handler to function properly")]
        public double SoftwareOverheadtimeFunction { get; set; }
        /// <summary>
        /// Reads the sampler directly, so HEISampler has to be set before this value is shown.
        /// </summary>
        [Category("Overhead times")]
        [Description("Sampler")]
        public int SamplerDuration
        {
            get
            {
                return this.HEISampler.Duration;
            }
        }

        /// <summary>
        /// Gets the total duration calculated.
        /// </summary>
        [Browsable(false)]
        [Category("Overhead times")]
        [Description("Total duration calculated")]
        public double CalculatedTotalDuration
        {
            // Recomputed on every read with all parts included. Browsable(false) keeps it out of
            // the property grid, while ToString shows the same value.
            get
            {
                return CalculateTotalDuration();
            }
        }

        [Category("Overhead times")]
        public int PropertyBufferContainersDuration
        {
            get
            {
                return GetPropertyBufferContainersDuration();
            }
        }

        [Category("Overhead times")]
        public int OptionsDuration
        {
            get
            {
                return GetOptionsDuration(this.Options, true);
            }
        }
        #endregion
        #region internal properties
        /// <summary>
        /// Sampler.
        /// </summary>
        [Description("Sampler.")]
        public HEISampler HEISampler { get; set; }

        /// <summary>
        /// Property Buffer that stores the required properties.
        /// </summary>
        [Description("Property Buffer that stores the required properties.")]
        public IList<HPropertyBufferContainer> PropertyBufferContainers { get; set; }

        /// <summary>
        /// Options.
        /// </summary>
        [Description("Options.")]
        public HOption Options { get; set; }
        #endregion
        #region private methods
        /// <summary>
        /// Each property in each container costs 6 units. For example, containers holding 3 and 4
        /// properties give (3 + 4) * 6 = 42.
        /// </summary>
        private int GetPropertyBufferContainersDuration()
        {
            if (this.PropertyBufferContainers == null)
            {
                return 0;
            }
            int duration = 0;
            foreach (HPropertyBufferContainer container in this.PropertyBufferContainers)
            {
                // Find the containers duration.
                duration += (container.HPropertyBufferCollection.Count * 6);
            }
            
            return duration;
        }

        /// <summary>
        /// Walks the option tree recursively and returns the summed cost of its nodes. A null
        /// option, including a null root, costs 0.
        /// </summary>
        private int GetOptionsDuration(HOption option, bool withAcr)
        {
            int duration = 0;
            if (option == null)
            {
                return duration;
            }

            // Only automatic current ranging nodes cost anything: 1200 each, and only when withAcr
            // is true. An ACR root with one ACR child therefore gives 2400.
            if (((option is HOptionAutomaticCurrentRanging)) && withAcr)
            {
                duration = duration + 1200;
            }
            // Children under both OnAction and OnNoAction are counted, so the total covers both
            // branches and not just the one taken at run time.
            foreach (HOption childOption in option.OnAction)
            {
                duration = duration + GetOptionsDuration(childOption, withAcr);
            }
            foreach (HOption childOption in option.OnNoAction)
            {
                duration = duration + GetOptionsDuration(childOption, withAcr);
            }
            return duration;
        }
        #endregion

        /// <summary>
        /// The overhead is always included. The flags only drop the sampler, buffer or ACR part,
        /// for example to compare durations with and without automatic current ranging.
        /// </summary>
        public double CalculateTotalDuration(bool withAcr = true, bool withSampler = true, bool withBufferContainers = true)
        {
            double duration = SoftwareOverheadtimeFunction;
            if (this.HEISampler != null & withSampler)
            {
                // Integer durations are divided by 1,000,000 to bring them to the overhead's unit,
                // which ToString labels as seconds. A sampler duration of 500000 adds 0.5.
                double sampleTime = Convert.ToDouble(this.HEISampler.Duration) / 1000000.0;
                duration += sampleTime;
            }

            if (PropertyBufferContainers != null & withBufferContainers)
            {
                double propertyTime = Convert.ToDouble(GetPropertyBufferContainersDuration()) / 1000000.0;
                duration += propertyTime;
            }

            // The options part is always added. With withAcr false the tree is still walked, but
            // every node then costs 0.
            double optionsTime = Convert.ToDouble(GetOptionsDuration(Options, withAcr)) / 1000000.0;
            duration += optionsTime;

            return duration;
        }

        /// <summary>
        /// Shows the full total, for example "Dur.= 0.5012 s".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Dur.= {0} s",CalculateTotalDuration());
        }
    }
}
