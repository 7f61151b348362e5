/*
 * Wraps an embedded power potentiostat module behind typed properties that a property grid can
 * show and edit. Each property maps one ValueId onto the inherited GetValue or SetValue call and
 * casts the returned value to a bool, a byte-backed enum, a ushort, an int or a double. Beyond the
 * caching switch and the latched flag fields, no device state is kept here. The constructor
 * registers the group and function ids and creates the embedded object before any property can be
 * used, and ReleaseEmbeddedObjects frees that object with a get request. The Flag_ getters share
 * _cachedMode and one field per flag, so a fault seen once stays visible until ResetFlags clears
 * the fields or caching is switched off.
 */
using System;
using System.ComponentModel;
using LanvaVan.Utils.ComponentModel;
using System.Drawing.Design;
namespace LanvaVan.Renteria
{
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
public class EPowerPStat : ERenteriaModuleBase
{
	/// <summary>
	/// Category names group the properties in a property grid. Several properties share each name,
	/// so renaming a constant moves all of them together.
	/// </summary>
	private const string BRIDGE = "Bridge control";
	private const string IO = "Input-output";
	private const string PSUMODE = "Modi and psu related";
	private const string SPECIAL = "Special and Illumination";
	private const string STATUS = "Status";
	private const string FLAGS = "Flags";
	private const string TEST = "Test";
	private const string DAC = "Dac value";

	#region Enumeration definitions
	/// <summary>
	/// Identifiers sent with every GetValue and SetValue call. The embedded object picks the value
	/// to read or write by this number, so the explicit numbers must stay as they are. The ranges
	/// are not contiguous: 1 to 7, 10 to 53, 60 to 69 and 200 to 202.
	/// </summary>
	[Serializable]
	public enum ValueId
	{
		EPowerPStat_GetRelease=1,
		EPowerPStat_GetSetDioHandle=2,
		EPowerPStat_GetSetDioGroup=3,
		EPowerPStat_GetPowerPStatOnLine=4,
		EPowerPStat_GetSetUsSettleTimeCellRelay1=5,
		EPowerPStat_GetSetUsSettleTimeCellRelay2=6,
		EPowerPStat_GetSetUsSettleTimeFBRelay=7,
		/// <summary>
		/// Ids 200 and 201 are read by PointerToMyGetValueMethod and PointerToMySetValueMethod.
		/// </summary>
		EPowerPStat_GetFunctionPointerGetValue=200,
		EPowerPStat_GetFunctionPointerSetValue=201,
		EPowerPStat_SetDumpData=202,
		EPowerPStat_GetSet_TO_DAC2=10,
		EPowerPStat_GetSet_TO_DSG1=11,
		EPowerPStat_GetSet_TO_DSG10=12,
		EPowerPStat_GetSet_EXTIN10=13,
		EPowerPStat_GetSet_EXTIN1=14,
		/// <summary>
		/// Travels as a byte and is cast to PowerPStatMode by the Mode property.
		/// </summary>
		EPowerPStat_GetSet_MODE=15,
		EPowerPStat_GetSet_CURRENTRANGE=16,
		EPowerPStat_GetSet_EN_PSU=17,
		EPowerPStat_GetSet_ADD_PSU=18,
		EPowerPStat_GetSet_POS_NEG=19,
		EPowerPStat_GetSet_EN_OUTPUT=20,
		EPowerPStat_GetSet_EN_CELLRELAY=21,
		EPowerPStat_GetSet_EN_BYPASS=22,
		EPowerPStat_GetSet_EN_FEEDBACK=23,
		EPowerPStat_GetSet_EN_IRCOMP=24,
		EPowerPStat_GetSet_EN_TESTMODE=25,
		EPowerPStat_GetSet_EN_SW1=26,
		EPowerPStat_GetSet_EN_SW2=27,
		EPowerPStat_GetSet_EN_SW3=28,
		EPowerPStat_GetSet_EN_SW4=29,
		EPowerPStat_GetSet_EN_SW5=30,
		EPowerPStat_GetSet_EN_SW6=31,
		EPowerPStat_GetSet_EN_SW7=32,
		EPowerPStat_GetSet_EN_SW8=33,
		EPowerPStat_GetSet_EN_SW9=34,
		EPowerPStat_GetSet_EN_SW10=35,
		EPowerPStat_GetSet_SHORTBRIDGEUPPER=36,
		EPowerPStat_GetSet_EN_CETOCELL=37,
		EPowerPStat_GetSet_FORCE_SYSOK=38,
		EPowerPStat_GetSet_ILLUMINATION=39,
		EPowerPStat_Get_PSU_FAULT=40,
		EPowerPStat_Get_CABINET_TOVL=41,
		EPowerPStat_Get_HEATS_TOVL=42,
		EPowerPStat_Get_AUTOLAB_OFF=43,
		EPowerPStat_Get_PDIS_OVL=44,
		EPowerPStat_Get_LOOP_ERROR=45,
		EPowerPStat_Get_CE_OVER_WE=46,
		EPowerPStat_Get_CELL_VLOW=47,
		EPowerPStat_Get_INTOUT_POS=48,
		EPowerPStat_Get_CELL_SW_PRESSED=49,
		EPowerPStat_Get_I_LEAK_DETECTED=50,
		EPowerPStat_Get_CELL_VOVL=51,
		EPowerPStat_Get_PWRP_ID=52,
		EPowerPStat_GetSet_ATS_SELECT=53,
		/// <summary>
		/// Carries a double, unlike the bool and byte ids around it; IRCompDac reads it with
		/// dblVal.
		/// </summary>
		EPowerPStat_GetSet_IRCOMP_VALUE=60,
		EPowerPStat_ADD_BAL_1=61,
		EPowerPStat_ADD_BAL_2=62,
		EPowerPStat_ADD_BAL_3=63,
		EPowerPStat_RES_SYS_ERR=64,
		EPowerPStat_FL_REG_POL_ERR=65,
		EPowerPStat_FL_CR_SETP_ERR=66,
		EPowerPStat_FL_CELL_INV_ERR=67,
		EPowerPStat_FL_CELL_IOVL=68,
		EPowerPStat_FL_CRITICAL_ERR=69
	}


	/// <summary>
	/// Byte-backed, so the value travels as the single byte that Mode reads with byteVal and writes
	/// with a byte cast. EPowerPStat_MODE_NO (4) is the property's grid default.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(PowerPStatModeTypeConverter))]
	public enum PowerPStatMode : byte
	{
		EPowerPStat_MODE_CV = 0,
		EPowerPStat_MODE_CP = 1,
		EPowerPStat_MODE_CR = 2,
		EPowerPStat_MODE_CC = 3,
		EPowerPStat_MODE_NO = 4,
	}

	/// <summary>
	/// Byte-backed like PowerPStatMode and used by CR, whose grid default is EPowerPStat_CR_NO (3).
	/// </summary>
	[TypeConverter(typeof(PowerPStatCRTypeConverter))]
	public enum PowerPStatCR : byte
	{
		EPowerPStat_CR_500mA = 0,
		EPowerPStat_CR_5A = 1,
		EPowerPStat_CR_50A = 2,
		EPowerPStat_CR_NO = 3,
	}

	/// <summary>
	/// Values are implicit, 0 to 3 in declaration order, so inserting a member would shift every
	/// later byte that Lamp sends.
	/// </summary>
	[TypeConverter(typeof(PowerPStatLampTypeConverter))]
	public enum PowerPStatLamp : byte
	{
		EPowerPStat_ILLU_SW_ILL_OFF,
		EPowerPStat_ILLU_SW_ILL_ON,
		EPowerPStat_ILLU_SW_ILL_BLINK1,
		EPowerPStat_ILLU_SW_ILL_BLINK2
	}
	
	/// <summary>
	/// Members take implicit values 0 to 17: EEPROM 0, OCPREF_DAC 1, IRCOMP_DAC 2, TRIMDAC0 3,
	/// DIGIPOT0 to DIGIPOT12 4 to 16, and DESELECT_ATS 17. Reordering members changes these
	/// numbers.
	/// </summary>
	[TypeConverter (typeof (ExpandableObjectConverter))]
	public enum PowerPStatATS : byte
	{
		EPowerPStat_SEL_EEPROM,
		EPowerPStat_SEL_OCPREF_DAC,
		EPowerPStat_SEL_IRCOMP_DAC,
		EPowerPStat_SEL_TRIMDAC0,
		EPowerPStat_SEL_DIGIPOT0,
		EPowerPStat_SEL_DIGIPOT1,
		EPowerPStat_SEL_DIGIPOT2,
		EPowerPStat_SEL_DIGIPOT3,
		EPowerPStat_SEL_DIGIPOT4,
		EPowerPStat_SEL_DIGIPOT5,
		EPowerPStat_SEL_DIGIPOT6,
		EPowerPStat_SEL_DIGIPOT7,
		EPowerPStat_SEL_DIGIPOT8,
		EPowerPStat_SEL_DIGIPOT9,
		EPowerPStat_SEL_DIGIPOT10,
		EPowerPStat_SEL_DIGIPOT11,
		EPowerPStat_SEL_DIGIPOT12,
		EPowerPStat_DESELECT_ATS
	}
	#endregion

	#region Construction

	/// <summary>
	/// Internal, so instances are created only inside this assembly.
	/// </summary>
	internal EPowerPStat(LanvaVan.Renteria.Apk.FunctionCallLayer fcl): base(fcl)
	{
		// Registers the group id and the function ids for setting and getting values. This happens
		// before the Create call on the next line.
		InitializeIndices(FGH.EPowerPStat.GroupId,FGH.EPowerPStat.FunctionId.SetValue,FGH.EPowerPStat.FunctionId.GetValue);
		// Creates the embedded object and keeps its handle in the inherited _handle field.
		_handle=CreateEmbeddedObject(FGH.EPowerPStat.FunctionId.Create);
	}

	/// <summary>
	/// Frees the embedded object by reading the release id; the value that comes back is discarded.
	/// </summary>
	protected override void ReleaseEmbeddedObjects()
	{
		GetValue((int)ValueId.EPowerPStat_GetRelease);
	}
	#endregion

	/// <summary>
	/// Shared by every Flag_ getter. When true, a latched flag is returned without reading the
	/// device again; when false, each getter reads the device on every call. Starts true.
	/// </summary>
	bool _cachedMode = true;
	/// <summary>
	/// Returns the previous setting so a caller can switch caching off for a section and restore it
	/// afterwards, e.g. bool old = SetDestructiveFlagsCacheMode(false); ...
	/// SetDestructiveFlagsCacheMode(old). The latched fields are left untouched, so after switching
	/// back each flag keeps whatever its last read stored.
	/// </summary>
	public bool SetDestructiveFlagsCacheMode(bool cachedMode)
	{
		bool prevValue = _cachedMode;
		_cachedMode = cachedMode;
		return prevValue;
	}

	/// <summary>
	/// Returns the int that the embedded object gives back for id 200.
	/// </summary>
	public override int PointerToMyGetValueMethod
	{
		get{return GetValue((int)ValueId.EPowerPStat_GetFunctionPointerGetValue).intVal;}
	}

	/// <summary>
	/// Counterpart of the getter above, using id 201.
	/// </summary>
	public override int PointerToMySetValueMethod
	{
		get{return GetValue((int)ValueId.EPowerPStat_GetFunctionPointerSetValue).intVal;}
	}

	#region IValueStore Members (public; 'exposed' by the class)

	#region not part of user interface

	/// <summary>
	/// Properties in this region have no Category attribute and are read from the device on every
	/// access. Only the three settle times can be written.
	/// </summary>
	public int DioHandle 
	{
		get{return GetValue((int)ValueId.EPowerPStat_GetSetDioHandle).IntValue;}
	}

	/// <summary>
	/// The byte from the device is cast straight to DioGroup without a range check.
	/// </summary>
	public DioGroup DioGroup
	{
		get{return (DioGroup)GetValue((int)ValueId.EPowerPStat_GetSetDioGroup).ByteValue;}
	}

	/// <summary>
	/// DefaultValue only marks false as the default in a property grid. It does not set the value,
	/// which always comes from the device.
	/// </summary>
	[DefaultValue(false)]
	public bool PowerPStatOnLine
	{
		get{return GetValue((int)ValueId.EPowerPStat_GetPowerPStatOnLine).BooleanValue;}
	}

	/// <summary>
	/// Each settle time is a ushort, so values range from 0 to 65535. They are read with wordVal.
	/// </summary>
	public ushort UsSettleTimeCellRelay1
	{
		get
	{
		return GetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeCellRelay1).wordVal;
		}
		set
	{
		// The setter wraps the ushort in an EmbValue before sending, as the other two settle-time
		// setters also do.
		SetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeCellRelay1, new EmbValue (value));
		}
	}

	public ushort UsSettleTimeCellRelay2
	{
		get
		{
			return GetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeCellRelay2).wordVal;
		}
		set
		{
			SetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeCellRelay2, new EmbValue (value));
		}
	}

	public ushort UsSettleTimeFBRelay
	{
		get
		{
			return GetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeFBRelay).wordVal;
		}
		set
		{
			SetValue((int) ValueId.EPowerPStat_GetSetUsSettleTimeFBRelay, new EmbValue (value));
		}
	}

	#endregion not part of user interface

	#region Dac value
	
	/// <summary>
	/// The G4 format limits the display to four significant digits, e.g. 0.123456 shows as 0.1235
	/// and 12345.6 as 1.235E+04. The full double is still what gets read and sent.
	/// </summary>
	[Category (DAC)]
	[TypeConverter (typeof(FormattedStringTypeConverter<double>))]
	[FormattedString("{0:G4}")]
	public double IRCompDac
	{
		get
		{
			return GetValue((int) ValueId.EPowerPStat_GetSet_IRCOMP_VALUE).dblVal;
		}
		set
		{
			SetValue((int) ValueId.EPowerPStat_GetSet_IRCOMP_VALUE, new EmbValue (value));
		}
	}
	#endregion
	
	
	#region Modi and psu related
	
	
	
	/// <summary>
	/// Mode, Lamp and CR send the enum as a byte. The getter casts the device byte back without
	/// checking it against the defined members, so an unexpected byte comes through as an undefined
	/// enum value.
	/// </summary>
	[Category(PSUMODE)]
	[DefaultValue(PowerPStatMode.EPowerPStat_MODE_NO)]
	public PowerPStatMode Mode
	{
		get{return (PowerPStatMode)GetValue((int) ValueId.EPowerPStat_GetSet_MODE).byteVal;}
		// The explicit byte cast matches the byte-backed enum, so the device receives one byte.
		set{SetValue((int) ValueId.EPowerPStat_GetSet_MODE,(byte)value);}
	}
	
	/// <summary>
	/// Uses the same byte round trip as Mode, with PowerPStatLamp values 0 to 3.
	/// </summary>
	[Category(SPECIAL)]
	[DefaultValue(PowerPStatLamp.EPowerPStat_ILLU_SW_ILL_OFF)]
	public PowerPStatLamp Lamp
	{
		get
		{
			return (PowerPStatLamp)GetValue((int) ValueId.EPowerPStat_GetSet_ILLUMINATION).byteVal;
		}
		set
		{
			SetValue((int) ValueId.EPowerPStat_GetSet_ILLUMINATION,(byte)value);
		}
	}
	

	/// <summary>
	/// A byte-backed round trip like Mode, using PowerPStatCR values 0 to 3.
	/// </summary>
	[Category(PSUMODE)]
	[DefaultValue(PowerPStatCR.EPowerPStat_CR_NO)]
	public PowerPStatCR CR
	{
		get{return (PowerPStatCR)GetValue((int) ValueId.EPowerPStat_GetSet_CURRENTRANGE).byteVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_CURRENTRANGE,(byte)value);}
	}

	/// <summary>
	/// Each bool switch below reads with boolVal and writes the bool directly. No copy is kept
	/// here, so every get is a fresh device read.
	/// </summary>
	[Category(IO)]
	[DefaultValue(true)]
	public bool Enable_TO_DAC2_input
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_TO_DAC2).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_TO_DAC2,value);}
	}

	[Category(IO)]
	[DefaultValue(false)]
	public bool Enable_TO_DSG_1_input
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_TO_DSG1).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_TO_DSG1,value);}
	}

	[Category(IO)]
	[DefaultValue(false)]
	public bool Enable_TO_DSG_10_input
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_TO_DSG10).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_TO_DSG10,value);}
	}

	[Category(IO)]
	[DefaultValue(false)]
	public bool Enable_EXTIN10_input
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EXTIN10).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EXTIN10,value);}
	}

	[Category(IO)]
	[DefaultValue(false)]
	public bool Enable_EXTIN1_input
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EXTIN1).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EXTIN1,value);}
	}

	[Category(PSUMODE)]
	[DefaultValue(false)]
	public bool Enable_PPsu
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_PSU).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_PSU,value);}
	}

	[Category(PSUMODE)]
	[DefaultValue(false)]
	public bool PSU_NOPSU
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_ADD_PSU).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_ADD_PSU,value);}
	}

	/// <summary>
	/// This is the only bool switch with a setter that has no DefaultValue attribute.
	/// </summary>
	[Category(BRIDGE)]
	public bool Bridge_POS_NEG
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_POS_NEG).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_POS_NEG,value);}
	}

	[Category(BRIDGE)]
	[DefaultValue(false)]
	public bool Enable_Bridge_Output
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_OUTPUT).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_OUTPUT,value);}
	}

	[Category(IO)]
	[DefaultValue(false)]
	public bool Enable_PWRPstat_Cell_Relay
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_CELLRELAY).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_CELLRELAY,value);}
	}

	/// <summary>
	/// Enable_TO_DAC2_input, Enable_Bypass_Mode and Enable_Feedback have a grid default of true;
	/// every other switch defaults to false.
	/// </summary>
	[Category(IO)]
	[DefaultValue(true)]
	public bool Enable_Bypass_Mode
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_BYPASS).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_BYPASS,value);}
	}

	[Category(SPECIAL)]
	[DefaultValue(true)]
	public bool Enable_Feedback
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_FEEDBACK).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_FEEDBACK,value);}
	}

	[Category(SPECIAL)]
	[DefaultValue(false)]
	public bool Enable_IR_Comp
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_IRCOMP).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_IRCOMP,value);}
	}

	/// <summary>
	/// The test switches below carry their meaning in their Description text, which a property grid
	/// shows for the selected row.
	/// </summary>
	[Description("True:  Testmode enabled to facilitate functional testing.\nFalse: Normal operating mode")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_Test_Mode
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_TESTMODE).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_TESTMODE,value);}
	}

	[Description("True:  VDIF abs.value circuit input connected to EXT.IN4 signal. (IN4-BUF).\nFalse: VDIF abs.value circuit input connected to VDIF. (=Normal operating mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch1
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW1).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW1,value);}
	}

	[Description("True:  IR-COMP DAC input connected to EXT.IN4 signal.(IN4-BUF)\nFalse: IR-COMP DAC input connected to I-MEAS(=Normal operating mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch2
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW2).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW2,value);}
	}

	[Description("True:  I-MEAS abs.value circuit input connected to EXT.IN3 signal. (IN3-BUF)\nFalse: I-MEAS abs.value circuit input connected to I-MEAS (=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch3
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW3).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW3,value);}
	}

	[Description("True:  Internal I-MEAS signal is replaced by integrator output.\nFalse: Internal I-MEAS signal is output of one of three current followers, through current range selction (=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch4
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW4).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW4,value);}
	}

	[Description("True:\tHeatsink power monitor inputs redirected to EXT.IN4 (IN4-BUF).\nFalse: Normal input connection for monitor circuit")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch5
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW5).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW5,value);}
	}

	[Description("True:  Discard measured current in – terminal in I-LEAKAGE comparison.\nFalse: Enable measured current in – terminal in I-LEAKAGE comparison.(=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch6
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW6).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW6,value);}
	}

	[Description("True:  Discard measured current in + terminal in I-LEAKAGE comparison.\nFalse: Enable measured current in + terminal in I-LEAKAGE comparison.(=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch7
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW7).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW7,value);}
	}

	[Description("True:  WE current source reflects SET CURRENT signal 0~+4mA F.S.\nFalse: WE current source reflects I-MEAS signal -5mA~+5mA F.S.(=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch8
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW8).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW8,value);}
	}

	[Description("True:  Input of WE current source is forced 0 for offset calibration.\nFalse: Input of WE current source is connected for measurement.(=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch9
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW9).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW9,value);}
	}

	[Description("True:  Input of WE current source is connected to the + terminal. Allows for current source gain cal. with Autolab and CE TO CELL relay activated.\nFalse: WE current source reflects I-MEAS signal -5mA~+5mA F.S.(=Norm.oper.mode)")]
	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_test_switch10
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_SW10).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_SW10,value);}
	}

	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_Short_bridge_upper
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_SHORTBRIDGEUPPER).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_SHORTBRIDGEUPPER,value);}
	}

	[Category(TEST)]
	[DefaultValue(false)]
	public bool Enable_CE_to_Cell_relay
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_EN_CETOCELL).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_EN_CETOCELL,value);}
	}

	[Category(TEST)]
	[DefaultValue(false)]
	public bool Force_system_OK_status
	{
		get{return GetValue((int) ValueId.EPowerPStat_GetSet_FORCE_SYSOK).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_GetSet_FORCE_SYSOK,value);}
	}

	/// <summary>
	/// Not a real string value: the getter returns a fixed label, and any assignment, whatever the
	/// string, resets the cached flag fields. It does not talk to the device, so the next cached
	/// Flag_ read fetches a fresh value.
	/// </summary>
	[Description("Reset all cached statusflags")]
	[Category(FLAGS)]
	[Editor(typeof(ExecuteMethodUITypeEditor),typeof(UITypeEditor))]
	public string ResetFlags
	{
		get {return "ResetCashedStatusFlags()";}
		// The assigned value is ignored; the act of setting is the command.
		set 
		{
	
			// Each field goes back to the state that makes its getter read the device again: true
			// for the two flags that latch on false, and false for all the others.
			_statusPsuFault=true;
			_statusCabinetTempOverload=false;
			_statusHeatsinkTempOverload=false;
			_statusAutolabOff=true;
			_statusHeatsinkDissOverload=false;
			_statusLoopError=false;
			_statusCellSwitchPressed=false;
			_statusILeakDetected=false;
			_statusCellVoltageOverload=false;
			_statusRegPolErr=false;
			_statusCRSetUpErr=false;
			_statusCellInvErr=false;
			_statusCellIovl=false;
			_statusCriticalErr=false;
		}
	}

	/// <summary>
	/// Each latched getter below works this way. In cached mode a flag that has been read in its
	/// not OK state (true; false for this flag and Flag_Autolab_OFF) is kept without another device
	/// read until ResetFlags runs. Reads while the flag is OK still consume the hardware latch.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nFalse means a not OK status was detected since last destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_PPSU_FAULT
	{
		get
		{
			// The hardware read happens only when caching is off or the cached value is true.
			// Once false, it stays false and sticky.
			if(!_cachedMode || _statusPsuFault)
				_statusPsuFault=GetValue((int) ValueId.EPowerPStat_Get_PSU_FAULT).boolVal;
			return _statusPsuFault;
		}
	}
	/// <summary>
	/// Starts true so that the first cached read queries the device; a false result then latches.
	/// </summary>
	private bool _statusPsuFault = true;

	/// <summary>
	/// From here on the flags latch the other way round: the device is read while the field is
	/// false, and a true result sticks.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nTrue means cabinet temperature exceeded limit since least destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Cabinet_Tovl
	{
		get
		{
			// Trace in cached mode: the field is false, the device returns true, and the field
			// becomes true. Later calls skip the device and return true until ResetFlags runs or
			// caching is switched off. With caching off, every call rereads the device and
			// overwrites the field.
			if(!_cachedMode || !_statusCabinetTempOverload)
				_statusCabinetTempOverload=GetValue((int) ValueId.EPowerPStat_Get_CABINET_TOVL).boolVal;
			return _statusCabinetTempOverload;
		}
	}
	/// <summary>
	/// Holds the latched value between calls; ResetFlags sets it back to false.
	/// </summary>
	private bool _statusCabinetTempOverload=false;

	[Description("Destructive read, cached by DeveloperTool.\nTrue means heatsink temperature has exceeded limit since last destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Heatsink_Tovl
	{
		get
		{
			// Same latch as Flag_Cabinet_Tovl, using id 42.
			if(!_cachedMode || !_statusHeatsinkTempOverload)
				_statusHeatsinkTempOverload=GetValue((int) ValueId.EPowerPStat_Get_HEATS_TOVL).boolVal;
			return _statusHeatsinkTempOverload;
		}
	}
	private bool _statusHeatsinkTempOverload=false;

	/// <summary>
	/// The cached value sticks when false, which the description calls the "not OK" state. The
	/// latch therefore holds the fault, not the OK reading.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nFalse means Autolab was switched OFF since last destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Autolab_OFF
	{
		get
		{
			if(!_cachedMode || _statusAutolabOff)
				_statusAutolabOff=GetValue((int) ValueId.EPowerPStat_Get_AUTOLAB_OFF).boolVal;
			return _statusAutolabOff;
		}
	}
	/// <summary>
	/// Starts true for the same reason as _statusPsuFault: the first cached read must reach the
	/// device.
	/// </summary>
	private bool _statusAutolabOff=true;

	/// <summary>
	/// Same latch-on-true pattern as Flag_Cabinet_Tovl, using id 44.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nTrue means heatsink dissipation has exceeded limit since last destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_PDISovl
	{
		get
		{
			if(!_cachedMode || !_statusHeatsinkDissOverload)
				_statusHeatsinkDissOverload=GetValue((int) ValueId.EPowerPStat_Get_PDIS_OVL).boolVal;
			return _statusHeatsinkDissOverload;
		}
	}
	private bool _statusHeatsinkDissOverload=false;

	[Description("Destructive read, cached by DeveloperTool.\nTrue: LOOP lost control  since last destructive read.")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Loop_Error
	{
		get
		{
			// Once true in cached mode, this flag stops reading id 45 until it is reset.
			if(!_cachedMode || !_statusLoopError)
				_statusLoopError=GetValue((int) ValueId.EPowerPStat_Get_LOOP_ERROR).boolVal;
			return _statusLoopError;
		}
	}
	private bool _statusLoopError=false;

	/// <summary>
	/// Status_ properties keep no field and no cache, so repeated reads always reach the device and
	/// can change from one call to the next.
	/// </summary>
	[Description("True:  Vce - Vwe >0\nFalse: Vce - Vwe ≤0\n")]
	[Category(STATUS)]
	public bool Status_CE_OVER_WE
	{
		get{return GetValue((int) ValueId.EPowerPStat_Get_CE_OVER_WE).boolVal;}
	}
	
	[Description("True:  ABS(VCell) ≤ 0.2V\nFalse: ABS(VCell) > 0.2V\n")]
	[Category(STATUS)]
	public bool Status_CELL_VLOW
	{
		get{return GetValue((int) ValueId.EPowerPStat_Get_CELL_VLOW).boolVal;}
	}
	
	[Description("True:  Combined setpoint >0\nFalse: Combined setpoint ≤0\n")]
	[Category(STATUS)]
	public bool Status_Intout_pos
	{
		get{return GetValue((int) ValueId.EPowerPStat_Get_INTOUT_POS).boolVal;}
	}

	/// <summary>
	/// Latches true like the other Flag_ getters, using id 49.
	/// </summary>
	[Category(FLAGS)]
	[Description("Destructive read, cached by DeveloperTool.\nTrue: Manual cell switch has been pressed since last destructive read.")]
	[DefaultValue(false)]
	public bool Flag_Cellswitch_IN
	{
		get
		{
			if(!_cachedMode || !_statusCellSwitchPressed)
				_statusCellSwitchPressed=GetValue((int) ValueId.EPowerPStat_Get_CELL_SW_PRESSED).boolVal;
			return _statusCellSwitchPressed;
		}
	}
	private bool _statusCellSwitchPressed=false;

	/// <summary>
	/// Same latch-on-true pattern, using id 50.
	/// </summary>
	[Category(FLAGS)]
	[Description("Destructive read, cached by DeveloperTool.\nTrue: Currents in + and – terminals have shown a difference > limit (typ. 1A) since the last destructive read.")]
	[DefaultValue(false)]
	public bool Flag_I_Leak_detected
	{
		get
		{
			if(!_cachedMode || !_statusILeakDetected)
			_statusILeakDetected=GetValue((int) ValueId.EPowerPStat_Get_I_LEAK_DETECTED).boolVal;
			return _statusILeakDetected;
		}
	}
	private bool _statusILeakDetected=false;

	/// <summary>
	/// Same latch-on-true pattern, using id 51.
	/// </summary>
	[Category(FLAGS)]
	[Description("Destructive read, cached by DeveloperTool.\nTrue: Terminal voltage (+ to -) has exceeded cell voltage-limit (typ. +/-12V) since last destructive read.")]
	[DefaultValue(false)]
	public bool Flag_Cell_Vovl
	{
		get
		{
			if(!_cachedMode || !_statusCellVoltageOverload)
				_statusCellVoltageOverload=GetValue((int) ValueId.EPowerPStat_Get_CELL_VOVL).boolVal;
			return _statusCellVoltageOverload;
		}
	}
	private bool _statusCellVoltageOverload=false;

	/// <summary>
	/// A read-only bool from id 52, read on every access.
	/// </summary>
	[Category(STATUS)]
	[Description("Currently not supported by the hardware")]
	public bool PWRPstat_ID_code
	{
		get{return GetValue((int) ValueId.EPowerPStat_Get_PWRP_ID).boolVal;}
	}
	


	/// <summary>
	/// The three ballast switches are separate bools with ids 61 to 63. Nothing here stops more
	/// than one being set at once.
	/// </summary>
	[Category(IO)]
	[Description("True:  A 2 ohm ballast resistor is connected in parallel with the cell\nFalse: The 2 ohm ballast resistor is not connected in parallel with the cell")]
	[DefaultValue(false)]
	public bool En_Bal_1
	{
		get{return GetValue((int) ValueId.EPowerPStat_ADD_BAL_1).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_ADD_BAL_1,value);}
	}

	[Category(IO)]
	[Description("True:  A 22 ohm ballast resistor is connected in parallel with the cell\nFalse: The 22 ohm ballast resistor is not connected in parallel with the cell")]
	[DefaultValue(false)]
	public bool En_Bal_2
	{
		get{return GetValue((int) ValueId.EPowerPStat_ADD_BAL_2).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_ADD_BAL_2,value);}
	}

	[Category(IO)]
	[Description("True:  A 220 ohm ballast resistor is connected in parallel with the cell\nFalse: The 220 ohm ballast resistor is not connected in parallel with the cell")]
	[DefaultValue(false)]
	public bool En_bal_3
	{
		get{return GetValue((int) ValueId.EPowerPStat_ADD_BAL_3).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_ADD_BAL_3,value);}
	}


	/// <summary>
	/// A plain read-write switch; unlike the Flag_ getters, it keeps no cached copy.
	/// </summary>
	[Category(IO)]
	[Description("True:  Equivalent of pressing cell-switch to return from an emergency cell_relay off situation\nFalse: Equivalent of the cell-switch in the idle position")]
	[DefaultValue(false)]
	public bool Res_Sys_Err
	{
		get{return GetValue((int) ValueId.EPowerPStat_RES_SYS_ERR).boolVal;}
		set{SetValue((int) ValueId.EPowerPStat_RES_SYS_ERR,value);}
	}

	/// <summary>
	/// Flag_Reg_Pol_Err through Flag_Critical_Err use ids 65 to 69 and latch true in cached mode
	/// like the earlier flags. ResetFlags clears each of their fields.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nTrue: The current-regulator had become reverse biased")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Reg_Pol_Err
	{
		get
		{
			// Skips the device once the field holds true and caching is on.
			if(!_cachedMode || !_statusRegPolErr)
				_statusRegPolErr=GetValue((int) ValueId.EPowerPStat_FL_REG_POL_ERR).boolVal;
			return _statusRegPolErr;
		}
	}
	private bool _statusRegPolErr=false;

	[Description("Destructive read, cached by DeveloperTool.\nTrue: A negative setpoint detected while in Constant resistance")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_CR_Setp_Err
	{
		get
		{
			if(!_cachedMode || !_statusCRSetUpErr)
				_statusCRSetUpErr=GetValue((int) ValueId.EPowerPStat_FL_CR_SETP_ERR).boolVal;
			return _statusCRSetUpErr;
		}
	}
	private bool _statusCRSetUpErr=false;

	[Description("Destructive read, cached by DeveloperTool.\nTrue: Cell potential dropped below 0.2V while in constant power mode")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Cell_Inv_Err
	{
		get
		{
			if(!_cachedMode || !_statusCellInvErr)
				_statusCellInvErr=GetValue((int) ValueId.EPowerPStat_FL_CELL_INV_ERR).boolVal;
			return _statusCellInvErr;
		}
	}
	private bool _statusCellInvErr=false;

	/// <summary>
	/// Same latch-on-true pattern, using id 68.
	/// </summary>
	[Description("Destructive read, cached by DeveloperTool.\nTrue: Maximum current Of the current range has been reached")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Cell_IOVL
	{
		get
		{
			if(!_cachedMode || !_statusCellIovl)
				_statusCellIovl=GetValue((int) ValueId.EPowerPStat_FL_CELL_IOVL).boolVal;
			return _statusCellIovl;
		}
	}
	private bool _statusCellIovl=false;

	[Description("Destructive read, cached by DeveloperTool.\nTrue: Critical flag event occurred")]
	[Category(FLAGS)]
	[DefaultValue(false)]
	public bool Flag_Critical_Err
	{
		get
		{
			if(!_cachedMode || !_statusCriticalErr)
				_statusCriticalErr=GetValue((int) ValueId.EPowerPStat_FL_CRITICAL_ERR).boolVal;
			return _statusCriticalErr;
		}
	}
	/// <summary>
	/// ResetFlags clears this field along with every other latched field. A new flag needs its own
	/// line there, or it stays latched until caching is switched off.
	/// </summary>
	private bool _statusCriticalErr=false;
	#endregion
	#endregion
}
}
