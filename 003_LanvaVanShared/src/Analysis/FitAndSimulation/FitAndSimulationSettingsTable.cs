/*
 * Holds the settings and results of one circuit fit or simulation run as keyed entries of the base
 * settings table, with attributes that group them under "Input" and "Results" in a property grid.
 * Each property reads through GetValue with a per-property fallback as its second argument and
 * writes through SetValue under a fixed key string. The two circuit properties use
 * CircuitEditorHelper as their editor. The iteration limits, chi-square threshold and weighting
 * flag are the values LevenbergMarquardt takes in its constructor, and the two iteration and
 * chi-square results match what Iterate and ChiSquareFinal report.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    [Serializable]
    public class FitAndSimulationSettingsTable : SettingsTableWrapperbase
    {
        /// <summary>
        /// These strings are the storage keys; changing one changes which stored entry its property
        /// maps to, so values stored under the old key are no longer read.
        /// </summary>
        private const string INCONNECTION = "InConnection";
        private const string AFTERFITCONNECTION = "AfterFitConnection";
        private const string FITORSIMULATION = "FitOrSimulation";
        private const string ADMITTANCEORIMPEDANCEDATA = "AdmittanceOrImpedanceData";
        private const string ADMITTANCEORIMPEDANCEFIT = "AdmittanceOrImpedanceFit";
        private const string WEIGHTFACTORS = "WeightFactors";
        private const string MAXNOITERATIONS = "MaxNoIterations";
        private const string MAXNOITERATIONSNOIMPROVEMENT = "MaxNoIterationsNoImprovement";
        private const string MAXCHANGECHISQUARE = "MaxChangeChiSquare";
        private const string NUMBEROFITERATIONSPERFORMED = "NumberOfIterationsPerformed";
        private const string CHISQUAREFINAL = "ChiSquareFinal";

        [Category("Input"), DisplayName("Circuit"), Editor(typeof(CircuitEditorHelper), typeof(UITypeEditor))]
        public Connection InConnection
        {
            get
            {
                // The fallback is null and the cast is a reference cast, so a table without this
                // entry yields a null circuit.
                return (Connection) GetValue(INCONNECTION, null);
            }
            set
            {
                SetValue(INCONNECTION, value);
            }
        }

        [Category("Results"), DisplayName("Result"), Editor(typeof(CircuitEditorHelper), typeof(UITypeEditor))]
        public Connection AfterFitConnection
        {
            get
            {
                return (Connection)GetValue(AFTERFITCONNECTION, null);
            }
            set
            {
                SetValue(AFTERFITCONNECTION, value);
            }
        }

        [Category("Input"), DisplayName("Fit or Simulation")]
        public FitAndSimulationCommand.EnumFitOrSimulation FitOrSimulation
        {
            get
            {
                // The fallback is the boxed int 0; unboxing a boxed int to an enum whose
                // underlying type is int is allowed, so an absent entry reads as the enum member
                // with value 0.
                return (FitAndSimulationCommand.EnumFitOrSimulation)GetValue(FITORSIMULATION, 0);
            }
            set
            {
                SetValue(FITORSIMULATION, value);
            }
        }
        [Category("Input"), DisplayName("Measurement data format")]
        public FitAndSimulationCommand.EnumAdmittanceOrImpedance AdmittanceOrImpedanceData
        {
            get
            {
                // Fallback 1 selects the enum member whose numeric value is 1, not the first
                // member declared.
                return (FitAndSimulationCommand.EnumAdmittanceOrImpedance)GetValue(ADMITTANCEORIMPEDANCEDATA, 1);
            }
            set
            {
                SetValue(ADMITTANCEORIMPEDANCEDATA, value);
            }
        }
        [Category("Input"), DisplayName("Fitting style")]
        public FitAndSimulationCommand.EnumAdmittanceOrImpedance AdmittanceOrImpedanceFit
        {
            get
            {
                // Same fallback of 1 as the data format, so by default data format and fitting
                // style agree and LevenbergMarquardt converts no data points.
                return (FitAndSimulationCommand.EnumAdmittanceOrImpedance)GetValue(ADMITTANCEORIMPEDANCEFIT, 1);
            }
            set
            {
                SetValue(ADMITTANCEORIMPEDANCEFIT, value);
            }
        }
        [Category("Input"), DisplayName("Use weight factors"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool WeightFactor
        {
            get
            {
                // The stored value must be a boxed bool for this unboxing cast to succeed;
                // weighting is on when nothing is stored.
                return (bool)GetValue(WEIGHTFACTORS, true);
            }
            set
            {
                SetValue(WEIGHTFACTORS, value);
            }
        }
        [Category("Input"), DisplayName("Max number of Iterations")]
        public int MaxNumberOfIterations
        {
            get
            {
                // Fallback of 100 iterations; the stored value must be boxed as int, since
                // unboxing a long or double to int throws InvalidCastException.
                return (int)GetValue(MAXNOITERATIONS, 100);
            }
            set
            {
                SetValue(MAXNOITERATIONS, value);
            }
        }
        [Category("Input"), DisplayName("Maximum number of iterations giving no improvement")]
        public int MaxNumberOfIterationNoImprovement
        {
            get
            {
                // LevenbergMarquardt keeps iterating while its count of consecutive rejected steps
                // is at most this value, so 100 allows 101 rejections in a row.
                return (int)GetValue(MAXNOITERATIONSNOIMPROVEMENT, 100);
            }
            set
            {
                SetValue(MAXNOITERATIONSNOIMPROVEMENT, value);
            }
        }
        [Category("Input"), DisplayName("Maximum change in chi-square (scaled)")]
        public double MaxChangeChiSquare
        {
            get
            {
                // Relative threshold: a fit stops when chi-square changes by less than this times
                // its previous value, e.g. previous 50 gives a limit of 0.05. The literal is a
                // double, so the unboxing cast works on the fallback.
                return (double)GetValue(MAXCHANGECHISQUARE, 0.001);
            }
            set
            {
                SetValue(MAXCHANGECHISQUARE, value);
            }
        }
        [Category("Results"), DisplayName("Number of iterations performed")]
        public int NumberOfIterationsPerformed
        {
            get
            {
                // A result value, written after a run; reads 0 before any run has stored it.
                return (int)GetValue(NUMBEROFITERATIONSPERFORMED, 0);
            }
            set
            {
                SetValue(NUMBEROFITERATIONSPERFORMED, value);
            }
        }
        [Category("Results"), DisplayName("Chi square")]
        public double ChiSquareFinal
        {
            get
            {
                // The fallback must be written 0.0: an int literal 0 would be boxed as int and
                // unboxing it to double would throw InvalidCastException.
                return (double)GetValue(CHISQUAREFINAL, 0.0);
            }
            set
            {
                SetValue(CHISQUAREFINAL, value);
            }
        }
    }
}
