using System;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.ComponentModel;


namespace LanvaVan.Renteria.FunctionHandlers
{
	/// <summary>
	/// Function handler that measures a number of potential steps and doesn't return any potential setpoint. 
    /// It's sole purpose is the automatic current ranging.
    /// </summary>
	[Serializable()]
    [MainParameter("TotalNrOfDataPointsToMeasure", "Number of optimize steps", false)]
	public class FHPreCurrentRangingCV : FHLevelBase, IOptionSupport, ISimulatable, IGlobalSamplerSupport, ILocalSamplerSupport
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instrument">instrument, or null for the default instrument</param>
        /// <param name="intervalTime">interval time</param>
        /// <param name="totalNrOfPointsToMeasure">number of points to measure</param>
        public FHPreCurrentRangingCV(Instrument instrument, double intervalTime, int totalNrOfPointsToMeasure)
            : base((Instrument)null, intervalTime, totalNrOfPointsToMeasure, true)
        {
            this.Name = "FHPreCurrentRangingCV";
            this.ViewDataID = "FHPreCurrentRangingCV";

            this.PropertyBufferContainer = null;


            // The base constructor always receives null. The instrument is resolved here instead,
            // falling back to the default instance's instrument.
            if (instrument == null)
                instrument = TheRenteria.DefaultInstance.GetInstrument();

            //the default autoranging.
            this.SetOption(new HOptionAutomaticCurrentRanging(instrument.ElectrochemicalInterface));
            // This runs after SetOption, so the options loop finds the automatic current ranging
            // option just added and binds it to this instrument's module and current property.
            this.SetElectroChemicalInterface(instrument);
        }

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		protected FHPreCurrentRangingCV(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FHPreCurrentRangingCV(double intervalTime, int totalNrOfPointsToMeasure)
            : this(null, intervalTime, totalNrOfPointsToMeasure)
        {
        }

        /// <summary>
        /// The defaults are five optimize steps at an interval time of 0.005.
        /// </summary>
        public FHPreCurrentRangingCV()
            : this(0.005, 5)
        {
        }

        public FHPreCurrentRangingCV(Instrument instrument)
            : this(instrument, 0.005, 5)
		{			
		}


        public override void SetElectroChemicalInterface(Instrument instrument)
        {
            if (instrument != null)
            {
                //find the connection (the where this all happens)
                TheRenteria connection = TheRenteria.FindInstance(instrument);

                //Get the line frequency and determine the correct sample time.
                int linePeriodMicroseconds = TheRenteria.LinePeriodTimeInMicroseconds(connection == null ? LineFrequency._50Hz : connection.LineFrequency);

                SetSampler(HEISampler.CreateSingleSegmentSampler(instrument, true, false, false, linePeriodMicroseconds));

                // Options can be null when no option has been set yet, for example on a
                // deserialized handler.
                if (this.Options != null)
                {
                    //preset the measure only option with the correct Ewe range.
                    foreach (var option in this.Options.Find<HOptionAutomaticCurrentRanging>())
                    {
                        option.RenteriaModule = instrument.ElectrochemicalInterface;
                        option.CalcCurrentProperty = instrument.Signals.SearchProperty(instrument.ElectrochemicalInterface, SystemSignal.Current) as HCalcCurrentProperty;
                    }
                }

                //reflect the new settings to the new sampler times
                this.ReflectToNewSamplerTimes();
            }
            else
            {
                // A null instrument only clears the sampler. Options keep their previous module,
                // and sampler times are not reflected.
                SetSampler(null);
            }
        }


        public override void SetOption(HOption option)
        {
            HOption.SetOption(option, this);

            //do some updating
            UpdateOption(this.Options);

            // Options may change what the sampler times imply, so they are reflected again after
            // every option change.
            this.ReflectToNewSamplerTimes();
        }

        private static void UpdateOption(HOption option)
        {
            //do some special settings according to this handler.
            if (option != null)
            {
                foreach (var oar in option.Find<HOptionAutomaticCurrentRanging>())
                {
                    // This is forced to one on every SetOption call. It overrides whatever value
                    // the option carried, including on options that were already present.
                    oar.NrOfUnderloads = 1;
                }
            }
        }


        /// <summary>
        /// This is an explicit implementation, reachable only through an ISimulatable reference.
        /// </summary>
        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimFHPreCurrentRangingCV(this);
        }

        /// <summary>
        /// Load or reference the instrumental, electroanalytical or drive function embedded in the APK.
        /// </summary>
        /// <param name="fcl">class that contains the connection and the dependance graph.</param>
        /// <returns>Error code.</returns>
        public override int CreateOrAddRefEmbObject(FunctionCallLayer fcl)
        {
            return base.CreateOrAddRefEmbObject(fcl);
        }

        /// <summary>
        /// Release the connection to the instrumental, electroanalytical or drive function of the device.
        /// </summary>
        public override int ReleaseConnection()
        {
            return base.ReleaseConnection();
        }
    }

}
