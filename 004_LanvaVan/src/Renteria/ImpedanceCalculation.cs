/*
 * Turns two sampled input channels into a transfer function at chosen frequencies. Sample copies
 * the analyzer's frequency, sampling and coupling settings into this object, then passes the
 * object as a snapshot to every calculator that accepts one. Calculate must come after Sample,
 * because index and frequency mapping use those settings. Calculate takes the FFT of each channel
 * at the indices of interest and combines the two through the transfer calculator. It then runs
 * the result through the calibration chain and then the physical chain, recording each stage in
 * Intermediates. Subclasses supply the channels, the default frequencies and the
 * function-call-layer hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using System.ComponentModel;
using System.Drawing.Design;
using static LanvaVan.Renteria.Fra2;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using System.Collections;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class ImpedanceCalculation : IPrepareWithFcl
    {
        #region IPrepareWithFcl Members
        public abstract void SetFcl( FunctionCallLayer fcl );

        public abstract void ReleaseFcl();

        #endregion

        private double _frequencyApplied;
        private WaveType _waveType;

        private double _binFrequency;

        private InputCoupling _inputCoupling;

        private ImpedanceChannelCalculation _channelX;
        private ImpedanceChannelCalculation _channelY;

        /// <summary>
        /// Both chains start empty; ComplexTransferCalculators can only be replaced from inside the
        /// class, CalibrationCalculators from outside too.
        /// </summary>
        private ImpedanceCalculators _complexTransferCalculators = new ImpedanceCalculators();
		private ImpedanceCalculators _calibrationCalculators = new ImpedanceCalculators();

        /// <summary>
        /// One Intermediates instance lives as long as this object, so lists registered in it keep
        /// receiving results from every Calculate call.
        /// </summary>
        private readonly Intermediates _intermediates = new Intermediates();


        /// <summary>
        /// Default frequencies, used when FrequenciesOfInterest is null.
        /// </summary>
        protected abstract IList<double> GetFrequenciesOfInterest();

        protected ImpedanceCalculation()
        {
            TransferHCalculator = new TransferHCalculator();
        }

        public void Sample( ImpedanceAnalyzer ia, double bncOffsetChannelX, double bncOffsetChannelY )
        {
            // SamplingFrequency is set before BinFrequency because the alias frequency passed to
            // BinFrequency is computed from it.
            double freqApplied = ia.Frequency;
            FrequencyApplied = freqApplied;
            SamplingFrequency = ia.CorrelationFrequency;
            BinFrequency = ia.BinFrequency( Impedance.FrequencyToFAlias( freqApplied, SamplingFrequency ) );
            Coupling = ia.Coupling;
            WaveType = ia.WaveType;
            PointsInAverageData = ia.PointsInAveragedData;

            dTBasis = ia.dTBasis;
            CyclesInAveragedData = ia.CyclesInAveragedData;

            // All properties are assigned first, so the snapshot handed to the calculators
            // reflects this sample.
            Sample( ia, this, bncOffsetChannelX, bncOffsetChannelY );
        }

        internal virtual void Sample( ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY )
        {
            // Calibration calculators are notified before the complex transfer calculators;
            // functions that do not implement IASnapshot are skipped.
            foreach ( IFunction functionComplexTransferCalculator in CalibrationCalculators.Values )
            {
            	if ( functionComplexTransferCalculator is IASnapshot )
                {
					(( IASnapshot )functionComplexTransferCalculator).OnSample( ia, snapshot );
                }
            }

            foreach ( IFunction complexFunctionCalculation in ComplexTransferCalculators.Values )
            {
                if (complexFunctionCalculation is IASnapshot )
                {
                    (( IASnapshot )complexFunctionCalculation).OnSample( ia, snapshot );
                }
            }
        }

        /// <summary>
        /// H_Raw(ƒÉ) = FFT_y(ƒÉ) / FFT_x(ƒÉ) and NOT H(ƒÉ) = FFT_y(ƒÉ) / FFT_x(ƒÉ)
        /// ref EIS Analyzer Manual page 168
        /// </summary>
        public TransferHCalculator TransferHCalculator
        {
            // Get-only; assigned once in the constructor.
            get;
            
        }

        public ImpedanceCalculators ComplexTransferCalculators
        {
            get { return _complexTransferCalculators; }
            private set { _complexTransferCalculators = value; }
        }

        public ImpedanceCalculators CalibrationCalculators
        {
			get { return _calibrationCalculators; }
			set { _calibrationCalculators = value; }
        }

        public Intermediates Intermediates
        {
            get { return _intermediates; }
        }


        public double FrequencyApplied
        {
            get { return _frequencyApplied; }
            private set { _frequencyApplied = value; }
        }

        public WaveType WaveType
        {
            get { return _waveType; }
            private set { _waveType = value; }
        }

        public double BinFrequency
        {
            get { return _binFrequency; }
            private set { _binFrequency = value; }
        }

		public double SamplingFrequency { get; private set; }

        public InputCoupling Coupling
        {
            get { return _inputCoupling; }
            private set { _inputCoupling = value; }
        }

        public int PointsInAverageData { get; private set; }

        /// <summary>
        /// AtoI(ƒÉ)
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public int FrequencyToIndex(double frequency)
        {
            // Depends on SamplingFrequency and BinFrequency, so the result is only meaningful
            // after Sample.
            return Impedance.FrequencyToIndex(frequency, SamplingFrequency, BinFrequency );
        }

        /// <summary>
        /// ItoA(i)
        /// without fAlias
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double IndexToFrequency( int index )
        {
            // Also uses FrequencyApplied, which Sample sets.
            return Impedance.IndexToFrequency( index, FrequencyApplied, SamplingFrequency, BinFrequency );
        }

        /// <summary>
        /// This ChannelX is a reference to EIC1, which should reference to the LogInt
        /// </summary>
        public ImpedanceChannelCalculation ChannelX
        {
            get { return _channelX; }
            protected set { _channelX = value; }
        }

        /// <summary>
        /// This ChannelY is a reference to EIC2, which should reference to the LinInt
        /// </summary>
        public ImpedanceChannelCalculation ChannelY
        {
            get { return _channelY; }
            protected set { _channelY = value; }
        }

        /// <summary>
        /// Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling.
        /// </summary>
        [Description( "Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling." )]
        public double dTBasis { get; private set; }
        /// <summary>
        /// The number of cycles in averaged & fft data
        /// </summary>
        [Description( "The number of cycles in averaged & fft data" )]
        public int CyclesInAveragedData { get; private set; }

        /// <summary>
        /// When set, this list replaces the subclass defaults in GetIndicesOfInterest.
        /// </summary>
        public IList<double> FrequenciesOfInterest { get; set; }

        /// <summary>
        /// use FrequenciesOfInterest as a default, FrequenciesOfInterest can be overwritten.
        /// </summary>
        /// <returns></returns>
        internal List<int> GetIndicesOfInterest()
        {
            List<int> indicesOfInterest = new List<int>();

            // The chosen source is copied into a new List, so List.ForEach can map it while the
            // source itself stays unchanged.
            List<double> frequencyList =
                new List<double>( FrequenciesOfInterest == null
                                      ? GetFrequenciesOfInterest()
                                      : FrequenciesOfInterest );
            frequencyList.ForEach( delegate( double f )
            {
                indicesOfInterest.Add( FrequencyToIndex( f ) );
            } );
            return indicesOfInterest;
        }

        /// <summary>
        /// removes De element of fft data
        /// for display purpose only
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static List<ComplexFreq> RemoveDCElement( IList<ComplexFreq> list )
        {
            // Works on a copy so the list passed in stays intact; an empty list throws on
            // RemoveAt.
            List<ComplexFreq> fList = new List<ComplexFreq>( list );
            //remove DC element
            fList.RemoveAt( 0 );
            return fList;
        }


        /// <summary>
        /// Calculates points of interest. Displays the complete spectrum, not only the frequencies from which data points were 
        /// calculated. Set to false if you want ignore frequencies which user did not explicitly request.
        /// </summary> 
	    public bool CalculateCompleteSpectrum { get; set; }

        public IList<ComplexFreq> Calculate()
        {
            // bDC records whether index 0 was inserted here, so every stored stage and the final
            // result drop that extra element again.
            bool bDC = false;
            List<int> indicesOfInterest = GetIndicesOfInterest();
            // Needs at least one index, because an empty list throws here. Only the first index is
            // checked: if the frequencies map to [3, 7], the list becomes [0, 3, 7].
            if ( indicesOfInterest[0] != 0 )
            {
                //add 0 if not present, is allways needed for calibration (for bufferWindow ptr)!!!
                indicesOfInterest.Insert( 0, 0 );
                bDC = true;
            }
            IList<ComplexFreq> fftResultX = ChannelX.CalculateFFT( indicesOfInterest );
            IList<ComplexFreq> fftResultY = ChannelY.CalculateFFT( indicesOfInterest );

            // When only points of interest are wanted, any FFT list whose length differs from the
            // index count is cut down to those indices.
            if ( !CalculateCompleteSpectrum )
            {
                if ( fftResultX.Count != indicesOfInterest.Count )
                {
                    fftResultX = Impedance.FilterResultsOfInterest( fftResultX, indicesOfInterest );
                }
                if ( fftResultY.Count != indicesOfInterest.Count )
                {
                    fftResultY = Impedance.FilterResultsOfInterest( fftResultY, indicesOfInterest );
                }
            }

            IList<ComplexFreq> h_Raw = TransferHCalculator.Value( fftResultX, fftResultY, BinFrequency );

            // The DC point stays in the data passed down the chains and is removed only from what
            // gets recorded.
            if ( bDC )
                Intermediates.StoreIntermediate( "H_Raw", RemoveDCElement( h_Raw ) );
            else
                Intermediates.StoreIntermediate( "H_Raw", h_Raw );


            IList<ComplexFreq> h_Calibrated = Calibrate_H_Raw( h_Raw );
            if ( bDC )
                Intermediates.StoreIntermediate( "H_Calibrated", RemoveDCElement( h_Calibrated ) );
            else
                Intermediates.StoreIntermediate( "H_Calibrated", h_Calibrated );


            IList<ComplexFreq> h_Physical = ApplyToPhysicalCalculation( h_Calibrated );
            if ( bDC )
                Intermediates.StoreIntermediate( "H_Physical", RemoveDCElement( h_Physical ) );
            else
                Intermediates.StoreIntermediate( "H_Physical", h_Physical );


            
            //get rid of 0 if added before
            if ( bDC )
                h_Physical = RemoveDCElement( h_Physical );



            // In full-spectrum mode the result is cut back to the requested indices; the index
            // list is rebuilt, so it lacks the inserted 0.
            if ( CalculateCompleteSpectrum && h_Physical.Count != indicesOfInterest.Count )
                h_Physical = Impedance.FilterResultsOfInterest(
                        h_Physical, GetIndicesOfInterest() );

	        // Kept so the last result can be read back without recalculating.
	        H_Of_Interest = h_Physical;
            return H_Of_Interest;
        }

		/// <summary>
		/// Null until the first Calculate.
		/// </summary>
		public IList<ComplexFreq> H_Of_Interest { get; private set; }

        /// <summary>
        /// Virtual, so subclasses can replace the calibration step.
        /// </summary>
        protected virtual IList<ComplexFreq> Calibrate_H_Raw( IList<ComplexFreq> H_Raw )
        {
            IList<ComplexFreq> current = H_Raw;
        	// Only functions that map a ComplexFreq list to a ComplexFreq list take part, in
        	// dictionary enumeration order, each fed the previous output.
        	foreach ( IFunction< IList<ComplexFreq>,IList<ComplexFreq> > function in CalibrationCalculators.GetFunctions< IList<ComplexFreq>, IList<ComplexFreq> >() )
            {
				current = function.Value( current );
				// Each step is recorded as plain Complex values under its dictionary key;
				// Intermediates keeps the values only if a list is already registered under that
				// key.
				Intermediates.StoreIntermediate( CalibrationCalculators.GetFunctionID( function ), ToListComplex( current ) );
        	}
            return current;
        }

        private IList<ComplexFreq> ApplyToPhysicalCalculation(IList<ComplexFreq> h )
        {
            IList<ComplexFreq> current = h;
            // Same chaining and recording as the calibration step, applied to the physical
            // calculators.
            foreach ( IFunction< IList<ComplexFreq>, IList<ComplexFreq> > function in ComplexTransferCalculators.GetFunctions< IList <ComplexFreq>, IList<ComplexFreq> >() )
            {
                current = function.Value( current );
                Intermediates.StoreIntermediate( ComplexTransferCalculators.GetFunctionID( function ), ToListComplex( current ) );
            }
            return current;
        }

        private List<Complex> ToListComplex( IList<ComplexFreq> H )
        {
            // Drops the frequency part of each point and keeps only its complex value, in the same
            // order.
            List<Complex> complexList = new List<Complex>();
            foreach ( ComplexFreq complexFreq in H )
            {
                complexList.Add( complexFreq.Complex );
            }
            return complexList;
        }
    }
}
