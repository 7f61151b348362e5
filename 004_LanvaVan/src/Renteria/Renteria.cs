using System;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections.Generic;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Callback receiving a single value.
	/// </summary>
	public delegate void CallbackFunction(object objValue);

	/// <summary>
	/// Notifies clients that the instrument mode value of a given device has changed
	/// </summary>
	public delegate void CurrentRangeChangeEventHandler(object sender, CurrentRangeChangeEventArgs e);

	/// <summary>
	/// Notify of new data arrived in the data block
	/// </summary>
	public delegate void DataChangeEventHandler(object sender, DataChangeEventArgs e);

	/// <summary>
	/// Notify of a changed parameter.
	/// </summary>
	public delegate void HParameterEventHandler(object sender, DataChangeEventArgs e);

    public interface IPostCreatable
    {
        void PostCreation13();
    }

    public interface IHighSpeedMeasurement
    {
        HAdc750 HighSpeedAdc { get; }
        int CalculatedNrOfPoints { get; }
        byte SoftReg { get; set; }
    }

    internal interface IASnapshot
    {
        void OnSample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot);
    }

	public interface IBasePgstat
	{
		#region Methods to initialize pgstat

		/// <summary>
		/// Initializes the pgstat.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Initializes the pgstat.
		/// </summary>
		void Initialize(LanvaVan.Renteria.RenteriaHardware.SignalModuleProperties p);

		/// <summary>
		/// Initializes the pgstat.
		/// </summary>
		void Initialize(LanvaVan.Renteria.RenteriaHardware.SignalModuleProperties p, Mode mode, Bandwidth bandwidth, LanvaVan.Utils.CurrentRange currentRange, OnOff onoff);

		#endregion

		#region Properties

		#region Static Readonly
		/// <summary>
		/// Indicates whether the pgstat is initialized.
		/// </summary>
		[Category("XExpert")]
		[Description("Indicates whether the pgstat is initialized")]
		bool IsInitialized { get; }

		/// <summary>
		/// Returns the type of the pgstat
		/// </summary>
		[Category("XExpert")]
		[Description("Retreive the type basestat")]
		RenteriaModule TypeBaseStat { get; }


		/// <summary>
		/// Returns the handle of the basestat, helpfull for debugging.
		/// </summary>
		[Category("Embedded")]
		[Browsable(false)]
		[Description("Handle of the embedded object.")]
		int Handle { get; }

		/// <summary>
		/// Increments the reference count.
		/// </summary>
		int AddRef();

		/// <summary>
		/// Decrements the reference count.
		/// </summary>
		int Release();

		#endregion

		#region CellOn

		/// <summary>
		/// Gets or sets if the cell is to be switched on (true)
		/// </summary>
		[Category("Basic settings")]
		[Description("Get set cell on or off using a bool")]
		bool CellOn { get; set; }

		/// <summary>
		/// Triggered if the CellOnOff changes
		/// </summary>
		event OnOffChangeEventHandler CellOnOffChanged;

		/// <summary>
		/// Get or sets if the cell is to be switched on (OnOff.On)
		/// </summary>
		[Category("Basic settings")]
		[Description("Get set cell on or off using the OnOff enumeration")]
		OnOff CellOnOff { get; set; }
		#endregion

		#region Mode
		/// <summary>
		/// Retreive the pgstat's mode, Potentiostatic or Galvanostatic.
		/// </summary>
		[Category("Basic settings")]
		[Description("Potentiostatic or galvanostatic operating mode of the pgstat")]
		Mode Mode { get; set; }
		/// <summary>
		/// Chadnges the PGSTATs mode. (requested by EGSTAT)
		/// </summary>
		event LanvaVan.Utils.ValueChangeEventHandler ModeChanged;
		#endregion

		#region Bandwidth
		/// <summary>
		/// Retreive the pgstat's Bandwidth, UltraHigh, high, high stability.
		/// </summary>
		[Category("Basic settings")]
		[Description("Bandwidth-range of the pgstat")]
		Bandwidth Bandwidth { get; set; }

		/// <summary>
		/// Changes the PGSTATs bandwidth.
		/// </summary>
		event LanvaVan.Utils.ValueChangeEventHandler BandwidthChanged;
		#endregion

		#region CurrentRange
		/// <summary>
		/// Retreive the pgstat's Current Range
		/// </summary>
		[Category("Basic settings")]
		[Description("Current-range of the pgstat")]
		LanvaVan.Utils.CurrentRange CurrentRange { get; set; }

		/// <summary>
		/// Changes the PGSTATs current range.
		/// </summary>
		event CurrentRangeChangeEventHandler CurrentRangeChanged;

		/// <summary>
		/// Write the current range and whether the range is on or off.
		/// </summary>
		/// <param name="cr">The current range.</param>
		/// <param name="on">Whether the range is on.</param>
		void WriteCurrentRangeOn(LanvaVan.Utils.CurrentRange cr, bool on);
		#endregion

		#region FeedBackRelayClosed
		/// <summary>
		/// Retreive / switch the feedback relay (supported by PGSTATs of TVM/POLA design)
		/// </summary>
		[Category("XExpert")]
		[Description("Switches the feedback relay (if enabled) of the pgstat")]
		bool FeedBackRelayClosed { get; set; }
		#endregion

		#region RelayClosed
		/// <summary>
		/// Retreive/Switch the cell relay (supported by PGSTATs)
		/// </summary>
		[Category("XExpert")]
		[Description("Switches the cell relay (if enabled) of the pgstat")]
		bool CellRelayClosed { get; set; }

		#endregion

		#region different status
		/// <summary>
		/// Cell status of the Pgstat (polling value)
		/// </summary>
		[Category("Readings")]
		[Description("Read the cell status, uses the OnOff enumeration")]
		OnOff CellStatusOnOff { get; }

		/// <summary>
		/// Cell status of the Pgstat (polling value), helper function
		/// </summary>
		[Category("Readings")]
		[Description("Read the cell status, uses a boolean")]
		bool CellStatusOn { get; }

		/// <summary>
		/// Event to be raised when Cell status has changed
		/// </summary>
		event OnOffChangeEventHandler CellStatusChanged;

		/// <summary>
		/// Get the current overload status
		/// </summary>
		[Category("Readings")]
		[Description("Read the CurrentOverload status, uses the OnOff enumeration")]
		OnOff CurrentOverloadOnOff { get; }

		/// <summary>
		/// Current overload status of the Pgstat (polling value), helper function
		/// </summary>
		[Category("Readings")]
		[Description("Read the CurrentOverload status, uses a boolean")]
		bool CurrentOverloadOn { get; }

		/// <summary>
		/// Event to be raised when CurrentOverload status has changed
		/// </summary>
		event OnOffChangeEventHandler CurrentOverloadChanged;

		#endregion

		#endregion
	}

	/// <summary>
	/// An interface to expose a generic getvalue an setvalue functionality.
	/// </summary>
	public interface IGetSetValueDescriptor
	{
		GetSetValueDescriptor GetGetSetValueDescriptor();
	}

	public interface ILocalSamplerSupport
	{
		HEISampler Sampler
		{
			get;
			set;
		}

		void SetSampler(HEISampler sampler);

		bool IsGlobalSampler
		{
			get;
			set;
		}
	}

	public interface IOptionSupport
	{
		HOption Options
		{
			get;
			set;
		}

		HOption  PreScanOptions
		{
			get ;
			set ;
		}

		HOption  PostScanOptions
		{
			get ;
			set ;
		}


		bool IsPreScanOptionSupported
		{
			get ;
		}
		bool IsPostScanOptionSupported
		{
			get ;
		}

		void SetOption(HOption option);

		void SetPreScanOption(HOption option);

		void SetPostScanOption(HOption option);

		bool IsGlobalOption
		{
			get;
			set;
		}
	}

	[Serializable]
	public enum RenteriaModule
	{
		/// <summary>
		/// Values follow declaration order except for the explicit 25 and 43, so inserting a member
		/// shifts every later value.
		/// </summary>
		PGSTAT10 = 0,
		PGSTAT12,
		PGSTAT20,
		PGSTAT30,
		PGSTAT100,
		PGSTAT797,
		PSTAT10,
		PGSTAT_MP,
		DAC164,
		ADC164,
		ADC750,
		FRA2,
		SCANGEN,
		SCAN250,
		DAC_MP,
		ADC_MP,
		ECD,
		BOOSTER10A,
		BOOSTER20A,
		µRenteria_II,
		µRenteria_III,
		DIO24,
		DIO48,
		EQCM,
		/// <summary>
		/// 25 leaves 24 unused. EQCM is 23.
		/// </summary>
		BIPOT_ARRAY = 25,
		ADC10M,
		External,
		Error,
		BA,
		pX1000,
		PGSTAT302N,
		PGSTAT101,
		IA,
		DacSystat,
		PGSTAT128N,
		PGSTAT302,
		Ecn,
		DioSystat,
		Mux,
		pX,
		/// <summary>
		/// 43 leaves 41 and 42 unused. pX is 40, and RENTERIA_IMP is 60.
		/// </summary>
		IME663 = 43,
		IME303 ,
		PGSTAT204,
		ADC750r4,
		F20,
		I20,
		PowerPStat, 
		M101,
		PGSTAT302F,
		PGSTAT100N,
		CBA,
		IASimulator,
		PGSTAT30_9,
		PGSTAT100_9,
		External_ADC3_DAC3,
        M204,
        DacECI10M,
		RENTERIA_IMP,
		/// <summary>PGSTAT128 main module (61); high-speed limit as PGSTAT128N</summary>
		PGSTAT128,
		/// <summary>extended DAC164 module (62); counted as a DAC by the control editor</summary>
		Dac164Extended,
		/// <summary>DAC unit module (63); counted as a DAC by the control editor</summary>
		RenteriaDAC_UNIT,
		/// <summary>MSAC interface module (64); counted as a DAC by the control editor</summary>
		RenteriaMSAC_INTERFACE,
		/// <summary>main module (65) with its own current-interrupt delay</summary>
		GAMRY_SOLUTIONS,
		/// <summary>hybrid main module (66) with its own current-interrupt delay</summary>
		HYBRID,
	}

	[TypeConverter(typeof(BandwidthTypeConverter))]
    [ComVisible(true)]
	public enum Bandwidth
	{
		/// <summary>
		/// High_Speed is 1 here but 2 in BandwidthMP, so the two enums cannot be converted by
		/// value.
		/// </summary>
		UltraHigh_Speed,
		High_Speed,
		High_Stability,
	}

	public enum BandwidthMP
	{
		Low_Speed,
		Normal_Speed,
		High_Speed,
	}

	[TypeConverter(typeof(BAModeTypeConverter))]
	public enum BAMode
	{
		Bipot,
		Array,
	}

	[Serializable]
	[TypeConverter(typeof(BAEnableTypeConverter))]
	public enum BAEnable
	{
		/// <summary>
		/// Enable is 0, so a default-initialized BAEnable reads as Enable.
		/// </summary>
		Enable,
		Disable,
	}

	/// <summary>Defines the types of error that can occur at boot-time
	/// (i.e. when the USB cable is plugged in whilst the Renteria application
	/// is already loaded on the PC).
	/// </summary>
	public enum BootError
	{
		/// <summary>No error</summary>
		NO_ERROR = 0,
		/// <summary>Firmware binary file does not exist</summary>
		FILE_NOT_EXIST,
		/// <summary>Windows system processor path does not exist</summary>
		SYSTEM_PATH_NOT_EXIST,
		/// <summary>Applicatio initialiszation failed</summary>
		INITIALISATION_FAIL
	}

	/// <summary>
	/// Based on uint so that the 0x8... codes fit. Negative int codes reach them through a cast via
	/// uint, e.g. -2147160063 is 0x8004F001.
	/// </summary>
	public enum EmbRetVal : uint
	{
		/// <summary>
		/// This value shouldn't be returned when reading the errorcode. They indicate a bug.
		/// </summary>
		E_DEFAULT_INIT = 0xffffffff, //!< This value shouldn't be returned when reading the errorcode. They indicate a bug.
        S_OK           = 0x00000000, //!< Success 
		E_ERROR          = 0x00000001, //!< Some unspecified error. Avoid this one.
		E_NOTIMPL        = 0x8004F001, //!< Not implemented
		E_OUTOFMEMORY    = 0x8004F002, //!< Memory problem of the embedded device
		E_INVALIDARG     = 0x8004F003, //!< Invalid arg
		E_NOINTERFACE    = 0x8004F004, //!< An attempt in a command group to find an object instance that is not created.
		E_POINTER        = 0x8004F005, //!< Pointer error
		E_HANDLE         = 0x8004F006, //!< Not used currently
		E_ABORT          = 0x8004F007, //!< Timer expired 
		E_FAIL           = 0x8004F008, //!< Embedded addresses are out of range (not within host memory)
		E_ACCESSDENIED   = 0x8004F009, //!< Not used currently
		E_PENDING        = 0x8004F00A, //!< Second attempt in shared memory
		E_INVALIDINTERFACE=0x8004F00B, //!< An attempt in a command group to find an index of a type that is not defined (and created)
		E_INDEXOUTOFBOUNDS=0x8004F00C, //!< % error. Should not occur
        E_TIMEOUT        = 0x8004F00D, //!< Not used currently
		E_NOT_SUPPORTED = 0x80004021, //!< Used during module check when adding modules through GPES
		E_FLUSH_FUNCTIONBLOCK     = 0x800703E3,//!< Time-out occured. Happens when app is busy with r/w shared memory (symptom: feedbackrelay on cell on/off)
		E_SETPOINTOUTOFRANGE = 0x80004022, //!< When the setpoint is larger than can be forwarded in the file tranciever.
		E_ATSSELECTION_FAILED = 0x80004023, //!< Off scale error: E-range is not suitable. FI20: increase scale step.
		E_STATUS_DENIES_ACCESS = 0x80004025, //!< The accessed filesystem is busy with reading and/or writing another file.
		E_MODULE_OFFLINE = 0x80004026, //<! Module offline or used by another user.
		E_BUSY = 0x800700AA, //<! Embedded application is busy
        E_ABORT_TIMER = 0x80004024 //<! Embedded has abrted a measurement due to a timer being expired.
	}

	public enum EI_Property
	{
		Potential,

		PotentialdivX,

		AC_Potential,

		Current,

		AC_Current,

		Q_Meas,

		UserDefined1,

		UserDefined2,

		UserDefined3,

		UserDefined4,

		UserDefined5,

		UserDefined6,

		/// <summary>
		/// 16 leaves 12 to 15 unused after UserDefined6 (11). The following members are 17, 18 and
		/// 19.
		/// </summary>
		RawSetpoint_E_Static = 16,

		RawSetpoint_E_Dynamic,

		RawSetpoint_E_AC,

		RawSetpoint_E_DSG,

		/// <summary>
		/// 22 leaves 20 and 21 unused. Time, CalcSetpoint and Unknown follow as 23, 24 and 25.
		/// </summary>
		CalcCharge = 22,

		Time,

		CalcSetpoint,

		Unknown,
	}


	/// <summary>
	/// The different types of EParameter types
	/// </summary>
	public enum EParameterType
	{
		/// <summary>
		/// A type of type long (Int32)
		/// </summary>
		LongParameter = 1,


		/// <summary>
		/// A type of type double
		/// </summary>
		DoubleParameter,


		/// <summary>
		/// A type of type string
		/// </summary>
		StringParameter,

		/// <summary>
		/// A type of type linear array
		/// </summary>
		LinearParameter,

		/// <summary>
		/// A type of type circular array
		/// </summary>
		CircularParameter,
	}

	public enum DioType
	{
		/// <summary>
		/// Starts at 1, so the default value 0 matches no member.
		/// </summary>
		Dio24 = 1,

		Dio48,

		DioSystat,
	}

	[TypeConverter(typeof(DioPortsTypeConverter))]
	public enum DioPorts : byte
	{
		/// <summary>
		/// Starts at 1. The upper and lower halves of port C have their own codes, 4 and 5,
		/// separate from Port_C.
		/// </summary>
		Port_A = 0x1,

		Port_B = 0x2,

		Port_C = 0x3,

		Port_C_Upper = 0x4,

		Port_C_Lower = 0x5,
    }

	/// <summary>
	/// The dioGroup.
	/// </summary>
	public enum DioGroup : byte
	{
		/// <summary>
		/// There is no 0 member, so default(DioGroup) names no group.
		/// </summary>
		P1 = 0x1,// Index when SystatDio group P1 is selected.
		P2 = 0x2,	// Index when SystatDio group P2 is selected.
		P3 = 0x3	// Index when SystatDio group P3 is selected.
	}

	/// <summary>
	/// The Dio port direction.
	/// </summary>
	public enum DioPortDirection : byte
	{
		/// <summary>
		/// There is no 0 member, so default(DioPortDirection) is neither direction.
		/// </summary>
		Input = 0x1,
		Output = 0x2
	}

	public enum ActiveEI
	{
		PrimaryEI = 0,

		SecondaryEI,

		/// <summary>
		/// -1 and 2 lie outside the index range 0..1 of PrimaryEI and SecondaryEI. MaxCountEI
		/// equals the number of those two.
		/// </summary>
		AllEI = -1,

		MaxCountEI = 2,

	}

	public enum AdcModeIA : byte
	{
		Stop = 0,
		Run = 1
	}

	public enum AdcGetModeIA : byte
	{
		/// <summary>
		/// Finished (2) can only be read back. AdcModeIA has no value for it.
		/// </summary>
		Stop = 0,
		Run = 1,
		Finished = 2
	}

	public enum ADCGain
	{
		/// <summary>
		/// The gain sits in the top two bits. Shifting right by 6 gives 0 to 3, e.g. 0x80 &gt;&gt;
		/// 6 = 2 for x100.
		/// </summary>
		Gain_1 = 0x00, // nxn11111->0-> x1 low

		Gain_10 = 0x40, // nxn11111->1-> 10

		Gain_100 = 0x80, // nxn11111->2 -> 100

		Gain_1000 = 0xC0,// nxnggggg is left alone where gggggg-> 11------> x 1000
	}

	public enum BoudaryStategy
	{
		Ignore = 0,

		Truncate,

		NoCorrection,
	}

	public struct FIAElapsedTime
	{
		public enum TimeType
		{
			None = 0,

			SteadyState,

			Acquisition,
		}

		public FIAElapsedTime.TimeType Type;

		public double Elapsed;

		public double Estimated;
	}

	[TypeConverter(typeof(FI20ModeTypeConverter))]
	public enum FI20Mode
	{
		ModeFI20_Off = 0,

		ModeFI20_On = 1,
	}

	public enum IFXXX_CTRL0_BITS
	{
		/// <summary>
		/// The MB values share bits 2 and 3, and 1MB is the all-clear value, so test them with the
		/// mask 0x0C rather than single bits. RESET is bit 1, and COM0 to COM3 are bits 4 to 7.
		/// </summary>
		IFXXX_CTRL_1MB = 0x00,
		IFXXX_CTRL_RESET = 0x02,
		IFXXX_CTRL_2MB = 0x04,
		IFXXX_CTRL_4MB = 0x08,
		IFXXX_CTRL_8MB = 0x0C,
		IFXXX_CTRL_COM0 = 0x10,
		IFXXX_CTRL_COM1 = 0x20,
		IFXXX_CTRL_COM2 = 0x40,
		IFXXX_CTRL_COM3 = 0x80
	}

	/// <summary>
	/// Byte offsets of the entries in the AST entry table.
	/// </summary>
	public enum ASTEntryTable
	{
		/// <summary>
		/// Byte offsets of 4-byte slots. FunctionCallLayer reads each as a 32-bit int at table base
		/// plus offset, e.g. the function block address at base + 8.
		/// </summary>
		AppStatus = 0,

		ErrorCode = 4,

		FunctionBlockAddress = 8,

		MaxBytes = 12,

		TriggerAddress = 16,

		GfhHandle = 20,
	}

	public enum ASTStatus
	{
		/// <summary>
		/// FunctionCallLayer compares the device's status word with OK during boot. Any other
		/// value, including these, keeps it waiting until the timeout.
		/// </summary>
		Error = 0,

		Busy = 1,

		Initializing = -470471831,

		OK = -945746044,
	}

	public enum HParameterType
	{
		ObjectKey = 0,

		String = 1,

		Double = 2,

		Long = 3,

		Setpoint = 4,

		LinearWordBuffer = 5,

		LinearCR_SampleBuffer = 6,
	}

    public interface IPrePostConditions : ISimulatable
    {
        [DisplayName("Pre Renteria control")]
        List<GetSetValue> PreGetSetValues { get; set; }
        [DisplayName("Post Renteria control")]
        List<GetSetValue> PostGetSetValues { get; set; }
    }

    public interface IGetSetParameter
    {
        EParameter GetParameter(int index);

        void SetParameter(int index, EParameter ep);

        bool HasParameter(int index);
    }

    public interface IBuffer
    {
         System.Collections.IList GetValues(int startIndex, ref int count) ;

        /// <summary>
        /// Retrieves an individual element from the buffer
        /// </summary>
        /// <param name="index">The index of the element.</param>
        /// <returns>The element.</returns>
        object GetValue(int index);

        int SetValues(Array srcArray, int startIndex, int nrElements);

        void SetValue(object  value, int index) ;


         IList GetValuesAsSequentialArray() ;

        int ElementsAvailable
        { get;}


        void TrimBuffer(int  elements);
        void TrimBuffer() ;
    }

    public interface IPrepareWithFcl
    {
        void SetFcl(FunctionCallLayer fcl);
    }
}
