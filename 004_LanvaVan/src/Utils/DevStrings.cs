/*
 * Shared string constants for property-grid categories, descriptions and parameter names of host
 * classes, for example the Category attribute on HStackBooster's EStackBooster property. Because
 * they are C# constants, their values are copied into the code that uses them, so any change needs
 * those callers rebuilt.
 */
namespace LanvaVan.Utils {
    /// <summary>
    /// Strings used for all Host classes.
    /// </summary>
    public class DevStrings {
        #region Category
        /// <summary>
        /// Category embedded
        /// </summary>
        public const string Category_Embedded = "Embedded";
        /// <summary>
        /// Category misc
        /// </summary>
        public const string Category_Properties = "Properties misc.";
        /// <summary>
        /// Category serialization
        /// </summary>
        public const string Category_Serialization = "Serialization";
        /// <summary>
        /// Separate from Category_Parameters, so that optional parameters appear under their own
        /// grid heading.
        /// </summary>
        public const string Category_ParametersOptional = "Parameters - optional";
        /// <summary>
        /// Category parameters
        /// </summary>
        public const string Category_Parameters = "Parameters";
        /// <summary>
        /// This holds the same text as ParameterName_ElectroChemicalInterface, but the two
        /// constants are independent, so changing one does not change the other.
        /// </summary>
        public const string Category_ElectrChemInterface = "Electrochemical interface";
        public const string Category_ControlComponents = "Control components";

        #endregion

        #region Description
        /// <summary>
        /// Description Handle of embedded objects
        /// </summary>
        public const string Description_EmbeddedObjectHandle = "Handle of the embedded object.";
        #endregion

        #region ParameterNames
        /// <summary>
        /// The parameter names are display labels. Code that finds grid items by label, such as
        /// DevFunctions.FindGridItem, needs these exact strings.
        /// </summary>
        public const string ParameterName_ElectroChemicalInterface = "Electrochemical interface";
        public const string ParameterName_EIControl = "EI control";
        public const string ParameterName_SetpointInput = "Setpoint input";
        public const string ParameterName_SignalBuffer = "Signal buffer";
        public const string ParameterName_Options = "Options";
        public const string ParameterName_PostScanOptions = "PostScanOptions";
        public const string ParameterName_PreScanOptions = "PreScanOptions";
        public const string ParameterName_Sampler = "Signals sampler";
        public const string ParameterName_NrOfDataPointsMeasured = "Number of datapoints (measured)";
        public const string ParameterName_TotalNrOfPointsToMeasure = "Total Number of points to measure";
        /// <summary>
        /// The label states that the interval is given in microseconds.
        /// </summary>
        public const string ParameterName_IntervalTimeInusec ="Interval time in µs";
        #endregion

        /// <summary>
        /// Category configuration properties
        /// </summary>
        public const string Category_ConfigurationProperties = "Configuration";
        /// <summary>
        /// Category value-properties
        /// </summary>
        public const string Category_ValueProperties = "Data/values";
    
        /// <summary>
        /// Property Browsing
        /// </summary>
        public const bool Browsable = false;
    }

}
