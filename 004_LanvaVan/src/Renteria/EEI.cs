using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Represents the Embedded Electrical Interface.
	/// </summary>
	[Serializable]
	public class EEI : EmbObjectBase
	{
		#region Constants
		/// <summary>
		/// The integer, double and function notes give the value type the embedded get and set use
		/// for each ID.
		/// </summary>
		internal const int ValueId_CellOnOff = 0;					// integer
		internal const int ValueId_Mode = 1;						// integer
		internal const int ValueId_OperationMode = 2;				// integer
		internal const int ValueId_CurrentRange = 3;				// integer
		internal const int ValueId_Bandwidth = 4;					// integer
		internal const int ValueId_OscillationProtection = 5;		// integer
		internal const int ValueId_IrCompensation = 6;				// integer
		internal const int ValueId_FeedbackControl = 7;				// integer
		internal const int ValueId_E_Scangen = 8;					// double
		internal const int ValueId_E_Extern = 9;					// double
		internal const int ValueId_E_Dsg = 10;						// double
		
		internal const int ValueId_IInterrupt = 11;					// integer
		internal const int ValueId_TemperatureOverload = 12;					// integer
		internal const int ValueId_Oscillation = 13;				// integer
		internal const int ValueId_ManualCellswitch = 14;			// integer
		internal const int ValueId_CurrentOverload = 15;					// integer
		internal const int ValueId_PotentialOverload = 16;					// integer
		internal const int ValueId_IrCompensationValue = 17;		// double
		internal const int ValueId_CheckOverloadUnderload = 18;		// function

		internal const int ValueId_ReferencePotential = 19;			// double
		internal const int ValueId_RawCurrentProperty = 20;			// integer
		internal const int ValueId_EcdCurrentChannel = 21;			// integer
		internal const int ValueId_PgstatCurrentChannel = 22;		// integer
		internal const int ValueId_CalcCurrentProperty = 23;		// double

		internal const int ValueId_EcdCurrentMultiplier = 24;		// double
		internal const int ValueId_PgstatCurrentMultiplier = 25;	// double

		internal const int ValueId_FI20Mode = 26;					// integer

		internal const int ValueId_InternalDummyCell = 27;			// integer
		internal const int ValueId_AdcFilters = 28;					// function
		internal const int ValueId_SyncBit = 29;					// function
		internal const int ValueId_EnableDisplay = 30;							// function

		internal const int ValueId_Switch_CellRelay = 31;			// function
		internal const int ValueId_Switch_FeedBackRelay = 32;		// function
		internal const int ValueId_OpenCircuitPotential = 33;		// double

		
		/// <summary>
		/// Private IDs that ask the firmware for its get and set function pointers; see
		/// PointerToMyGetValueMethod.
		/// </summary>
		private const int ValueId_GetFunctionPointerGetValue = 200;	
		private const int ValueId_GetFunctionPointerSetValue = 201;	

		#region PGxxxDig Versions
		/// <summary>
		/// -1 means not read yet; 0 means no PGxxxDig EEPROM was found.
		/// </summary>
		private int _PGxxxDigMajorVersion = -1;
		private int _PGxxxDigMinorVersion = -1;
		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Creates and initializes an instance of EEI
		/// </summary>
		/// <param name="fcl">The FunctionCallLayer object to which the new embedded object will be attached. A new embedded object will be created.</param>
		public EEI(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
			: base(fcl)
		{
			// The three IDs are the function indices used by every embedded call in this class.
			// Constructor, destructor and handle lookups all go through the first one,
			// ValueId_CheckOverloadUnderload.
			InitializeIndices(
				ValueId_CheckOverloadUnderload,
				ValueId_SyncBit,
				ValueId_AdcFilters);

			// Just the fact that an EObject is created does not mean that the object is 'Initialized' in the sense that it can be used for measurements etc. 
			// A manual initialization must be done here.
			Initialize();
		}


		private void Initialize()
		{
			// The timeout is raised to 5000 for the constructor call and restored in finally, even
			// if the call throws.
			int save = _fcl.FunctionTimeOut;
			_fcl.FunctionTimeOut = 5000;
			try
			{
				//Initialize the embedded EI object.
				object[] paramsUM = new object[2];
				paramsUM[0] = 0; //Embedded EI handle
				paramsUM[1] = 0; //Return value
				_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, FGH.EI.FunctionId.EI_Create, ref paramsUM);
				// The constructor's return code is not checked; a handle of 0 marks the object as
				// not connected, which ReleaseEmbeddedObjects and GetEICtrl rely on.
				_handle = Convert.ToInt32(paramsUM[1]);
			}
			finally
			{
				_fcl.FunctionTimeOut = save;
			} 
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Skips the destructor when construction yielded no handle.
			if (_handle != 0) 
				UnInitialize();
		}

		/// <summary>
		/// UnInitializes the EI-Module.
		/// </summary>
		/// <exception cref="InvalidOperationException">Thrown when the embedded object returns an error value different from NOERROR.</exception>
		private void UnInitialize()
		{
			int save = _fcl.FunctionTimeOut;
			_fcl.FunctionTimeOut = 5000;
			try
			{
				//Release embedded EI.
				object[] paramsDUM = new object[2];
				paramsDUM[0] = _handle; //Embedded EI handle
				paramsDUM[1] = 0; //Return value
				_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, FGH.EI.FunctionId.EI_Release, ref paramsDUM);
				// The value passes through uint so error codes with the high bit set map onto the
				// EmbRetVal values.
				EmbRetVal rc = (EmbRetVal)(uint)Convert.ToInt32(paramsDUM[1]);  //evaluate return value
				if (rc != EmbRetVal.S_OK)
				{
					throw ApkException.CreateException("Error releasing embedded EI object.", rc);
				}
			}
			finally
			{
				_fcl.FunctionTimeOut = save;
			} 
		}
		#endregion

		#region Access to EIControl object
		public EEIControl GetEEIControl()
		{
			return new EEIControl(GetEICtrl(), _fcl);
		}

		private int GetEICtrl()
		{
			// Guard against calls after release or a failed construction, so the firmware is never
			// passed a zero handle.
			if (_handle == 0) throw new ApkExceptionEObjectNotConnected();
			object[] paramsGet = new object[2];
			paramsGet[0] = _handle; //Embedded EI handle
			paramsGet[1] = 0;		//return value
			_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, FGH.EI.FunctionId.EI_GetIEICtrl, ref paramsGet);
			// Each call asks the firmware for the handle again; the wrapper below does not own a
			// cached handle.
			return Convert.ToInt32(paramsGet[1]);
		}
		#endregion

		#region Access to EEISetpointControl object
		public EEISetpointControl GetEEISetpointControl()
		{
			return new EEISetpointControl(GetSetpointCtrl(), _fcl);
		}

		private int GetSetpointCtrl()
		{
			if (_handle == 0) throw new ApkExceptionEObjectNotConnected();
			object[] paramsGet = new object[2];
			paramsGet[0] = _handle; //Embedded EI handle
			paramsGet[1] = 0;		//return value
			_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, FGH.EI.FunctionId.EI_GetSetpointControl, ref paramsGet);
			return Convert.ToInt32(paramsGet[1]);
		}
		#endregion

		#region EObjectBase Overrides
		/// <summary>
		/// Gets pointer to function executed at get method
		/// </summary>
		public override int PointerToMyGetValueMethod
		{
			get
			{
				// Request the embedded function pointer
				return GetValue(ValueId_GetFunctionPointerGetValue).intVal;
			}
		}

		/// <summary>
		/// Gets pointer to function executed at set method
		/// </summary>
		public override int PointerToMySetValueMethod
		{
			get
			{
				// Request the embedded function pointer
				return GetValue(ValueId_GetFunctionPointerSetValue).intVal;
			}
		}
		#endregion
		#region PGxxxDig Versions
		public int PGxxxDigMajorVersion
		{
			get
			{
				// The EEPROM is read once, lazily; the result, including "not available" (0), is
				// cached for the life of the object.
				if (_PGxxxDigMajorVersion == -1)
				{
					LanvaVan.Renteria.Ats.AtsSelectionData selectionData = new LanvaVan.Renteria.Ats.AtsSelectionData(
						LanvaVan.Renteria.Ats.ATSModuleType.PGxxxDig,
						0,
						LanvaVan.Renteria.Ats.ATSLocalDeviceSelect.EEProm_InstrumentAdc750r5,
						this.FunctionCallLayer);
					LanvaVan.Renteria.Ats.IRWAts atsBoard = selectionData.CreateAts();
					bool isAvailable = atsBoard.IsAvailable;
					// The ATS board is released before reading so the EEPROM object can open its
					// own selection.
					atsBoard.Release();
					if (isAvailable)
					{
						LanvaVan.Renteria.Ats.EEProm eeprom = new LanvaVan.Renteria.Ats.EEProm(selectionData);
						eeprom.ReadFromEEProm(true);
						LanvaVan.Renteria.Ats.EEPromHeader header = new LanvaVan.Renteria.Ats.EEPromHeader(eeprom.HeaderDataArray);
						_PGxxxDigMinorVersion = header.VersionMinor;
						_PGxxxDigMajorVersion = header.VersionMajor;
					}
					else
					{
						_PGxxxDigMinorVersion = 0;
						_PGxxxDigMajorVersion = 0;
					}
				}
				return _PGxxxDigMajorVersion;
			}
		}

		public int PGxxxDigMinorVersion
		{
			get
			{
				// Reading the major version first fills the minor cache; without a present board
				// the minor version is reported as 0.
				if (this.PGxxxDigMajorVersion > 0)
					return _PGxxxDigMinorVersion;
				return 0;
			}
		}
		#endregion
        
		#region Generic Convenience methods for getting parameter values
		internal int GetIntValue(int functionIndex)
		{
			EmbValue embVal = GetValue(functionIndex);
			return embVal.intVal;
		}

		internal bool GetBoolValue(int functionIndex)
		{
			return (GetIntValue(functionIndex) != 0);
		}
		#endregion
		#region Generic Convenience methods for setting parameter values
		internal void SetBoolValue(int functionIndex, bool value)
		{
			if (value)
				SetValue(functionIndex, 1);
			else
				SetValue(functionIndex, 0);
		}

		internal OnOff GetOnOffValue(int index)
		{
			// Any nonzero firmware value counts as On.
			if (GetIntValue(index) == 0)
				return OnOff.Off;
			else
				return OnOff.On;
		}

		internal void SetOnOffValue(int index, OnOff value)
		{
			if (value == OnOff.Off)
				SetValue(index, 0);
			else
				SetValue(index, 1);
		}
		#endregion
		#region Basic public getter/setter properties (mode and range)
		/// <summary>
		/// Gets or sets the state of the cell. Values: true or false.
		/// </summary>
		public bool CellOn
		{
			get
			{
				return GetBoolValue(ValueId_CellOnOff);
			}
			set
			{
				// Passes the bool straight through, while SetBoolValue maps it to 1 or 0.
				SetValue(ValueId_CellOnOff, value);
			}
		}

		/// <summary>
		/// Gets or sets the bandwidth setting, which influences the current measurement resolution. This setting is only relevant for the PGSTAT100.
		/// </summary>
		public Bandwidth Bandwidth
		{
			get
			{
				return (Bandwidth)GetValue(ValueId_Bandwidth).intVal;
			}
			set
			{
				SetValue(ValueId_Bandwidth, (int)value);
			}
		}
		/// <summary>
		/// Gets or sets the mode of the Electrical interface. Values: MODE_INVALID, MODE_ABSOLUTE or MODE_RELATIVE.
		/// </summary>
		public Mode Mode
		{
			get
			{
				return (Mode)GetValue(ValueId_Mode).intVal;
			}
			set
			{
				SetValue(ValueId_Mode, (int)value);
			}
		}
		#endregion
        
		#region Overload and ManualCellSwitch functions and properties
		/// <summary>
		/// Gets a boolean value indicating whether there is over current side condition.
		/// </summary>
		public bool CurrentOverload
		{
			get
			{
				return (GetValue(ValueId_CurrentOverload).intVal != 0);
			}
		}


		/// <summary>
		/// Gets a boolean value indicating whether there is over potential side condition.
		/// </summary>
		public bool PotentialOverload
		{
			get
			{
				return (GetValue(ValueId_PotentialOverload).intVal != 0);
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether there is over temperature side condition.
		/// </summary>
		public bool TemperatureOverload
		{
			get
			{
				return (GetValue(ValueId_TemperatureOverload).intVal != 0);
			}
		}

		/// <summary>
		/// Gets a boolean value which is TRUE when a manual cell switch is detected.
		/// </summary>
		public bool ManualCellswitch
		{
			get
			{
				return (GetValue(ValueId_ManualCellswitch).intVal != 0);
			}
		}


		/// <summary>
		/// Gets a boolean value indicating whether there is oscillation side condition.
		/// </summary>
		public bool Oscillation
		{
			get
			{
				return (GetValue(ValueId_Oscillation).intVal != 0);
			}
		}
		#endregion  // Overload and ManualCellSwitch functions and properties
        
		/// <summary>
		/// Gets or sets the ReferencePotential; the voltage difference between the Reference And Working electrodes in Volt. The reference electrode is connected to the (+) reference electrode input and the Work electrode is connected the CELL output.
		/// </summary>
		/// <remarks>
		/// Negative (-) voltages are masked positive. The value <b>must</b> be between the limits of -10 V and +10 V.  
		/// </remarks>
		public double ReferencePotential
		{
			get
			{
				// See remarks: the value is expected to be within -10 V to +10 V.
				return GetValue(ValueId_ReferencePotential).dblVal;
			}
			set
			{
				SetValue(ValueId_ReferencePotential, new EmbValue(value));
			}
		}

		/// <summary>
		/// Gets or sets the open circuit potential which is used in the
		/// GetOpenCircuitPotential method. 
		/// </summary>
		public double OpenCircuitPotential
		{
			get
			{
				return GetValue(ValueId_OpenCircuitPotential).dblVal;
			}
			set
			{
				SetValue(ValueId_OpenCircuitPotential, new EmbValue(value));
			}
		}


		#region Properties to get/set signal generator parameters
		/// <summary>
		/// Sets the EIProperty handle in order to set up the buffer for raw current data.
		/// </summary>
		/// <remarks>
		/// This property only exists for backward compatibility. New users should
		/// call the Autolab.AttachSignalDriver method. 
		/// </remarks>
		internal int RawCurrentPropertyHandle
		{
			set
			{
				SetValue(ValueId_RawCurrentProperty, new EmbValue(value));
			}
		}

		/// <summary>
		/// Sets or gets the current channel for an ECD module connected to the (inverting) DSC input. It must be 
		/// set before an HECD module is initialized.
		/// </summary>
		/// <remarks>
		/// If no pgstat is present, the values of ValueId_ECDCurrentGain don't matter.
		/// This property only exists for backward compatibility. New users should
		/// call the Autolab.AttachSignalDriver method. 
		/// </remarks>
		internal int CurrentChannelEcd
		{
			get
			{
				return GetValue(ValueId_EcdCurrentChannel).intVal;
			}
			set
			{
				SetValue(ValueId_EcdCurrentChannel, new EmbValue(value));
			}

		}

		/// <summary>
		/// Represents the current channel of the pgstat. Only relevant when an ECD is present. It must be set before an HECD module is initialized.
		/// </summary>
		/// <remarks>
		/// This property only exists for backward compatibility. New users should
		/// call the Autolab.AttachSignalDriver method. 
		/// </remarks>
		internal int CurrentChannelPgstat
		{
			get
			{
				return GetValue(ValueId_PgstatCurrentChannel).intVal;
			}
			set
			{
				SetValue(ValueId_PgstatCurrentChannel, new EmbValue(value));
			}
		}
		/// <summary>
		/// Sets the EIProperty handle in order to set up the buffer for raw current data.
		/// </summary>
		/// <remarks>
		/// This property only exists for backward compatibility. New users should
		/// call the Autolab.AttachSignalDriver method. 
		/// </remarks>
		internal int CalcCurrentPropertyHandle
		{
			set
			{
				SetValue(ValueId_CalcCurrentProperty, new EmbValue(value));
			}

		}
		#endregion

		/// <summary>
		/// Returns the actual value of the setpoint source.
		/// </summary>
		public double GetSetpoint()
		{
			EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
			double value = 0.0;
			double resolution = 0.0;
			// Slots: [0] handle, [1] resolution out, [2] value, [3] return code. The result is
			// read from slot 1.
			object[] paramsFCT = new object[4];
			paramsFCT[0] = _handle;	//Embedded EmbEi handle
			paramsFCT[1] = resolution;
			paramsFCT[2] = value;
			paramsFCT[3] = (int) rc;
			// The method index is ValueId_EnableDisplay; the firmware takes it as a function ID,
			// not as a value ID.
			_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, ValueId_EnableDisplay, ref paramsFCT);
			rc = (EmbRetVal)(uint)Convert.ToInt32(paramsFCT[3]);
			if (rc != EmbRetVal.S_OK)
				throw ApkException.CreateException(string.Format("EEISetpointControl.SetActualSetpoint return {0:x}", rc), rc);
			return Convert.ToDouble(paramsFCT[1]);
		}

		/// <summary>
		/// Sets the setpoint source to the specified value.
		/// </summary>
		/// <param name="sp">The EmbEisetpoint object to which this EmbEi object will be connected</param>
		/// <param name="voltage">The setpoint value.</param>
		public double SetSetpoint(EEISetpoint sp, double voltage)
		{
			EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;

			// Set up parameters for embedded call
			double resolution = 0.0;
			// Slots: [0] EI handle, [1] setpoint handle, [2] requested voltage, [3] resolution
			// out, [4] return code. The method returns slot 3.
			object [] paramsFCT = new object[5];
			paramsFCT[0] = _handle;//Embedded EmbEi handle
			paramsFCT[1] = sp.Handle;//EmbEiSetpoint handle 
			paramsFCT[2] = voltage;
			paramsFCT[3] = resolution;
			paramsFCT[4] = (int) rc;

			// The method index is ValueId_Switch_CellRelay.
			_fcl.CallEmbeddedFunction(ValueId_CheckOverloadUnderload, ValueId_Switch_CellRelay, ref paramsFCT);
			rc = (EmbRetVal)(uint)Convert.ToInt32(paramsFCT[4]);
			if (rc != EmbRetVal.S_OK)
				throw ApkException.CreateException(string.Format("EEISetpointControl.SetActualSetpoint return {0:x}", rc), rc);
			// Returns the value read from the resolution slot, not the voltage that was set.
			return Convert.ToDouble(paramsFCT[3]);
		}
	}
}
