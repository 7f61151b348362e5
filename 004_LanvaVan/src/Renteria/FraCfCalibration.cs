/*
 * Reads two capacitance values for the current follower channels, plus a number from the System
 * group, from an INI-style calibration text file into a store object held in a static field.
 * TransferCalibrationCalculator uses a FraCalibration to correct a complex transfer value: it
 * divides the modulus by a Z polynomial and adds a phase from a phi polynomial, both taken from
 * the region that matches the frequency.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Renteria.RenteriaHardware;
using System.Globalization;

namespace LanvaVan.Renteria
{
	using LanvaVan.Maths;
    using LanvaVan.Maths.Functions;

    /// <summary>
    /// Class to do create a Fra current follower calibration object.
    /// The goal of the calibration is to account for the extra admitance in Current follower PCBs.
    /// </summary>
    public class FraCfCalibration
    {
        #region Constructor, Save, Load, properties and method(s)

        /// <summary>
        /// Static, so a single store object is shared by the whole process and replaced by each
        /// load.
        /// </summary>
        private static FraCfCalibrationStoreObject _storeObject;
        public static bool _isUsingDefaults;

        public static bool LoadFromGpesFile(String gpesFilename, String newFilename)
        {
            // Returns true only when the file was parsed; on failure the static store object
            // becomes null.
            _storeObject = LoadFromGpesFile(gpesFilename);
            if (_storeObject == null) return false;
            return true;
        }

        /// <summary>
        /// Loads current follower calibration from .gpes file
        /// </summary>
        /// <param name="filename">the filepath to the GPES file on disk</param>
        public static FraCfCalibrationStoreObject LoadFromGpesFile(String filename)
        {
            IFormatProvider provider = new System.Globalization.CultureInfo("en-US", false);
            return LoadFromGpesFile(filename, provider);
        }


        /// <summary>
        /// The layout is strict: C1= and C2= must be the two lines right after [CFCalib], and the
        /// number must be the first line after the [System] header that follows. Any deviation
        /// throws and the method returns null.
        /// </summary>
        private static FraCfCalibrationStoreObject LoadFromGpesFile(String filename, IFormatProvider provider)
        {
            try
            {
                //first open-file in plaintext
                StreamReader r = System.IO.File.OpenText(filename);
                FraCfCalibrationStoreObject fft = new FraCfCalibrationStoreObject();

                string line = string.Empty;

                // Skips lines until the exact header [CFCalib]; if it never appears, the store
                // object keeps its 0 and 0 defaults and is still returned.
                while (line != "[CFCalib]" && line != null)
                {
                    line = r.ReadLine();
                }
                if (line != null)
                {
                    //read calibration values
                    line = r.ReadLine();
                    // The prefix is removed by length without checking the text, so a line whose
                    // first three characters are not C1= still has them cut off.
                    line = line.Remove(0, "C1=".Length); //remove 'C1='
                    // Scaled by 1e-12, so C1=4.7 gives 4.7e-12.
                    fft.CurrentFollowerCalibration.C1 = Convert.ToDouble(line, provider) * 1e-12;

                    line = r.ReadLine();
                    line = line.Remove(0, "C2=".Length); // remove 'C2='

                    fft.CurrentFollowerCalibration.C2 = Convert.ToDouble(line, provider) * 1e-12;

                    //read renteria number
                    // [System]
                    while (line != "[System]" && line != null)
                    {
                        // The search for [System] starts after the C2 line, so a [System] header
                        // earlier in the file is not found.
                        line = r.ReadLine();
                    }
                    if (line != null)
                    {
                        line = r.ReadLine();
                        line = line.Remove(0, "Renteria number=".Length);
                        fft.RenteriaNumber = line;
                    }
                }
                r.Close();
                return fft;
            }

            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Sets the default calibration factors
        /// </summary>
        private static void SetDefaults()
        {
            // The argument is ignored, and both capacitances start at 0.
            _storeObject = new FraCfCalibrationStoreObject("Fra2ImpedanceCalibration");
        }

        #endregion

    }

    /// <summary>
    /// Capacitance of the channels of the Current follower circuit board
    /// </summary>
    [Serializable]
    public struct CfCalibration
    {
        /// <summary>
        /// Holds the two capacitances as given, with no scaling.
        /// </summary>
        public CfCalibration(double c1, double c2)
        {
            this.C1 = c1;
            this.C2 = c2;
        }

        public double C1;
        public double C2;
    }

    /// <summary>
    /// Storing object
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ImpedanceRegion))]
    public class FraCfCalibrationStoreObject
    {
        public FraCfCalibrationStoreObject()
        {
        }

        public FraCfCalibrationStoreObject(string dummy)
        {

        }

        public String RenteriaNumber = String.Empty;
        /// <summary>
        /// Defaults to 0 for both channels until a file is loaded.
        /// </summary>
        public CfCalibration CurrentFollowerCalibration = new CfCalibration(0, 0);
    }

    /// <summary>
    /// Transferfunction calibrator
    /// </summary>
    /// <seealso cref="Fra2CalibrationStoreObject">stored in</seealso>
    /// <seealso cref="FraCalibration">and used by</seealso>
    [Serializable]
    public class TransferCalibrationCalculator
    {
        /// <summary>
        /// Left out when this object is serialized, so a deserialized calculator has no
        /// FraCalibration.
        /// </summary>
        [NonSerialized]
        private FraCalibration _calibration;

        public TransferCalibrationCalculator(FraModuleProperties properties)
        {
            // Null properties lead FraCalibration to use defaults.
            Calibration = new FraCalibration(properties);
        }

        /// <summary>
        /// Throws if no region covers frequency. For example, if the Z polynomial gives 2 and the
        /// phi polynomial gives 90, the result's modulus is half of H's and its argument is raised
        /// by pi/2 radians.
        /// </summary>
        public Complex CalcModulusAndArgumentCompensation(Complex H, double frequency)
        {
            ImpedanceRegion region = Calibration.GetImpedanceRegion(frequency);
            double newModulus = new Polynomial<double>(region.zList).Value(frequency);

            double CalculatedPhi = new Polynomial<double>(region.phiList).Value(frequency);

            // The changes are applied to H.Clone(), and the clone is what gets returned.
            Complex newH = H.Clone();
            newH.Modulus = newH.Modulus / newModulus;
            double currentArg = newH.GetArgument();

            // The phi polynomial gives degrees, which are converted to radians before being added
            // to the argument.
            CalculatedPhi = CalculatedPhi * (System.Math.PI / 180.0);
            currentArg += CalculatedPhi;
            newH.SetArgument(currentArg);

            return newH;
        }

        #region Calibration properties
        private FraCalibration Calibration
        {
            get
            {
                return _calibration;
            }
            set
            {
                _calibration = value;
            }
        }

        #endregion
    }

}
