/*
 * Wraps one FIA measurement as a command. On construction it switches on time-domain sampling of
 * both the X and Y channels, creating a sampler if none is attached. Its array properties copy the
 * raw ADC resolutions and the raw time axis out of the measurement into a new array on each read.
 */
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FraCommand : Command, IFraCommand
    {
        public FraCommand(FIAMeasurement fraCommand_eco) : base(fraCommand_eco)
        {
            if (FIAMeasurement != null)
            {
                if (fraCommand_eco.FIASampler == null)
                {
                    fraCommand_eco.FIASampler = new FIASampler(null);
                }

                fraCommand_eco.FIASampler.SampleTimeDomainX = true;
                fraCommand_eco.FIASampler.SampleTimeDomainY = true;

                fraCommand_eco.FIASampler = fraCommand_eco.FIASampler;
            }
        }

        /// <summary>
        /// Null when the wrapped object is not an FIAMeasurement; the array properties then throw
        /// NullReferenceException.
        /// </summary>
        protected FIAMeasurement FIAMeasurement
        {
            get
            {
                return EcoObject as FIAMeasurement;
            }
        }

        public double[] EResolution
        {
            get
            {
                return this.FIAMeasurement.RawADCResolutionX.ToArray();
            }
        }

        public double[] IResolution
        {
            get
            {
                return this.FIAMeasurement.RawADCResolutionY.ToArray();
            }
        }

        public double[] TimeData
        {
            get
            {
                return this.FIAMeasurement.RawTime.ToArray();
            }
        }
    }
}
