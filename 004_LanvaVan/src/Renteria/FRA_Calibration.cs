/*
 * Keeps calibration data for a two-channel frequency response analyzer: per-gain correction
 * factors for each channel on a low- and a high-frequency path, plus frequency regions with
 * polynomial coefficients for impedance correction. FraCalibration either wraps the store object
 * found in the module properties or builds a default one. It can also parse an INI-style text file
 * of [group] headers and key=value lines into a new store object, and it saves the store object as
 * XML. GetGainFactor and GetImpedanceRegion serve lookups, and SetGainFactor edits factors in
 * place. The store object's gain list is built in the same order as the static gains array, and
 * SetGainFactor relies on that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Renteria.RenteriaHardware;
using System.Globalization;

namespace LanvaVan.Renteria
{
	using Maths;
    /// <summary>
    /// Class to do create a FRA calibration object.
    /// </summary>
    public class FraCalibration
    {
        /// <summary>
        /// List with all possible gains that are used for calibration
        /// </summary>
        public static Fra2.Gain[] gains = { Fra2.Gain.Gain_half, Fra2.Gain.Gain_1, Fra2.Gain.Gain_2, Fra2.Gain.Gain_4, Fra2.Gain.Gain_8, Fra2.Gain.Gain_16, Fra2.Gain.Gain_32, Fra2.Gain.Gain_64, Fra2.Gain.Gain_128, Fra2.Gain.Gain_256 };

        /// <summary>
        /// True after SetDefaults and false after a successful Save; nothing else in the class
        /// changes it.
        /// </summary>
        private bool _isUsingDefaults;

        #region Constructor, Save, Load, properties and method(s)

        /// <summary>
        /// Fetches the module properties from the given HFra2; a failed as cast gives null and so
        /// leads to defaults.
        /// </summary>
        [Obsolete("IA", false)]
        public FraCalibration(HFra2 fra) : this(fra.GetRenteriaModuleProperties() as FraModuleProperties)
        { }

        public FraCalibration(FraModuleProperties properties)
        {
            // Without properties, or without calibration in them, a default store object is built
            // instead.
            if(properties == null || properties.FraCalibration == null)
            {
                SetDefaults();
            }
            else
            {
                // The store object is a class, so this shares the module properties' instance;
                // later SetGainFactor calls change that same object.
                Fra2CalibrationStoreObject = properties.FraCalibration;
            }
        }


        /// <summary>
        /// saved the calibration in an xml-file
        /// </summary>
        /// <param name="fileName">the name if the file</param>
        public void Save(String fileName)
        {
            FileStream stream = null;
            try
            {
                // FileMode.Create overwrites any existing file of that name.
                stream = new FileStream(fileName, FileMode.Create);
                Save(stream);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The stream is closed on both success and failure.
                if (stream != null) stream.Close();
            }
            // is not using defaults
            _isUsingDefaults = false;
        }
        /// <summary>
        /// saves the calibration in an xml-file
        /// </summary>
        /// <param name="stream">the filestream of the file</param>
        private void Save(Stream stream)
        {
            //now serialize the object to a file
            object storeObject = Fra2CalibrationStoreObject;
            // The serializer is built from the runtime type of the store object.
            XmlSerializer serializer = new XmlSerializer(storeObject.GetType());
            serializer.Serialize(stream, storeObject);
        }

        /// <summary>
        /// checks if the calibration is using defaults
        /// </summary>
        [Obsolete("Wie gebruikt deze un-property?", true)]
        public bool IsUsingDefaults
        {
            // The Obsolete attribute has error set to true, so any code that reads this property
            // fails to compile.
            get { return _isUsingDefaults; }
        }

        /// <summary>
        /// Load a calibration from an xml-file
        /// </summary>
        /// <param name="stream">the stream of the file which is being opened</param>
        private static Fra2CalibrationStoreObject Load(Stream stream)
        {
            // serialize the object contents from a stream
            XmlSerializer serializer = new XmlSerializer(typeof(Fra2CalibrationStoreObject));
            // Expects the XML layout written by Save.
            return (serializer.Deserialize(stream) as Fra2CalibrationStoreObject);
        }

        /// <summary>
        /// returns the Renteria number
        /// </summary>
        public String RenteriaNumber
        {
            get
            {
                // Returns an empty string rather than null when there is no store object.
                if (Fra2CalibrationStoreObject == null) return String.Empty;
                return Fra2CalibrationStoreObject.RenteriaNumber;
            }
        }

        /// <summary>
        /// Is invoked everytime the renteria number is known
        /// </summary>
        public static event EventHandler CalibrationRenteriaNumberKnown;
        /// <summary>
        /// Raises the static event with a null sender because it belongs to no instance.
        /// </summary>
        private static void OnCalibrationRenteriaNumberKnown(EventArgs e)
        {
            if (CalibrationRenteriaNumberKnown != null)
                CalibrationRenteriaNumberKnown(null, e);
        }

        /// <summary>
        /// Loads Gain and impedance calibration from a .gpes file
        /// </summary>
        /// <param name="filename">the filepath to the GPES file on disk</param>
        public static Fra2CalibrationStoreObject LoadFromGpesFile(String filename)
        {
            // Uses the en-US culture so numbers in the file always parse with a dot as the decimal
            // separator, for example 1.25, whatever the machine's culture.
            IFormatProvider provider = new System.Globalization.CultureInfo("en-US", false);
            return LoadFromGpesFile(filename, provider);
        }

        /// <summary>
        /// A header line such as [System] must both start with [ and end with ].
        /// </summary>
        private static bool isGroupLine(string line)
        {
            return (line.StartsWith("[") && line.EndsWith("]"));
        }

        /// <summary>
        /// A value line must contain exactly one equals sign; a=b=c splits into three parts and is
        /// ignored, as is a blank line.
        /// </summary>
        private static bool isValueLine(string line)
        {
            return (line.Split('=').Length == 2);
        }

        private static Fra2CalibrationStoreObject LoadFromGpesFile(String filename, IFormatProvider provider)
        {
            // Starts from default gains, one entry per gains element with all factors set to 1, so
            // gains missing from the file keep factor 1.
            Fra2CalibrationStoreObject fft = new Fra2CalibrationStoreObject("FraCalibration");

            // Remove impedance calibration. Will be acqiured by reading the gpes-file.
            fft.ImpedanceCalibrations.Clear();

            // Any failure in here, such as a missing file, a bad number or an overflowing array,
            // makes the whole load return null.
            try
            {
                //first open-file in plaintext
                using (StreamReader sr = new StreamReader(filename))
                {
                    bool done = false;
                    string group = string.Empty,
                           line = string.Empty;
                    //setup local dictionary 
                    Dictionary<string, string> Values = new Dictionary<string, string>();
                    // A group's key=value lines are collected first and only applied when the next
                    // header or the end of file is reached, so each group is processed once, after
                    // all of its lines have been read.
                    while (!done)
                    {
                        line = sr.ReadLine();
                        // A null line means end of file; it still runs the group processing below
                        // so the last group is not lost.
                        if (line == null || isGroupLine(line))
                        {
                            #region Procces previous group

                            //switch past group and process keys/values
                            if (group.StartsWith("LF Gain ID "))
                            {
                                // "LF Gain ID " is 11 characters, so the header "LF Gain ID 3"
                                // yields gain id 3; ids not below GainCalibrations.Count are
                                // ignored.
                                int gainId = Convert.ToInt32(group.Substring(11));
                                if (fft.GainCalibrations.Count > gainId)
                                {
                                    // GainFactors is a struct, so the list element is copied,
                                    // changed and written back; changing the copy alone would not
                                    // affect the list.
                                    GainFactors newGains = fft.GainCalibrations[gainId];
                                    foreach (string key in Values.Keys)
                                    {
                                        if (key == "FRA2 Channel 1")
                                        {
                                            newGains.channel1LowFrequency = Convert.ToDouble(Values[key], provider);
                                        }
                                        else if (key == "FRA2 Channel 2")
                                        {
                                            newGains.channel2LowFrequency = Convert.ToDouble(Values[key], provider);
                                        }
                                    }
                                    fft.GainCalibrations[gainId] = newGains;
                                }
                            }
                            else if (group.StartsWith("HF Gain ID "))
                            {
                                // "HF Gain ID " is also 11 characters, so the same substring
                                // offset gives the id.
                                int gainId = Convert.ToInt32(group.Substring(11));
                                if (fft.GainCalibrations.Count > gainId)
                                {
                                    GainFactors newGains = fft.GainCalibrations[gainId];
                                    foreach (string key in Values.Keys)
                                    {
                                        if (key == "FRA2 Channel 1")
                                        {
                                            newGains.channel1HighFrequency = Convert.ToDouble(Values[key], provider);
                                        }
                                        else if (key == "FRA2 Channel 2")
                                        {
                                            newGains.channel2HighFrequency = Convert.ToDouble(Values[key], provider);
                                        }
                                    }
                                    fft.GainCalibrations[gainId] = newGains;
                                }
                            }
                            else if (group == "System")
                            {
                                foreach (string key in Values.Keys)
                                {
                                    if (key == "Renteria number")
                                    {
                                        fft.RenteriaNumber = Values[key];
                                        // Replace rewrites every occurrence of U3A in the number,
                                        // not only the leading one.
                                        if (fft.RenteriaNumber.StartsWith("U3A"))
                                        {
                                            // replace the renteria number prefix
                                            fft.RenteriaNumber = fft.RenteriaNumber.Replace("U3A", "µ3AUT");
                                        }
                                    }
                                }
                            }
                            else if (group.StartsWith("CalibRegion"))
                            {
                                // Both frequencies start as NaN so that a group lacking BeginFreq
                                // or EndFreq can be detected and skipped below.
                                ImpedanceRegion region = new ImpedanceRegion(double.NaN, double.NaN);
                                int phiCounter = 0;
                                int zCounter = 0;
                                // The counters fill phiList and zList in the order the dictionary
                                // enumerates keys; a seventh phi or Z key overruns the six-element
                                // arrays and the resulting exception makes the whole load return
                                // null.
                                foreach (string key in Values.Keys)
                                {
                                    if (key == "BeginFreq")
                                    {
                                        region.beginFrequency = Convert.ToDouble(Values[key], provider);
                                    }
                                    else if (key == "EndFreq")
                                    {
                                        region.endFrequency = Convert.ToDouble(Values[key], provider);
                                    }
                                    else if (key.EndsWith("phi"))
                                    {
                                        region.phiList[phiCounter++] = Convert.ToDouble(Values[key], provider);
                                    }
                                    else if (key.EndsWith("Z"))
                                    {
                                        region.zList[zCounter++] = Convert.ToDouble(Values[key], provider);
                                    }
                                }
                                //only store if valid (sometimes there are obsolete groups left in the Renteria file...)
                                if (!double.IsNaN(region.beginFrequency) && !double.IsNaN(region.endFrequency))
                                {
                                    fft.ImpedanceCalibrations.Add(region);
                                }
                            }
                            #endregion
                            // The brackets are stripped, so [CalibRegion2] becomes CalibRegion2,
                            // and the values of the previous group are cleared. Lines before the
                            // first header are collected but cleared here without being used.
                            if (line != null)
                            {
                                //prepare for next group...
                                group = line.Substring(1, line.Length - 2);
                                Values.Clear();
                            }
                            else
                            {
                                done = true;
                            }
                        }
                        else if (isValueLine(line))
                        {
                            //add value to local dictionary
                            string[] splittedLine = line.Split('=');
                            // If a key repeats within a group, the first value is kept and later
                            // ones are ignored.
                            if (!Values.ContainsKey(splittedLine[0]))
                            {
                                Values.Add(splittedLine[0], splittedLine[1]);
                            }
                        }
                    }
                }
                return fft;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// This the data, its all what you caneeven you can get out.
        /// </summary>
        public Fra2CalibrationStoreObject Fra2CalibrationStoreObject { get; set; }

        #region methods to calculate the calibration factors and current in real SI units
        /// <summary>
        /// Sets the default calibration factors
        /// </summary>
        private void SetDefaults()
        {
            // Builds the store object with default gains and a single impedance region covering
            // all frequencies.
            this.Fra2CalibrationStoreObject = new Fra2CalibrationStoreObject("Fra2GainCalibration");
            _isUsingDefaults = true;
        }

        /// <summary>
        /// Finds the first entry whose gain field matches and returns one of its four factors,
        /// chosen by channel 1 or 2 and by path; an unknown gain or any other channel throws
        /// ApkException.
        /// </summary>
        public double GetGainFactor(short channel, Fra2.Gain gain, bool highFreqPath)
        {
            // Nullable so that "no matching gain" can be told apart from a found entry.
            GainFactors? value = null;
            foreach (GainFactors gainFactor in Fra2CalibrationStoreObject.GainCalibrations)
            {
                if (gainFactor.gain == gain)
                {
                    value = gainFactor;
                    break;
                }
            }

            if (!value.HasValue)
                throw new ApkException("No calibration for given gain");

            if (channel == 1)
            {
                if (highFreqPath)
                {
                    return value.Value.channel1HighFrequency;
                }
                else
                {
                    return value.Value.channel1LowFrequency;
                }
            }
            else if (channel == 2)
            {
                if (highFreqPath)
                {
                    return value.Value.channel2HighFrequency;
                }
                else
                {
                    return value.Value.channel2LowFrequency;
                }
            }
            else
                    throw new ApkException("Unsupported channel");
        }

        /// <summary>
        /// Regions are half-open, begin inclusive and end exclusive, and the first match in list
        /// order wins: with a region 100 to 10000, frequency 1000 matches but 10000 does not. No
        /// match throws.
        /// </summary>
        public ImpedanceRegion GetImpedanceRegion(double frequency)
        {
            foreach (ImpedanceRegion region in Fra2CalibrationStoreObject.ImpedanceCalibrations)
            {
                if (frequency >= region.beginFrequency && frequency < region.endFrequency)
                {
                    return region;
                }
            }
            throw new ApkException("Unsupported frequency");
        }

        /// <summary>
        /// Locates the entry by the position of gain in the static gains array, not by each entry's
        /// gain field, so it relies on GainCalibrations being in the same order as gains. For
        /// example, Gain_4 is at position 3.
        /// </summary>
        public void SetGainFactor(int channel, Fra2.Gain gain, bool highFreqPath, double factor)
        {
            GainFactors gainFactors = Fra2CalibrationStoreObject.GainCalibrations[0];
            int gainIndex;
            for (gainIndex = 0; gainIndex < gains.Length; gainIndex++)
            {
                if (gains[gainIndex] == gain)
                {
                    gainFactors = Fra2CalibrationStoreObject.GainCalibrations[gainIndex];
                    break;
                }
            }

            if (channel == 1)
            {
                if (highFreqPath)
                {
                    gainFactors.channel1HighFrequency = factor;
                }
                else
                {
                    gainFactors.channel1LowFrequency = factor;
                }
            }
            else if (channel == 2)
            {
                if (highFreqPath)
                {
                    gainFactors.channel2HighFrequency = factor;
                }
                else
                {
                    gainFactors.channel2LowFrequency = factor;
                }
            }
            else
                throw new ArgumentException("SetFactor: Illegal channel value");

            // The struct copy is written back at the same position so the change reaches the list.
            Fra2CalibrationStoreObject.GainCalibrations[gainIndex] = gainFactors;
        }
        #endregion

    }

    /// <summary>
    /// Correction factors for one gain, per channel and per low- or high-frequency path; the
    /// constructor sets all four to 1.
    /// </summary>
    [Serializable]
    public struct GainFactors
    {
        public Fra2.Gain gain;
        public double channel1LowFrequency, channel1HighFrequency;
        public double channel2LowFrequency, channel2HighFrequency;
        public GainFactors(Fra2.Gain fraGain)
        {
            this.gain = fraGain;
            this.channel1LowFrequency = this.channel1HighFrequency = this.channel2LowFrequency = this.channel2HighFrequency = 1;
        }
    }

    /// <summary>
    /// A frequency range with six phi and six Z coefficients; zList starts with a leading 1 and the
    /// rest 0, and phiList starts all zero.
    /// </summary>
    [Serializable]
    public struct ImpedanceRegion
    {
        public ImpedanceRegion(double beginFreq, double endFreq)
        {
            this.beginFrequency = beginFreq;
            this.endFrequency = endFreq;
            this.phiList = new double[6];
            this.zList = new double[] { 1, 0, 0, 0, 0, 0 };
        }
        public double beginFrequency, endFrequency;
        public double[] phiList;
        public double[] zList;
    }

    /// <summary>
    /// Serializable container for the gain factors, the number read from the System group and the
    /// impedance regions.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(GainFactors))]
    [TypeConverter(typeof(LanvaVan.Utils.ComponentModel.ExpandableNullObjectConverter))]
    public class Fra2CalibrationStoreObject
    {
        /// <summary>
        /// The parameterless constructor leaves GainCalibrations null; XmlSerializer uses it and
        /// fills the fields from the XML.
        /// </summary>
        public Fra2CalibrationStoreObject()
        {
        }

        /// <summary>
        /// The string argument is not used; any call to this constructor builds the default
        /// content.
        /// </summary>
        public Fra2CalibrationStoreObject(string dummy)
        {
            GainCalibrations = new List<GainFactors>();
            foreach (Fra2.Gain gain in FraCalibration.gains)
            {
                GainCalibrations.Add(new GainFactors(gain));
            }
            // Field initializers run before the constructor body, so ImpedanceCalibrations already
            // exists here. The MinValue to MaxValue range covers every frequency below MaxValue.
            ImpedanceCalibrations.Add(new ImpedanceRegion(double.MinValue, double.MaxValue));
        }

        public List<GainFactors> GainCalibrations = null;
        public String RenteriaNumber = String.Empty;
        public List<ImpedanceRegion> ImpedanceCalibrations = new List<ImpedanceRegion>();
    }
}
