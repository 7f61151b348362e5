/*
 * Holds the settings for frequency-response sampling: one FIAInputSelectionProperty per
 * InputSelection. Each entry pairs axis labels and units with named calculator collections for the
 * generator amplitude, channel X, channel Y and the transfer function. The constructor builds the
 * Internal, ECI10M and External entries. It binds the channel calculators to the potential and
 * current signals of the main electrochemical interface of the renteria instance found for the
 * given fcl. It then hands that fcl to every calculator that implements IPrepareWithFcl, and
 * SetFcl repeats that handoff later. After binary deserialization, OnDeserialized removes two
 * calculator keys and rebuilds the ECI10M entry if the stored data has none.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The whole dictionary of entries and calculators is serialized with the sampler, so a stored
	/// sampler carries its calculators rather than rebuilding them from the constructor.
	/// </summary>
	[Serializable()]
	public class FIASampler: IPrepareWithFcl
	{
	    /// <summary>
	    /// The fcl pass at the end must stay last. It only reaches calculators that are already in
	    /// the collections, so any calculator added after it gets no fcl until SetFcl is called.
	    /// </summary>
	    public FIASampler(FunctionCallLayer fcl)
		{
            FIAInputSelectionProperties = new Dictionary<InputSelection, FIAInputSelectionProperty>();
            // Internal and ECI10M share the same labels, with potential in V on X and current in A
            // on Y. They differ only in the calculators added below.
            FIAInputSelectionProperties.Add(InputSelection.Internal, new FIAInputSelectionProperty()
                                                                        {
                                                                            TransferText = "Z",
                                                                            TransferUnit = "",
                                                                            PhaseText = "-Phase",
                                                                            RealText = "Z'",
                                                                            ImaginaryText = "Z\"",
                                                                            ChannelXText = "Potential",
                                                                            ChannelXUnit = "V",
                                                                            ChannelYText = "Current",
                                                                            ChannelYUnit = "A"
                                                                        });
            FIAInputSelectionProperties.Add(InputSelection.ECI10M, new FIAInputSelectionProperty()
                                                                        {
                                                                            TransferText = "Z",
                                                                            TransferUnit = "",
                                                                            PhaseText = "-Phase",
                                                                            RealText = "Z'",
                                                                            ImaginaryText = "Z\"",
                                                                            ChannelXText = "Potential",
                                                                            ChannelXUnit = "V",
                                                                            ChannelYText = "Current",
                                                                            ChannelYUnit = "A"
                                                                        });
            // The key "PGSTAT" gets a factor of 10 for Internal and 5 for ECI10M. OnDeserialized
            // repeats the value 5 when it rebuilds ECI10M, so the two places must be changed
            // together.
            FIAInputSelectionProperties[InputSelection.Internal].DsgAmplitudeCalculators.Add("PGSTAT", new FunctionFactor(10, false));
		    FIAInputSelectionProperties[InputSelection.ECI10M].DsgAmplitudeCalculators.Add("PGSTAT", new FunctionFactor(5, false));

		    // Falls back to the default instance when none is registered for this fcl, so the
		    // signal lookups below never run on a null renteria.
		    TheRenteria renteria = TheRenteria.FindInstance(fcl);
            renteria = renteria ?? TheRenteria.DefaultInstance;
            // One HCalcProperty instance backs the potential calculators of both Internal and
            // ECI10M. Each key still wraps it in its own PropertyFunction.
            HCalcProperty hCalcProperty = renteria.GetInstrument().Signals.SearchProperty(renteria.GetMainElectrochemicalInterface(), SystemSignal.Potential);
            FIAInputSelectionProperties[InputSelection.Internal].ChannelXCalculators.Add("POTENTIAL", new PropertyFunction(hCalcProperty));
            FIAInputSelectionProperties[InputSelection.Internal].ChannelXCalculators.Add("POTENTIALFFT", new ImpedanceChannelCalculation.ModulusFunction(new PropertyFunction(hCalcProperty)));
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIAL", new PropertyFunction(hCalcProperty));
		    FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIALFFT", new ImpedanceChannelCalculation.ModulusFunction(new PropertyFunction(hCalcProperty)));
            // Only ECI10M gets the amplitude factor and the voltage follower calibration on
            // channel X. Internal has just the plain and FFT potential entries.
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIALAMPLITUDE", new FunctionFactor(2, false));
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("VoltageFollower", new ECI10MVoltageFollowerCalibration());
            // The hard cast throws InvalidCastException if the current signal found is some other
            // HCalcProperty type.
            HCalcCurrentProperty currentProperty = (HCalcCurrentProperty)renteria.GetInstrument().Signals.SearchProperty(renteria.GetMainElectrochemicalInterface(), SystemSignal.Current);
		    // Internal and ECI10M get separate CurrentPropertyFunction objects built with the same
		    // arguments. Within one selection, "CURRENT" and the ModulusFunction under
		    // "CURRENTFFT" share one instance, so any state it keeps is seen by both keys.
		    PropertyFunction internalChannelCalculator = new CurrentPropertyFunction(currentProperty, CurrentRange.CR10_1mA, false);
            FIAInputSelectionProperties[InputSelection.Internal].ChannelYCalculators.Add("CURRENT", internalChannelCalculator);
            FIAInputSelectionProperties[InputSelection.Internal].ChannelYCalculators.Add("CURRENTFFT", new ImpedanceChannelCalculation.ModulusFunction(internalChannelCalculator));
		    PropertyFunction externalChannelCalculator = new CurrentPropertyFunction(currentProperty,
		                                                                             CurrentRange.CR10_1mA, false);
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENT", externalChannelCalculator);
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENTFFT", new ImpedanceChannelCalculation.ModulusFunction(externalChannelCalculator));
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENTAMPLITUDE", new FunctionFactor(2, false));
            FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CurrentFollower", new ECI10MCurrentFollowerCalibration());

            // "Z" is a FunctionDivide with factor 1+0i, so each transfer point becomes its
            // reciprocal. For example, a value of 0.5+0i turns into 2+0i.
            FIAInputSelectionProperties[InputSelection.Internal].TransferCalculators.Add("Z", new FunctionDivide(new Complex(1, 0)));
            // "C1C2" is tied to the main electrochemical interface at construction time. The
            // ECI10M entry rebuilt in OnDeserialized uses the default instance's interface
            // instead.
            FIAInputSelectionProperties[InputSelection.Internal].TransferCalculators.Add("C1C2", new CfCalibrationFra2(renteria.GetMainElectrochemicalInterface()));
            FIAInputSelectionProperties[InputSelection.Internal].TransferCalculators.Add("IMAGINARY", new FunctionImaginary(new FunctionFactor(-1, false)));
            FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("Z", new FunctionDivide(new Complex(1, 0)));
            FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("C1C2", new CfCalibrationFra2(renteria.GetMainElectrochemicalInterface()));
            FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("IMAGINARY", new FunctionImaginary(new FunctionFactor(-1, false)));

            // External is labelled H with both channels in V. It gets only the "Z" and "IMAGINARY"
            // transfer calculators, so its amplitude and channel collections stay empty.
            FIAInputSelectionProperties.Add(InputSelection.External, new FIAInputSelectionProperty()
                                                                         {
                                                                             TransferText = "H",
                                                                             TransferUnit = "",
                                                                             PhaseText = "-Phase",
                                                                             RealText = "H'",
                                                                             ImaginaryText = "H\"",
                                                                             ChannelXText = "Channel X",
                                                                             ChannelXUnit = "V",
                                                                             ChannelYText = "Channel Y",
                                                                             ChannelYUnit = "V"
                                                                         });
            FIAInputSelectionProperties[InputSelection.External].TransferCalculators.Add("Z", new FunctionDivide(new Complex(1, 0)));
		    FIAInputSelectionProperties[InputSelection.External].TransferCalculators.Add("IMAGINARY", new FunctionImaginary(new FunctionFactor(-1, false)));

            // Walks all four collections of every entry and passes fcl to the calculators that
            // implement IPrepareWithFcl. Of the types in this file, FunctionDivide and
            // FunctionImaginary do not implement it, so they are skipped.
            foreach (var properties in FIAInputSelectionProperties.Values)
		    {
                foreach (var calculator in properties.DsgAmplitudeCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.ChannelXCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.ChannelYCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.TransferCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
		    }
        }

		/// <summary>
		/// The setter is private, but the dictionary and its entries can still be changed in place,
		/// which the editor does when it removes keys.
		/// </summary>
		public Dictionary<InputSelection, FIAInputSelectionProperty> FIAInputSelectionProperties { get; private set; }
        /// <summary>
        /// Selects which entry of FIAInputSelectionProperties applies. Nothing in this class checks
        /// that a matching key exists.
        /// </summary>
        public InputSelection InputSelection { get; set; }

	    /// <summary>
	    /// These sampling flags are only stored and serialized here; nothing in this class reads
	    /// them.
	    /// </summary>
	    public bool SampleTimeDomainX { get; set; }
		public bool SampleTimeDomainY { get; set; }

        public bool SampleFrequencyDomainX { get; set; }
		public bool SampleFrequencyDomainY { get; set; }

        public bool SampleDC { get; set; }

        /// <summary>
        /// One entry per input selection, holding the display labels and the named calculator
        /// collections for that selection.
        /// </summary>
        [Serializable()]
        public class FIAInputSelectionProperty
        {
            /// <summary>
            /// Creating all four collections up front lets the sampler call Add on them without
            /// null checks. Their private setters keep the collection objects from being replaced.
            /// </summary>
            public FIAInputSelectionProperty()
            {
                DsgAmplitudeCalculators = new ImpedanceCalculators();
                ChannelXCalculators = new ImpedanceCalculators();
                ChannelYCalculators = new ImpedanceCalculators();
                TransferCalculators = new ImpedanceCalculators();
            }

            public ImpedanceCalculators DsgAmplitudeCalculators { get; private set; }
            /// <summary>
            /// No entry built in this file sets DsgAmplitudeUnit, so it stays null unless a caller
            /// assigns it.
            /// </summary>
            public string DsgAmplitudeUnit { get; set; }
            public string ChannelXText { get; set; }
            public string ChannelXUnit { get; set; }
            public ImpedanceCalculators ChannelXCalculators { get; private set; }
            public string ChannelYText { get; set; }
            public string ChannelYUnit { get; set; }
            public ImpedanceCalculators ChannelYCalculators { get; private set; }
            public string TransferText { get; set; }
            public string TransferUnit { get; set; }
            public string PhaseText { get; set; }
            public string RealText { get; set; }
            public string ImaginaryText { get; set; }
            public ImpedanceCalculators TransferCalculators { get; private set; }
        }

		/// <summary>
		/// Always returns an empty string, so any display that falls back to ToString shows no text
		/// for the sampler.
		/// </summary>
		public override string ToString()
		{
			return "";
		}



        /// <summary>
        /// Repeats the constructor's fcl pass over all entries. After deserialization, it is the
        /// only route by which calculators in this object receive an fcl.
        /// </summary>
        public void SetFcl(FunctionCallLayer fcl)
        {
            foreach (var properties in FIAInputSelectionProperties.Values)
            {
                foreach (var calculator in properties.DsgAmplitudeCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.ChannelXCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.ChannelYCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
                foreach (var calculator in properties.TransferCalculators.Values)
                {
                    if (calculator is IPrepareWithFcl)
                    {
                        ((IPrepareWithFcl)calculator).SetFcl(fcl);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after binary deserialization has filled in the fields, so it can reshape the stored
        /// entries before the sampler is used.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // A deserialized Dictionary fills its contents only in its own OnDeserialization
            // callback. Calling it here first makes ContainsKey and the indexer see the stored
            // entries.
            FIAInputSelectionProperties.OnDeserialization(this);
	        // Removes the "POTENTIALAMPLITUDEFFT" and "CURRENTAMPLITUDEFFT" keys from a stored
	        // ECI10M entry. The editor's special-key path removes the same two keys.
	        if (FIAInputSelectionProperties.ContainsKey(InputSelection.ECI10M))
	        {
                if (FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.ContainsKey("POTENTIALAMPLITUDEFFT"))
                    FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Remove("POTENTIALAMPLITUDEFFT");
                if (FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.ContainsKey("CURRENTAMPLITUDEFFT"))
                    FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Remove("CURRENTAMPLITUDEFFT");
		    }
            // Only one of this block and the one above runs: this one when no ECI10M entry is
            // stored, the one above when it is. The rebuilt entry repeats the constructor's ECI10M
            // setup.
            if (!FIAInputSelectionProperties.ContainsKey(InputSelection.ECI10M))
            {
                FIAInputSelectionProperties.Add(InputSelection.ECI10M, new FIAInputSelectionProperty()
                                                                            {
                                                                                TransferText = "Z",
                                                                                TransferUnit = "",
                                                                                PhaseText = "-Phase",
                                                                                RealText = "Z'",
                                                                                ImaginaryText = "Z\"",
                                                                                ChannelXText = "Potential",
                                                                                ChannelXUnit = "V",
                                                                                ChannelYText = "Current",
                                                                                ChannelYUnit = "A"
                                                                            });
                // This path has no fcl, so it uses TheRenteria.DefaultInstance. It also builds
                // fresh HCalcProperty objects from the signal names instead of searching the
                // instrument's signals as the constructor does.
                HEI hei = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
                HCalcProperty hCalcProperty = new HCalcProperty(hei, null, 0, 0, SystemSignal.Potential.ToString(), "V");
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIAL", new PropertyFunction(hCalcProperty));
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIALFFT", new ImpedanceChannelCalculation.ModulusFunction(new PropertyFunction(hCalcProperty)));
                // The amplitude factors pass false here, as the constructor does for the same keys.
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("POTENTIALAMPLITUDE", new FunctionFactor(2, false));
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXCalculators.Add("VoltageFollower", new ECI10MVoltageFollowerCalibration());
                // The current calculator uses the same range and flag as the constructor. As
                // there, it is shared by "CURRENT" and "CURRENTFFT".
                PropertyFunction externalChannelCalculator = new CurrentPropertyFunction(
                    new HCalcCurrentProperty(hei, null, 0, 0, SystemSignal.Current.ToString(), "A"),
                    CurrentRange.CR10_1mA, false);
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENT", externalChannelCalculator);
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENTFFT", new ImpedanceChannelCalculation.ModulusFunction(externalChannelCalculator));
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CURRENTAMPLITUDE", new FunctionFactor(2, false));
                FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYCalculators.Add("CurrentFollower", new ECI10MCurrentFollowerCalibration());
                FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("Z", new FunctionDivide(new Complex(1, 0)));
                FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("C1C2", new CfCalibrationFra2(hei));
                FIAInputSelectionProperties[InputSelection.ECI10M].TransferCalculators.Add("IMAGINARY", new FunctionImaginary(new FunctionFactor(-1, false)));
                // No fcl is handed out here, so calculators in this rebuilt entry stay without one
                // until SetFcl is called.
                FIAInputSelectionProperties[InputSelection.ECI10M].DsgAmplitudeCalculators.Add("PGSTAT", new FunctionFactor(5, false));
            }
        }
	}
}
