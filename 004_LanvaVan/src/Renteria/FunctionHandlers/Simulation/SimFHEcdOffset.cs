using LanvaVan.Renteria.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers.Simulation
{            
    public class SimFHEcdOffset : SimFHSimulatorBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SimFHEcdOffset"/> class.
        /// </summary>
        /// <param name="execCommand">The exec function handler.</param>
        public SimFHEcdOffset(IExecCommand execCommand)
            : base(execCommand)
        {
        }

        /// <summary>
        /// Validates the specified simulated data.
        /// </summary>
        /// <param name="simulatorData">The simulated data.</param>
        /// <param name="fix">if set to <c>true</c> [fix].</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {            
            // Also resource names must be taken from the Instruments 
            // as these module-specific object might have been aliased.
            // E.g. HDAC might be called HDAC625 with corresponding module-specific Resource.
            // Call ResourceText.GetDisplayName() to obtain the proper Resource name. 

            InstrumentSimulator InsCap;
            InsCap = GetInstrumentSimulator(simulatorData);
            HEI hei = this.FHEcdOffset.HEI;
            HECD hecdUsed = this.FHEcdOffset.HEcd;
 
            // Adds the result of the ECD-on check first, then checks whether an ECD is present and
            // enabled.
            simulatorData.ResultInfoList.AddRange(ValidateEcdOn(InsCap,hei));

            if ((hecdUsed == null) || (hecdUsed.IsSurrogate) )
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    Resource.Check_EcdNotSpecified, FHEcdOffset));
            }
            else if(!hecdUsed.IsAvailable())
            {
                string text = string.Format("{0} {1}",
                    ResourceText.GetDisplayName(hecdUsed), 
                    Resource.NotEnabled.ToLower());
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, text, FHEcdOffset));
            }

            // The bounds are inclusive: exactly ±1e-6 A (±1 µA) passes, and 1.5e-6 gives an error.
            if ((FHEcdOffset.OffsetCurrent > 1e-6) || (this.FHEcdOffset.OffsetCurrent< -1e-6))
            {
                string text = string.Format(new SIFormat(), "Offset current {0:#5$A} is outside range [-1..1 µA]",FHEcdOffset.OffsetCurrent);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, text, FHEcdOffset));
            }

            // The base validation runs after these checks, so its results follow the ECD messages
            // in the list.
            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Gets the FH.
        /// </summary>
        /// <value>The FH.</value>
        protected FHEcdOffset FHEcdOffset
        {
            get
            {
                return this.ExecCommand as FHEcdOffset;
            }
        }
    }
}
