/*
 * Corrects a list of frequency points by dividing each modulus by a modulus polynomial and
 * subtracting a phase polynomial, both evaluated at the point's frequency. The public OnSample
 * runs on each sample: it switches correction on, loads polynomials for ModulusID and PhaseID from
 * the analyzer's calibration cache when they are present, and then calls the protected OnSample
 * hook. LffCalibration and AcCouplingCalibration use that hook to switch correction on or off from
 * the analyzer's line filter or coupling setting and to load their own polynomials. Both leave 0
 * Hz points untouched.
 */
using System.Collections.Generic;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
   internal abstract class IACalibrationFunction :
      Function<IList<ComplexFreq>, IList<ComplexFreq>>,
      IASnapshot
   {
      protected IACalibrationFunction() :
         this( IACalibration.PolynomialID.NotDefined, IACalibration.PolynomialID.NotDefined )
      {
      }

      /// <summary>
      /// Unless ModulusID and PhaseID are set later, the lookup in OnSample searches the cache
      /// under NotDefined for both.
      /// </summary>
      private IACalibrationFunction( IACalibration.PolynomialID modulusID, IACalibration.PolynomialID phaseID )
      {
         this.ModulusID = modulusID;
         this.PhaseID = phaseID;
      }

      public bool PerformCalibration { get; protected set; }

      public IACalibration.PolynomialID ModulusID { get; set; }

      public IACalibration.PolynomialID PhaseID { get; set; }

      public Polynomial<double> ModulusFunction { get; protected set; }

      public Polynomial<double> PhaseFunction { get; protected set; }

      #region IASnapshot member

      public void OnSample( ImpedanceAnalyzer ia, ImpedanceCalculation snapshot )
      {
         this.PerformCalibration = true;
         // Both casts need the IA-specific analyzer and calculation types; any other type throws
         // InvalidCastException.
         var iaIA = (ImpedanceAnalyzerIA)ia;

         // Each polynomial is cleared before its lookup, so one left from an earlier sample cannot
         // survive when its ID is missing from the cache.
         ModulusFunction = null;
         if ( iaIA.CalibrationCache.PolyNomials.ContainsKey( this.ModulusID ) )
            ModulusFunction = iaIA.CalibrationCache.GetPolyNomial( this.ModulusID );

         PhaseFunction = null;
         if ( iaIA.CalibrationCache.PolyNomials.ContainsKey( this.PhaseID ) )
            PhaseFunction = iaIA.CalibrationCache.GetPolyNomial( this.PhaseID );

         // The hook runs after the ID-based lookup, so a derived class can overwrite
         // PerformCalibration and both polynomials.
         OnSample( iaIA, (ImpedanceCalculationIA)snapshot );
      }

      protected virtual void OnSample( ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot )
      {
      }

      #endregion

      #region Function implementation

      public override IList<ComplexFreq> Value( IList<ComplexFreq> x )
      {
         // With correction off, the input is copied into a new list, so callers always get a list
         // separate from x.
         if ( !this.PerformCalibration )
            return new List<ComplexFreq>( x );

         var r = new List<ComplexFreq>();
         foreach ( ComplexFreq modphase in x )
            r.Add( this.Value( modphase ) );

         return r;
      }

      protected virtual ComplexFreq Value( ComplexFreq x )
      {
         // Example: modulus 2 with a modulus polynomial of 0.5 at this frequency gives 4, and
         // phase 0.3 with a phase polynomial of 0.1 gives 0.2. A null polynomial leaves its part
         // unchanged.
         double modulus = x.Complex.Modulus;
         if ( this.ModulusFunction != null )
            modulus /= this.ModulusFunction.Value( x.Frequency );

         double phase = x.Complex.Phase;
         if ( this.PhaseFunction != null )
            phase -= this.PhaseFunction.Value( x.Frequency );

         return new ComplexFreq( x.Frequency, LanvaVan.Maths.Complex.FromModulusPhase( modulus, phase ) );
      }
      #endregion
   }

   /// <summary>
   /// Calibrates the measured complex impedance by the Line Frequency Filter (LFF)
   /// </summary>
   [ System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) ) ]
   class LffCalibration : IACalibrationFunction
   {
      protected override void OnSample( ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot )
      {
         // With the line filter off, PerformCalibration is false and Value returns copies of the
         // input, so any polynomials from the base lookup go unused.
         this.PerformCalibration = ia.LineFrequencyFilter;
         if ( this.PerformCalibration )
         {
            this.ModulusFunction = ia.CalibrationCache.GetPolyNomial( IACalibration.PolynomialID.LffModulus );
            this.PhaseFunction = ia.CalibrationCache.GetPolyNomial( IACalibration.PolynomialID.LffPhase );
         }

         base.OnSample( ia, snapshot );
      }

      protected override ComplexFreq Value( ComplexFreq x )
      {
         // DC impedance is not affected by LFF
         if ( x.Frequency == 0.0 )
            return new ComplexFreq( x.Frequency, x.Complex );

         return base.Value( x );
      }
   }

   /// <summary>
   /// Calibrates the measured complex impedance by the AcCouplingFilter
   /// </summary>
   class AcCouplingCalibration : IACalibrationFunction
   {
      protected override void OnSample( ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot )
      {
         this.PerformCalibration = ia.Coupling == InputCoupling.AC_Coupled;
         if ( this.PerformCalibration )
         {
            this.ModulusFunction = ia.CalibrationCache.GetPolyNomial( IACalibration.PolynomialID.ACModulus );
            this.PhaseFunction = ia.CalibrationCache.GetPolyNomial( IACalibration.PolynomialID.ACPhase );
         }

         base.OnSample( ia, snapshot );
      }

      protected override ComplexFreq Value( ComplexFreq x )
      {
         if ( x.Frequency == 0.0 )
            return new ComplexFreq( x.Frequency, x.Complex );

         return base.Value( x );
      }
   }
}
