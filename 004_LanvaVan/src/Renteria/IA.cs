using System.ComponentModel;
using System.Drawing.Design;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Renteria {
	/// <summary>
	/// Exposes the impedance analyser to the .Net world
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class IA : EmbObjectBase {
		#region Suscripted embedded methods

		#region Embedded instance enums (1 to 59)

		/// <summary>
		/// Different DSG modes (-> IACommandData::enIA_DSGMode)
		/// </summary>
		protected enum enDSGModeIA
		{
			/// <summary>
			/// Single sine
			/// </summary>
			Sine,

			/// <summary>
			/// Multisine consisting of 5 sine waves
			/// </summary>
			MultiSine5,

			/// <summary>
			/// Multisine consisting of 15 sine waves
			/// </summary>
			MultiSine15,

			/// <summary>
			/// Multipulse
			/// </summary>
			MultiPulse,

			/// <summary>
			/// Custom multisine from file
			/// </summary>
			CustomMultiSine
		}


		/// <summary>
		/// Integer representation for the possible digipot selections (-> IACommandData::Digipot)
		/// </summary>
		public enum IADigipotSelection
		{
			/// <summary>
			/// DSGCommonModeVoltage selection
			/// </summary>
			DSG_VGACMV = 0,
			/// <summary>
			/// DDSOutput selection
			/// </summary>
			DSG_DDSOutputLevel = 1,
			/// <summary>
			/// IACommonModeVoltage selection for channel1
			/// </summary>
			IA_VGACMV_CH1      = 2,
			/// <summary>
			/// IACommonModeVoltage selection for channel2
			/// </summary>
			IA_VGACMV_CH2      = 3,
			/// <summary>
			/// IALinearGain selection for channel1
			/// </summary>
			IA_VGALGN_CH1      = 4,
			/// <summary>
			/// IALinearGain selection for channel2
			/// </summary>
			IA_VGALGN_CH2      = 5
		}


		/// <summary>
		/// Integer enum for the ADC Multiplexer selection (-> IACommandData::IA_ADCMux)
		/// </summary>
		public enum IA_ADCMuxSelection {
			/// <summary>
			/// Select DSG calibration signal
			/// </summary>
			DSGCalibrationSignal = 0,
			LFVAGInputSignal = 1,
			/// <summary>
			/// Select High Frequency Gain Amplifier Output (IA Output (or input to LF-VAG))
			/// </summary>
			HFVAGOutputSignal = 2,
			/// <summary>
			/// Select Low Frequency Variable Amplifier Output
			/// </summary>
			LFVAGOutputSignal = 3
		}

		/// <summary>
		/// Integer representation of the possible DC-Bias compensation states (-> IACommandData::IADCBiasCompensationState)
		/// </summary>
		public enum IADCBiasCompensationState
		{
			/// <summary>
			/// DC Bias compensation not busy
			/// </summary>
			Idle = 0,
			/// <summary>
			/// DC Bias compensation busy
			/// </summary>
			Busy = 1
		}

		/// <summary>
		/// Integer representation of the possible attenuator states (-> IACommandData::enAttenuatorSelection)
		/// </summary>
		public enum IAAttenuatorSelection
		{
			/// <summary>
			/// divider factor = 1
			/// </summary>
			Att1			= 1,
			/// <summary>
			/// divider factor = 2
			/// </summary>
			Att2			= 2,
			/// <summary>
			/// divider factor = 5
			/// </summary>
			Att5			= 5
		}

		/// <summary>
		/// The Digital Signal Generator Calibration states
		/// </summary>
		public enum IACalibrationState
		{
			/// <summary>
			/// Normal measurement state
			/// </summary>
			NormalMeasuring		= 0,

			/// <summary>
			/// Dsg calibration in progress
			/// </summary>
			DSGCalibration		= 1,

			/// <summary>
			/// IA Calibration in progress
			/// </summary>
			IACalibration		= 2
		}

		/// <summary>
		/// Identifies the destination of the eeprom image about to be written.
		/// </summary>
		public enum IAParameterEEPROMDestination 
		{
			/// <summary>
			/// No image pending
			/// </summary>
			None = -1,

			/// <summary>
			/// Destination = IA Checksum address
			/// </summary>
			DigipotValues = 0,

			/// <summary>
			/// Destination = DSG parameter address
			/// </summary>
			DSGParameters = 1,

			/// <summary>
			/// Destination = IA parameter address
			/// </summary>
			IAParameters = 2
		}

		/// <summary>
		/// ADCSamplingFrequency defines what frequency mode the IA module is running in
		/// </summary>
		public enum ADCSamplingFrequencyModes
		{
			/// <summary>
			/// Force ADC to 100K / 100k
			/// </summary>
			Fixed = 0,

			/// <summary>
			/// Calculate switching between 100K / 100K; 800k / 400k; 
			/// </summary>
			Variable = 1
		}

		/// <summary>
		/// Identifies the IA Input selection
		/// </summary>
		public enum IAInputSelection
		{
			/// <summary>
			/// Disconnect ADC from all inputs
			/// </summary>
			Open				= 0,
			/// <summary>
			/// The default input connection
			/// </summary>
			EXT					= 1,
			CBA					= 2,
			PGStat				= 3
		}

		#endregion // Embedded  instance enums (1 to 59)

		#region Embedded instance ValueId (60 to 150)

	
		public enum ValueId
		{
			ModuleIndex = 0,

			GetReleaseIA				= 1,
			ResetIA						= 6,

			AdcMode						= 7,

			Dsg							= 8,
			DsgMode						= 9,

			DsgFrequency				= 10,
			DsgAmplitude				= 11,
			DsgBiasLevel				= 12,

			MpdVoltage1 = 13,
			MpdVoltage2 = 14,
			MpdVoltage3 = 15,
			MpdVoltage4 = 16,
			MpdPeriod1  = 17,
			MpdPeriod2  = 18,
			MpdPeriod3  = 19,
			MpdPeriod4  = 20,
			MpdPeriodsToGenerate = 21,
			MpdPeriodsPerIntervalTime = 22,
			MpdPeriodsPerSampleTime = 23,
			MpdStoringPeriod = 24,
			MpdMaxChargeLimit = 25,
			MpdChargeAccumulator = 26,

			DigipotDsgCommonModeVoltage = 27,
			DigipotDdsOutput            = 28,
			DigipotCommonModeVoltageChannel1 = 29,
			DigipotCommonModeVoltageChannel2 = 30,
			DigipotLinearGainChannel1 = 31,
			DigipotLinearGainChannel2 = 32,

			Data_Averaged                           = 33,
			Data_NonAveraged                        = 34,
			Data_Complex_Channel1                   = 35,
			Data_Complex_Channel2                   = 36,
			Data_Sine_Channel1                      = 37,
			Data_Sine_Channel2                      = 38,
			Data_Multisine5_Channel1                = 39,
			Data_Multisine5_Channel2                = 40,
			Data_Multisine15_Channel1               = 41,
			Data_Multisine15_Channel2               = 42,

			IA_Get_CreateBootMemoryStream = 51,
			IA_Get_CreateCommandMemoryStream = 52,
			
			IA_GetSet_DCBiasChannel1 = 60,
			IA_GetSet_DCBiasChannel2 = 61,
			IA_GetSet_VDBSChannel1 = 62,
			IA_GetSet_VDBSChannel2 = 63,

			IA_GetSet_InputSelectionChannel1 = 66,
			IA_GetSet_InputSelectionChannel2 = 67,

			IA_Set_DCBiasCompensateChannel1 = 70,
			IA_Set_DCBiasCompensateChannel2 = 71,

			IA_Get_DCBiasCompensationStateChannel1 = 72,
			IA_Get_DCBiasCompensationStateChannel2 = 73,

			IA_Get_OVLInputChannel1	   = 74,
			IA_Get_OVLInputChannel2    = 75,
			IA_Set_ResetOVLInputChannel1 = 76,
			IA_Set_ResetOVLInputChannel2 = 77,
			IA_GetSet_InputCoupling    = 78,
			IA_GetSet_InputLPFilter    = 79,
			IA_GetSet_InputImpedance50Ohm = 80,
			
			IA_GetSet_InputAttenuatorChannel1 = 83,
			IA_GetSet_InputAttenuatorChannel2 = 84,

			IA_GetSet_GainChannel1 = 85,
			IA_GetSet_GainChannel2 = 86,

			IA_Set_ParameterEEPROMStore = 88,

			IA_GetSet_AdcMux = 89,
			IA_Get_Version = 90,

			IA_GetSet_EEPRomByte = 91,
			IA_GetSet_Digipot = 92,

			IA_Get_RawMinChannel1 = 97,
			IA_Get_RawMaxChannel1 = 98,
			IA_Get_RawAvgChannel1 = 99,
			IA_Get_RawMinChannel2 = 100,
			IA_Get_RawMaxChannel2 = 101,
			IA_Get_RawAvgChannel2 = 102,

			IA_Get_AvgMinChannel1 = 103,
			IA_Get_AvgMaxChannel1 = 104,
			IA_Get_AvgAvgChannel1 = 105,
			IA_Get_AvgMinChannel2 = 106,
			IA_Get_AvgMaxChannel2 = 107,
			IA_Get_AvgAvgChannel2 = 108,

			DSG_GetSet_50OhmTermination = 109,
			IA_GetSet_SamplingFrequency = 110,
			IA_GetSet_NumberOfSamples   = 111,
			IA_GetSet_ADCFrequencyMode  = 112,
			IA_GetSet_AddsPerPoint      = 113,
			IA_GetSet_CyclesPerPoint    = 114,
			IA_GetSet_CyclesInAvgBuffer = 115,

			IA_Get_ADCDCBiasChannel1 = 116,
			IA_Get_ADCDCBiasChannel2 = 117,
			IA_GetSet_DCBiasOffsetChannel1 = 118,
			IA_GetSet_DCBiasOffsetChannel2 = 119,

			IA_GetSet_DebugVar = 120,
			IA_GetSet_DSGBiasOffset = 121,

			IA_GetSet_GainCompFactorCh1 = 122,
			IA_GetSet_GainCompFactorCh2 = 123,
			IA_GetSet_InterLeavePoints  = 124,

			IA_Get_EEPromchecksum       = 125,
			IA_GetSet_DCBiasAdcOffsetChannel1 = 126,
			IA_GetSet_DCBiasAdcOffsetChannel2 = 127,
			IA_GetSet_CustomFreqFact1 = 128,
			IA_GetSet_CustomFreqFact2 = 129,

			GetFunctionPointerGetValue = 200,
			GetFunctionPointerSetValue = 201
		}

		#endregion // Embedded  instance valueIds (60 to 150)

		#endregion //SUSCRIPTED embedded methods

		private AdcIA _adc;
		private MultiPulseGeneratorIA _mpg;
		private DigitalSignalGeneratorIA _dsg;
		private DigipotIA _digitpots;
		private IACalibrationCache _calibrationCache;	//Cache for current IA calibration
		private Boolean _isAborted = false;

		#region IA Creation and destruction

		/// <summary>
		/// Constructs a new IA object
		/// </summary>
		public IA(int moduleIndex, LanvaVan.Renteria.Apk.FunctionCallLayer fcl): base(fcl) {
			// Index ranges must be set before the embedded object is created and any value is
			// accessed.
			InitializeIndices(FGH.IA.GroupId, FGH.IA.FunctionId.SetValue, FGH.IA.FunctionId.GetValue); // Initialize index-ranges (int values for GetValue(int id))
			// The handle must exist before ModuleIndex is set, because that assignment goes
			// through SetValue.
			_handle = CreateEmbeddedObject(FGH.IA.FunctionId.Create); // Constants::IA
			ModuleIndex = moduleIndex;

			// The sub-objects are created last; they take this instance and may rely on the handle
			// already being set.
			this.ADC = new AdcIA(this);
			this.MPG = new MultiPulseGeneratorIA(this);
			this.DSG = new DigitalSignalGeneratorIA(this);
			this.Digitpots = new DigipotIA(this);
		}

		/// <summary>
		/// Constructs a new IA object with default moduleIndex (0)
		/// </summary>
		public IA(LanvaVan.Renteria.Apk.FunctionCallLayer fcl): this(0, fcl) {
		}

		#endregion // IA_Creation and destruction

		#region properties

		#region IACalibrationCache
		/// <summary>
		///	Cache for required current IA calibration 
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
		internal IACalibrationCache CalibrationCache {
			get {
				// Created lazily on first use, so constructing an IA does not touch calibration
				// data.
				if (_calibrationCache == null) {
					_calibrationCache = new IACalibrationCache(this, new IACalibration(this));
				}

				return _calibrationCache;
			}

			private set {
				_calibrationCache = value; 
			}
		}
		#endregion // IACalibrationCache

		#region Reset (Property)
		/// <summary>
		/// Resets the IA module
		/// </summary>
		[Description("Resets the IA module")]
		[Category("IA")]
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object Reset {
			get {
				return "Reset()"; 
			}

			set {
				// Any assignment triggers a reset; the assigned value is ignored, and the getter
				// only supplies the button label.
				ResetIA();
			}
		}

		#endregion // Reset (Property)

		#region Input Selection (Property)

		/// <summary>
		/// Gets or sets the IA input selection for Channel 1
		/// </summary>
		[Description("Get or set the input multiplexer selection for channel 1 ")]
		[Category("IA")]
		public IAInputSelection InputSelectionChannel1 {
			get {
				return (IAInputSelection)GetValue(IA.ValueId.IA_GetSet_InputSelectionChannel1).intVal; 
			}
			set {
				SetValue((int)IA.ValueId.IA_GetSet_InputSelectionChannel1, (int)value);
			}
		}

		/// <summary>
		/// Gets or sets the IA input selection for Channel 2
		/// </summary>
		[Description("Get or set the input multiplexer selection for channel 2 ")]
		[Category("IA")]
		public IAInputSelection InputSelectionChannel2 {
			get {
				return (IAInputSelection)GetValue(IA.ValueId.IA_GetSet_InputSelectionChannel2).intVal; 
			}
			set {
				SetValue((int)IA.ValueId.IA_GetSet_InputSelectionChannel2, (int)value);
			}
		}
		#endregion //Input selection (Property)

		#region Double buffering properties
		/// <summary>
		/// Gets the minimum value of the raw, non-averaged, buffer (Channel 1)
		/// </summary>
		public float RawBufferChannel1Minimum {
			// The module reports min and max as unsigned codes offset by 8192. For example, 8192
			// reads as 0 and 8000 reads as -192. The average already arrives as a float and is not
			// shifted.
			get {return Convert.ToSingle(Convert.ToInt32(GetValue(IA.ValueId.IA_Get_RawMinChannel1).UInt32Value) - 8192);}
		}

		/// <summary>
		/// Gets the maximum value of the raw, non-averaged, buffer (Channel 1)
		/// </summary>
		public float RawBufferChannel1Maximum {
			get {return Convert.ToSingle(Convert.ToInt32(GetValue(IA.ValueId.IA_Get_RawMaxChannel1).UInt32Value) - 8192);}
		}

		/// <summary>
		/// Gets the average value of the raw, non-averaged, buffer (Channel 1)
		/// </summary>
		public float RawBufferChannel1Average {
			get {return GetValue(IA.ValueId.IA_Get_RawAvgChannel1).fltVal;}
		}

		/// <summary>
		/// Gets the minimum value of the raw, non-averaged, buffer (Channel 2)
		/// </summary>
		public float RawBufferChannel2Minimum {
			// Same 8192 offset as channel 1: a code of 8192 maps to 0.
			get {return Convert.ToSingle(Convert.ToInt32(GetValue(IA.ValueId.IA_Get_RawMinChannel2).UInt32Value) - 8192);}
		}

		/// <summary>
		/// Gets the maximum value of the raw, non-averaged, buffer (Channel 2)
		/// </summary>
		public float RawBufferChannel2Maximum {
			get {return Convert.ToSingle(Convert.ToInt32(GetValue(IA.ValueId.IA_Get_RawMaxChannel2).UInt32Value) - 8192);}
		}

		/// <summary>
		/// Gets the average value of the raw, non-averaged, buffer (Channel 2)
		/// </summary>
		public float RawBufferChannel2Average {
			get {return GetValue(IA.ValueId.IA_Get_RawAvgChannel2).fltVal;}
		}

		/// <summary>
		/// Gets the minimum value of the averaged buffer (Channel 1)
		/// </summary>
		public float AvgBufferChannel1Minimum {
			get {return GetValue(IA.ValueId.IA_Get_AvgMinChannel1).fltVal;}
		}

		/// <summary>
		/// Gets the maximum value of the averaged buffer (Channel 1)
		/// </summary>
		public float AvgBufferChannel1Maximum {
			get {return GetValue(IA.ValueId.IA_Get_AvgMaxChannel1).fltVal;}
		}

		/// <summary>
		/// Gets the average value of the averaged buffer (Channel 1)
		/// </summary>
		public float AvgBufferChannel1Average {
			get {return GetValue(IA.ValueId.IA_Get_AvgAvgChannel1).fltVal;}
		}

		/// <summary>
		/// Gets the minimum value of the averaged buffer (Channel 2)
		/// </summary>
		public float AvgBufferChannel2Minimum {
			get {return GetValue(IA.ValueId.IA_Get_AvgMinChannel2).fltVal;}
		}

		/// <summary>
		/// Gets the maximum value of the averaged buffer (Channel 2)
		/// </summary>
		public float AvgBufferChannel2Maximum {
			get {return GetValue(IA.ValueId.IA_Get_AvgMaxChannel2).fltVal;}
		}

		/// <summary>
		/// Gets the average value of the averaged buffer (Channel 2)
		/// </summary>
		public float AvgBufferChannel2Average {
			get {return GetValue(IA.ValueId.IA_Get_AvgAvgChannel2).fltVal;}
		}
		#endregion

		#region IA EEPRom image parameter file handling 

		/// <summary>
		/// Write image to file (UI accessibility)
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object WriteEEPromImageToFile {
			get {
				return "Save Parameters EEPROM image to file";
			}
			set {
				// The image is read from the module before the dialog opens, so a cancelled dialog
				// still costs a full 8192-byte read.
				IList<byte> image = this.GetEEPROMImage();

				SaveFileDialog saveDlg = new SaveFileDialog();
				saveDlg.Filter = "image text files (*.txt)|*.txt|All files (*.*)|*.*";
				saveDlg.Title = "Write image to file";
				saveDlg.DefaultExt = "txt";
				saveDlg.AddExtension = true;
				saveDlg.FileName = "IAParameterImage";
				saveDlg.RestoreDirectory = true;

				if (saveDlg.ShowDialog() != DialogResult.OK)
					return;

				this.SaveEEPromImageToFile(image, saveDlg.FileName);
			}
		}

		/// <summary>
		/// Read image from file and write to eeprom (UI accessibility)
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object WriteImageToEEPROM {
			get {
				return "Write image to parameter EEPROM";
			}
			set {
				OpenFileDialog openDlg = new OpenFileDialog();
				openDlg.Filter = "image files (text image files (*.txt)|*.txt|All files (*.*)|*.*";
				openDlg.RestoreDirectory = true;
				if (openDlg.ShowDialog() != DialogResult.OK)
					return;

				// The file is parsed completely before the first EEPROM write, so a malformed file
				// throws before the EEPROM is touched.
				IList<byte> image = this.GetImageFromFile(openDlg.FileName);

				WriteImageToParameterEEPROM(image);
			}
		}

		/// <summary>
		/// Saves the IA parameter EEPROM image to file
		/// </summary>
		public void SaveEEPromImageToFile(System.Collections.Generic.IList<byte> image, string filename) {
			System.IO.StreamWriter  sw = new System.IO.StreamWriter(filename);
			// One decimal byte value per line. GetImageFromFile reads exactly this format back.
			foreach (byte value in image)
				sw.WriteLine(value.ToString());
			sw.Close();
		}

		/// <summary>
		/// Acquires the IA parameter EEPROM image from measurement module
		/// </summary>
		public System.Collections.Generic.IList<byte> GetEEPROMImage() {
			System.Collections.Generic.IList<byte> image = new System.Collections.Generic.List<byte>();
			// 0x2000 is 8192 bytes. A short or long read throws before any byte is converted.
			int numOfPointsToRead = 0x2000;
			IASingleReadMemoryStream streamer = this.CreateCalibrationMemoryStream(numOfPointsToRead);
			int numOfValuesRead = streamer.Read();
			if (numOfPointsToRead != numOfValuesRead)
				throw new ArgumentOutOfRangeException("IA GetEEPROMImage()" );
			
			// Convert.ToByte throws OverflowException for any value outside 0..255 in the stream.
			foreach (int value in streamer.Channel1)
				image.Add(Convert.ToByte(value));

			// The stream is released only on the success path; the exception above leaves it
			// unreleased.
			streamer.Release();

			return image;
		}

		/// <summary>
		/// Gets the IA parameter EEPROM image from file
		/// </summary>
		public System.Collections.Generic.IList<byte> GetImageFromFile(string filename) {
			System.Collections.Generic.IList<byte> image = new System.Collections.Generic.List<byte>();
			System.IO.StreamReader sr = new System.IO.StreamReader(filename);
			string line;
			while ((line = sr.ReadLine()) != null) {
				// Each line must be a decimal number from 0 to 255. An empty or non-numeric line
				// throws FormatException, and a value above 255 throws OverflowException, leaving
				// the image half read.
				image.Add(Convert.ToByte(line));
			}
			sr.Close();

			return image;
		}

		/// <summary>
		/// Store the IA parameter EEPROM image into the eeprom
		/// </summary>
		public void WriteImageToParameterEEPROM(System.Collections.Generic.IList<byte> image) {
			int addr = 0x00;	//parameter offset
			// The image is written one byte per call, starting at address 0. Unlike
			// WriteByteArrayToEEProm, no checksum is compared afterwards, and an image of any
			// length is accepted.
			foreach (byte bt in image) {
				EEPROMWriteByte(addr++, bt);
			}
		}
		#endregion // IA EEPRom image parameter file handling 

		#region ADC Multiplexer selection (Property)

		/// <summary>
		/// Gets or sets the ADC multiplexer selection
		/// </summary>
		[Description("Get or set the ADC multiplexer selection")]
		[Category("IA")]
		public IA_ADCMuxSelection ADCMultiplexer {
			get { return (IA_ADCMuxSelection)GetValue(IA.ValueId.IA_GetSet_AdcMux).intVal;  }
			set { SetValue((int)IA.ValueId.IA_GetSet_AdcMux, (int)value); }
		}
		#endregion // ADCMultiplexer (Property)

		#region Version ReadOnly (Property public)

		/// <summary>
		/// Gets the version of the IA module software (DSP)
		/// </summary>
		[Description("Get the DSP firmware version")]
		[Category("IA")]
		public Version Version {
			get {
				// The module packs four 16-bit fields into one 64-bit value, major in the top 16
				// bits. For example, 0x0001000200030004 gives 1.2.3.4. Convert.ToInt16 throws
				// OverflowException for any field above 32767.
				ulong versionValue = GetValue(IA.ValueId.IA_Get_Version).UInt64Value;
				int majorValue = Convert.ToInt16(versionValue >> 48);
				int minorValue = Convert.ToInt16((versionValue >> 32) & 0xffff);
				int revisionValue = Convert.ToInt16((versionValue >> 16) & 0xffff);
				int buildValue = Convert.ToInt16(versionValue & 0xffff);

				return new Version(majorValue, minorValue, revisionValue, buildValue);
			}
		}
		#endregion // Version ReadOnly (Property public) 

		/// <summary>
		/// For debugging only
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object TestEEPROMWrite {
			get { return "Test EEPROM Write"; }
			set {
				EEPROMWriteByte(1, 0xff);
			}
		}

		/// <summary>
		/// For debugging only
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object Test {
			get { return "Test!!!!!"; }
			set {
				this.SetValue((int)IA.ValueId.IA_GetSet_DebugVar, new EmbValue(0));
			}
		}

		#region EEPROM access
		/// <summary>
		/// Writes the given byte onto the given EEPROM-location on the IA module
		/// </summary>
		public void EEPROMWriteByte(int address, byte value) {
			// The byte goes in bits 32..39 and the address in the low 32 bits. For example,
			// address 0x1E with value 0xFF gives 0xFF0000001E.
			ulong paramValue = (Convert.ToUInt64(value) << 32 ) | Convert.ToUInt64(address);
			SetValue((int)IA.ValueId.IA_GetSet_EEPRomByte, new EmbValue(paramValue));
		}

		/// <summary>
		/// Writes the 4-byte float into the IA eeprom location address to address+3
		/// </summary>
		public void EEPROMWriteFloat(int address, float value) {
			// BitConverter uses host byte order. EEPROMReadFloat decodes with the same
			// BitConverter, so a float written here round-trips only on a host with the same
			// endianness.
			byte[] arr = BitConverter.GetBytes(value);
			WriteByteArrayToEEProm(arr, address);
		}

		/// <summary>
		/// Reads and returns the byte value from the given address from the eeprom of the IA module
		/// </summary>
		public byte EEPROMReadByte(int address) {
			// The address alone is passed as the argument; a read never carries a data byte.
			return (byte)GetValue((int)IA.ValueId.IA_GetSet_EEPRomByte, new EmbValue(address)).ByteValue;
		}

		/// <summary>
		/// Reads and returns the float (4 bytes) from the given address
		/// </summary>
		public float EEPROMReadFloat(int address) {
			// A float occupies 4 bytes, address to address+3, and the read is checksum-verified
			// before decoding.
			return System.BitConverter.ToSingle(ReadByteArrayfromEEProm(address, 4), 0);
		}
		#endregion EEPROM access

		/// <summary>
		/// reads and returns a byte array from the eeprom
		/// </summary>
		public byte[] ReadByteArrayfromEEProm(int startindex, int lenght) {
			Byte[] pbyte = new byte[lenght];
			int i = startindex;
			for (int counter = 0; counter < pbyte.Length; counter++) {
				pbyte[counter] = this.EEPROMReadByte(i++);
			}

			//read back the checksum of the eeprom cell
			int tempchecksum = this.EEPROMGetCheckSum(startindex, lenght);

			//calculate the checksum of the read data
			int calcChecksum = CRC16.CalculateCRC16(pbyte);

			if(!tempchecksum.Equals(calcChecksum))
				throw new Exception("Invalid IA EEPROM Checksum");

			return pbyte;
		}

		/// <summary>
		/// Writes a byte array into the eeprom
		/// </summary>
		public void WriteByteArrayToEEProm(byte[] bar, int startindex) {
			int i = startindex;
			for (int counter = 0; counter < bar.Length; counter++) {
				this.EEPROMWriteByte(i++, bar[counter]);	
			}

			//read back the checksum of the eeprom cell
			int tempchecksum = this.EEPROMGetCheckSum(startindex, bar.Length);

			//calculate the checksum of the read data
			int calcChecksum = CRC16.CalculateCRC16(bar);

			if(!tempchecksum.Equals(calcChecksum))
				throw new Exception("Invalid IA EEPROM Checksum");
		}

		/// <summary>
		/// gets the eeprom cell checksum
		/// </summary>
		public ushort EEPROMGetCheckSum(int startAddress, int length) {

			// The field order here is the reverse of EEPROMWriteByte: the start address goes in
			// the high 32 bits and the length in the low 32 bits. For example, start 0x1E with
			// length 4 gives 0x1E00000004.
			ulong paramValue 	= (Convert.ToUInt64(startAddress) << 32 ) | Convert.ToUInt64(length);

			return (ushort)GetValue((int)IA.ValueId.IA_Get_EEPromchecksum, new EmbValue(paramValue)).IntValue;
			
		}

		#region Parameter storing (methods)
		/// <summary>
		/// Stores digipot parameters in IA EEPROM
		/// </summary>
		public void StoreDigipotParameters(){
			SetValue((int)IA.ValueId.IA_Set_ParameterEEPROMStore, (int)IA.IAParameterEEPROMDestination.DigipotValues );
		}

		/// <summary>
		/// Call method for the designer
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object Call_StoreDigipotParameters {
			get { return "Store Digipot values to EEPROM"; }
			set { StoreDigipotParameters(); }
		}

		/// <summary>
		/// Stores current IA module parameters in EEPROM
		/// </summary>
		public void StoreIAParameters(){
			SetValue((int)IA.ValueId.IA_Set_ParameterEEPROMStore, (int)IA.IAParameterEEPROMDestination.IAParameters );
		}

		/// <summary>
		/// Call method for the designer
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object Call_StoreIAParameters {
			get { return "Store IA parameters to EEPROM"; }
			set { StoreIAParameters(); }
		}

		/// <summary>
		/// Stores DSG parameters in EEPOM
		/// </summary>
		public void StoreDSGParameters(){
			//Write current (DSG) calibration polynoms to EEPROM
			DSG.VGAOffsetPolynomial.WriteToEEprom();
			//Write Current output amp offset to EEPROM
			EEPROMWriteFloat(0x1E, DSG.OutputAmpOffset);

			// This command is sent last, after the direct EEPROM writes above.
			SetValue((int)IA.ValueId.IA_Set_ParameterEEPROMStore, (int)IA.IAParameterEEPROMDestination.DSGParameters );
		}

		/// <summary>
		/// Call method for the designer
		/// </summary>
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object Call_StoreDSGParameters {
			get { return "Store DSG parameters to EEPROM"; }
			set { StoreDSGParameters(); }
		}
		#endregion // Parameter storing (methods)

		#region VGA Gain for channel #1 (Property)
		/// <summary>
		/// Gets or sets the VGA gain for (IA) channel #1 [1..300]
		/// </summary>
		[Description("Get or set the VGA gain for channel #1 [1..300]")]
		[Category("IA")]
		public float VGAGainChannel1 {
			get { return  GetValue(IA.ValueId.IA_GetSet_GainChannel1).fltVal; }
			set {
				if(value < 1.0 || value > 300){
					throw new ArgumentOutOfRangeException(String.Format("VGAGainChannel1 ({0})", value));
				}
				SetValue((int)IA.ValueId.IA_GetSet_GainChannel1, new EmbValue(value));
			}
		}
		#endregion //VGA Gain for channel #1 (Property)

		#region VGA Gain for channel #2 (Property)
		/// <summary>
		/// Gets or sets the VGA gain for (IA) channel #2 [1..300]
		/// </summary>
		[Description("Get or set the VGA gain for channel #2 [1..300]")]
		[Category("IA")]
		public float VGAGainChannel2 {
			get { return  GetValue(IA.ValueId.IA_GetSet_GainChannel2).fltVal; }
			set { 
				if(value < 1.0 || value > 300){
					throw new ArgumentOutOfRangeException(String.Format("VGAGainChannel2 ({0})", value));
				}
				SetValue((int)IA.ValueId.IA_GetSet_GainChannel2, new EmbValue(value));
			}
		}
		#endregion //VGA Gain for channel #2 (Property)

		#region Input50OhmImpedance (Property)

		/// <summary>
		/// Enable Input 50 Ohm impedance for both channels 
		/// </summary>
		[Description("Enable Input 50 Ohm impedance for both channels ")]
		[Category("IA")]
		public Boolean Input50OhmImpedance {
			get {return GetValue(IA.ValueId.IA_GetSet_InputImpedance50Ohm).BooleanValue;}
			set {SetValue((int)IA.ValueId.IA_GetSet_InputImpedance50Ohm, value);}
		}
		#endregion //Input50OhmImpedance (Property)

		#region Input overload (Properties)
		/// <summary>
		/// Gets the actual overload bits and the occured overload bits of Channel 1
		/// </summary>
		[Description("Get Input overload bits (actual, occured) for channel 1")]
		[Category("IA")]
		public int GetOverLoadChannel1 {
			get { return GetValue(IA.ValueId.IA_Get_OVLInputChannel1).intVal; }
		}

		/// <summary>
		/// Resets the occured overload bits for Channel 1
		/// </summary>
		[Description("Reset occured Overload for channel 1")]
		[Category("IA")]
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object ResetOverLoadChannel1_ {
			get { return "ResetOverLoadChannel1()"; }
			set { ResetOverLoadChannel1(); }
		}

		/// <summary>
		/// Gets the actual overload bits and the occured overload bits of Channel 2
		/// </summary>
		[Description("Get Input overload bits (actual, occured) for channel 2")]
		[Category("IA")]
		public int GetOverLoadChannel2 {
			get { return GetValue(IA.ValueId.IA_Get_OVLInputChannel2).intVal; }
		}

		/// <summary>
		/// Resets the occured overload bits for Channel 2
		/// </summary>
		[Description("Reset occured Overload for channel 2")]
		[Category("IA")]
		[Editor(typeof(LanvaVan.Utils.ComponentModel.ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Object ResetOverLoadChannel2_ {
			get { return "ResetOverLoadChannel2()"; }
			set { ResetOverLoadChannel2(); }
		}
		#endregion //Input overload

		#region Digipots
		/// <summary>
		/// The digipots of the module
		/// </summary>
		[Description("The Digitpots on the IA module")]
		[Category("IA")]
		public DigipotIA Digitpots{
			get 
			{
				return _digitpots;
			}
			private set
			{
				_digitpots = value;
			}
		}
		#endregion

		#region InputAttenuation
		/// <summary>
		/// Gets or sets input attenuation for channel1
		/// </summary>
		[Description("Input attenuation for channel1")]
		[Category("IA")]
		public IAAttenuatorSelection InputAttenuationChannel1 {
			get { return (IAAttenuatorSelection)GetValue(IA.ValueId.IA_GetSet_InputAttenuatorChannel1).intVal;  }
			set { SetValue((int)IA.ValueId.IA_GetSet_InputAttenuatorChannel1, (int)value); }
		}

		/// <summary>
		/// Gets or sets input attenuation for channel2
		/// </summary>
		[Description("Input attenuation for channel2")]
		[Category("IA")]
		public IAAttenuatorSelection InputAttenuationChannel2 {
			get { return (IAAttenuatorSelection)GetValue(IA.ValueId.IA_GetSet_InputAttenuatorChannel2).intVal;  }
			set { SetValue((int)IA.ValueId.IA_GetSet_InputAttenuatorChannel2, (int)value); }
		}

		#region GetAttenuatorDivider(IAAttenuatorSelection attn) : double
		internal double GetAttenuatorDivider(IAAttenuatorSelection attn) {
			if(attn == IAAttenuatorSelection.Att1) {
				return 1d;
			}else if(attn == IAAttenuatorSelection.Att2) {
				return 2d;
			}else {
				// Any value other than Att1 or Att2, including an undefined cast, is treated as a
				// divider of 5.
				return 5d;
			}
		}
		#endregion //GetAttenuatorDivider(IAAttenuatorSelection attn) : double

		#region DetermineGain(double requiredGain, IAAttenuatorSelection attn) : double
		internal double DetermineGain(double requiredGain, IAAttenuatorSelection attn) {
			// This compensates for the attenuator. For example, a required gain of 0.3 with Att5
			// gives a VGA gain of 1.5, and 0.7 with Att2 gives 1.4.
			double mGain = GetAttenuatorDivider(attn);
			return requiredGain * mGain;
		}
		#endregion //DetermineGain(double requiredGain, IAAttenuatorSelection attn) : double

		#region DetermineAttenuator(double requiredGain) : IAAttenuatorSelection
		internal IAAttenuatorSelection DetermineAttenuator(double requiredGain) {
			// A gain of 1 or more needs no attenuation. For example, 0.7 selects Att2 and 0.3
			// selects Att5.
			if(requiredGain >= 1 ) {
				return IAAttenuatorSelection.Att1;
			}else if(requiredGain >= 0.5) {
				return IAAttenuatorSelection.Att2;
			}else {
				return IAAttenuatorSelection.Att5;
			}
		}
		#endregion //DetermineAttenuator(double requiredGain) : IAAttenuatorSelection
		#endregion // InputAttenuation

		#region DCBias VDBS (Properties)
		/// <summary>
		/// Gets or sets the corresponding DCBiasVDBS value for channel #1
		/// </summary>
		/// <remarks>Use this property in combination with the DCBiasChannel1 setting 
		/// to obtain the correct DC-Bias (DC Bias Superimpose) when using multisine </remarks>
		public int VDBSChannel1 { 
			get { return GetValue(IA.ValueId.IA_GetSet_VDBSChannel1).intVal; }
			set { SetValue((int)IA.ValueId.IA_GetSet_VDBSChannel1, value); }
		}

		/// <summary>
		/// Gets or sets the corresponding DCBiasVDBS value for channel #2
		/// </summary>
		/// <remarks>Use this property in combination with the DCBiasChannel1 setting 
		/// to obtain the correct DC-Bias (DC Bias Superimpose) when using multisine </remarks>
		public int VDBSChannel2 { 
			get { return GetValue(IA.ValueId.IA_GetSet_VDBSChannel2).intVal; }
			set { SetValue((int)IA.ValueId.IA_GetSet_VDBSChannel2, value); }
		}
		#endregion //DCBias VDBS (Properties)

		#region Adc
		/// <summary>
		/// The Analog to Digital Converter on the module
		/// </summary>
		[Description("The ADC on the IA module")]
		[Category("IA")]
		public AdcIA ADC{
			get 
			{
				return _adc;
			}
			private set
			{
				_adc = value;
			}
		}
		#endregion //Adc

		#region Multipuls generator
		/// <summary>
		/// The Multipuls generator on the module
		/// </summary>
		[Description("The Multi-Pulse Generator on the IA module")]
		[Category("IA")]
		public MultiPulseGeneratorIA MPG{
			get 
			{
				return _mpg;
			}
			private set
			{
				_mpg = value;
			}
		}
		#endregion //Multipuls generator

		#region Digital Signal Generator
		/// <summary>
		/// The Digital Signal Generator on the module
		/// </summary>
		[Description("The Digital Signal Generator on the IA module")]
		[Category("IA")]
		public DigitalSignalGeneratorIA DSG{
			get 
			{
				return _dsg;
			}
			private set
			{
				_dsg = value;
			}
		}
		#endregion // Digital Signal Generator

		#region Overridden properties and methods
		/// <summary>
		/// gets the pointer to the GetValue dispatch function on the module
		/// </summary>
		public override int PointerToMyGetValueMethod {
			get { return GetValue(IA.ValueId.GetFunctionPointerGetValue).intVal; }
		}

		/// <summary>
		/// gets the pointer to the SetValue dispatch function on the module
		/// </summary>
		public override int PointerToMySetValueMethod {
			get { return GetValue(IA.ValueId.GetFunctionPointerSetValue).intVal; }
		}
		#endregion //Overriden properties

		/// <summary>
		/// Resets the module. All settings are set to their default values
		/// </summary>
		public void ResetIA() {
			// The argument value is not used by this command; 0 is sent.
			SetValue((int)IA.ValueId.ResetIA, 0);
		}

		/// <summary>
		/// Creates a memory for writing data to DSP memory
		/// </summary>
		public IAMemoryBootStreamer CreateIABootMemoryStream(System.Array srcArray) {
			// The source array is passed to the streamer; DSP_WriteToBootMemory then writes its
			// full length.
			return new IAMemoryBootStreamer(GetValue(IA.ValueId.IA_Get_CreateBootMemoryStream).intVal, srcArray, _fcl);
		}

		/// <summary>
		/// Creates a memory stream for working with double array complex impedance data
		/// </summary>
		private IADoubleReadMemoryStream CreateDoubleReadMemoryStream(IACommandData.Function f, int nrofPoints) {
			return new IADoubleReadMemoryStream(GetValue(IA.ValueId.IA_Get_CreateCommandMemoryStream).intVal, f, nrofPoints, _fcl);
		}

		/// <summary>
		/// Creates a memory stream for working with single int32 data e.g raw, calibration data
		/// </summary>
		internal IASingleReadMemoryStream CreateCalibrationMemoryStream(int points) {

			IASingleInt32ReadMemoryStream mems = CreateSingleInt32ReadMemoryStream(IACommandData.Function.CALIBRATION_EEPROM_READ, points);
			// The command is built for a calibration EEPROM read so the stream returns the stored
			// parameter bytes.
			mems.Command = IACommandData.BuildCommandData(IACommandData.DSP_RW.DSP_READ, 
				IACommandData.Module.MODULE_CALIBRATION, 
				IACommandData.Function.CALIBRATION_EEPROM_READ);

			return mems;
		}

		/// <summary>
		/// Get the FFT results of channel 1
		/// </summary>
		public IADoubleReadMemoryStream GetFFTResultsChannel1() {
			// Without an argument, two results are read.
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTRESULTS_CH1, 2);
		}

		/// <summary>
		/// Get the FFT results of channel 2
		/// </summary>
		public IADoubleReadMemoryStream GetFFTResultsChannel2() {
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTRESULTS_CH2, 2);
		}

		/// <summary>
		/// Get the FFT results of channel 1
		/// </summary>
		/// <param name="numberOfResults">Specify the number of harmonics to use.
		/// Maximum is the number of harmonics specified to use in the FRA 
		/// measurement object per definition, with a maximum of 10. </param>
		/// <returns></returns>
		public IADoubleReadMemoryStream GetFFTResultsChannel1(int numberOfResults) {
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTRESULTS_CH1, numberOfResults);
		}

		/// <summary>
		/// Get the FFT results of channel 2
		/// </summary>
		/// <param name="numberOfResults">Specify the number of harmonics to use.
		/// Maximum is the number of harmonics specified to use in the FRA 
		/// measurement object per definition, with a maximum of 10. </param>
		/// <returns></returns>
		public IADoubleReadMemoryStream GetFFTResultsChannel2(int numberOfResults) {
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTRESULTS_CH2, numberOfResults);
		}

		/// <summary>
		/// Get the FFT array of channel 1
		/// </summary>
		/// <returns></returns>
		public IADoubleReadMemoryStream GetFFTArrayChannel1() {
			// The FFT array is read as 4096 points.
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTARRAY_CH1, 4096);
		}

		/// <summary>
		/// Get the FFT array of channel 2
		/// </summary>
		/// <returns></returns>
		public IADoubleReadMemoryStream GetFFTArrayChannel2() {
			return CreateDoubleReadMemoryStream(IACommandData.Function.ADC_FFTARRAY_CH2, 4096);
		}

		/// <summary>
		/// Creates a memory stream for retrieving averaged ADC data from channel 1
		/// </summary>
		/// <remarks>Use this stream to get the processed averaged data</remarks>
		public IASingleFloatReadMemoryStream GetAveragedDataChannel1(int nrofPoints) {
			return CreateSingleFloatReadMemoryStream(IACommandData.Function.ADC_AVERAGED_CH1, nrofPoints);
		}

		/// <summary>
		/// Creates a memory stream for retrieving averaged ADC data from channel 2
		/// </summary>
		/// <remarks>Use this stream to get the processed averaged data</remarks>
		public IASingleFloatReadMemoryStream GetAveragedDataChannel2(int nrofPoints) {
			return CreateSingleFloatReadMemoryStream(IACommandData.Function.ADC_AVERAGED_CH2, nrofPoints);
		}

		/// <summary>
		/// Creates a memory stream for retrieving single float data
		/// </summary>
		private IASingleFloatReadMemoryStream CreateSingleFloatReadMemoryStream(IACommandData.Function f, int nrofPoints) {
			return new IASingleFloatReadMemoryStream(GetValue(IA.ValueId.IA_Get_CreateCommandMemoryStream).intVal, f, nrofPoints, _fcl);
		}

		/// <summary>
		/// Creates a memory stream for retrieving single float data
		/// </summary>
		internal IASingleReadMemoryStream CreateSingleReadMemoryStream(IACommandData.Function f, HBufferParameterBase buffer, int nrofPoints) {
			return new IASingleReadMemoryStream(GetValue(IA.ValueId.IA_Get_CreateCommandMemoryStream).intVal, f, buffer, nrofPoints, _fcl);
		}

		/// <summary>
		/// Creates a memory stream for retrieving raw ADC data from channel 1
		/// </summary>
		/// <remarks>Use this stream if you are interested in the raw ADC Data</remarks>
		public IASingleReadMemoryStream GetRawDataChannel1(int nrofPoints) {
			return CreateSingleInt32ReadBlockMemoryStream(IACommandData.Function.ADC_NONAVERAGED_CH1, nrofPoints);
		}

		/// <summary>
		/// Creates a memory stream for retrieving raw ADC data from channel 2
		/// </summary>
		/// <remarks>Use this stream if you are interested in the raw ADC Data</remarks>
		public IASingleReadMemoryStream GetRawDataChannel2(int nrofPoints) {
			return CreateSingleInt32ReadBlockMemoryStream(IACommandData.Function.ADC_NONAVERAGED_CH2, nrofPoints);
		}

		/// <summary>
		/// Creates a memory stream for retrieving single int32 data
		/// </summary>
		private IASingleInt32ReadMemoryStream CreateSingleInt32ReadMemoryStream(IACommandData.Function f, int nrofPoints) {
			return new IASingleInt32ReadMemoryStream(GetValue(IA.ValueId.IA_Get_CreateCommandMemoryStream).intVal, f, nrofPoints, _fcl);
		}

		/// <summary>
		/// Creates a memory stream for retrieving single in32 data
		/// </summary>
		private IAMemoryInt32SingleBlockStream CreateSingleInt32ReadBlockMemoryStream(IACommandData.Function f, int nrofPoints) {
			return new IAMemoryInt32SingleBlockStream(GetValue(IA.ValueId.IA_Get_CreateCommandMemoryStream).intVal, f, nrofPoints, _fcl);
		}

		/// <summary>
		/// The gets the embedded value for the given id 
		/// This methods operations on an IA module, and not on the DSP of the module
		/// </summary>
		private EmbValue GetValue(IA.ValueId id) {
			return base.GetValue((int)id);
		}

		/// <summary>
		/// Overridden from EmbObjectBase
		/// </summary>
		protected override void ReleaseEmbeddedObjects() {
			// Releasing the embedded object is done through a get request.
			GetValue(IA.ValueId.GetReleaseIA);
		}

		/// <summary>
		/// Creates a UI friendly property
		/// </summary>
		[Editor(typeof(IA.MemoryStreamView), typeof(System.Drawing.Design.UITypeEditor))]
		public string ResultStreamers {
			set { }
			get { return "Click button to activate"; }
		}

		#region class MemoryStreamView
		internal class MemoryStreamView : UITypeEditor  {
			public MemoryStreamView() : base() { }
			
			/// <summary>
			/// Holds the memory block streamer type selected by the user.
			/// </summary>
			public class MemoryTypeSpecifier {
				/// <summary>
				/// IA's available memory block streamers
				/// </summary>
				public enum MemoryTypes {
					FFT_Results_Channel1,
					FFT_Results_Channel2,
					FFT_Array_Channel1,
					FFT_Array_Channel2,
					AveragedData_Channel1,
					AveragedData_Channel2,
					RawData_Channel1,
					RawData_Channel2
				}

				private MemoryTypes _type;

				/// <summary>
				/// The required memory type 
				/// </summary>
				public MemoryTypes RequiredType {
					get { return _type; }
					set { _type = value; }
				}
			} //\end class MemoryTypeSpecifier


			public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
				return UITypeEditorEditStyle.Modal;
			}
			
			public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
				// Pop up our special form.
				MemoryTypeSpecifier mts = new MemoryTypeSpecifier();
				// The selection dialog opens on FFT results for channel 1.
				mts.RequiredType = MemoryTypeSpecifier.MemoryTypes.FFT_Results_Channel1;

				LanvaVan.Utils.ComponentModel.QuickWatch qw = new LanvaVan.Utils.ComponentModel.QuickWatch(mts);
				qw.Text = "Select the required result";
				if (qw.ShowDialog() != DialogResult.OK)
					return value;

				// The editor works only when the edited object is an IA; otherwise the value is
				// left unchanged.
				IA ia = context.Instance as IA;
				if (ia == null)
					return value;

				IAMemoryStreamViewer mv = new IAMemoryStreamViewer(CreateStreamer(ia, mts.RequiredType));
				mv.Text =  mts.RequiredType.ToString();
				mv.ShowDialog();


				// Returning null lets the dummy property keep showing its getter text.
				return null;
			}

			private IACommandMemoryStream CreateStreamer(IA ia, MemoryTypeSpecifier.MemoryTypes t) {
				switch(t) {
					case MemoryTypeSpecifier.MemoryTypes.FFT_Results_Channel1:
						return ia.GetFFTResultsChannel1();
						
					case MemoryTypeSpecifier.MemoryTypes.FFT_Results_Channel2:
						return ia.GetFFTResultsChannel2();
						
					case MemoryTypeSpecifier.MemoryTypes.FFT_Array_Channel1:
						return ia.GetFFTArrayChannel1();
						
					case MemoryTypeSpecifier.MemoryTypes.FFT_Array_Channel2:
						return ia.GetFFTArrayChannel2();
						
					case MemoryTypeSpecifier.MemoryTypes.AveragedData_Channel1:
						return ia.GetAveragedDataChannel1(4096);
						
					case MemoryTypeSpecifier.MemoryTypes.AveragedData_Channel2:
						return ia.GetAveragedDataChannel2(4096);

					case MemoryTypeSpecifier.MemoryTypes.RawData_Channel1:
						// 64 * 1024 = 65536 raw points are requested for display.
						return ia.GetRawDataChannel1(64 * 1024);

					case MemoryTypeSpecifier.MemoryTypes.RawData_Channel2:
						return ia.GetRawDataChannel2(64 * 1024);

					default:
						return null;
				}
			}
		}
		#endregion //class MemoryStreamView

		/// <summary>
		/// Initialize the IA module
		/// </summary>
		public void Initialize() {
			// Inputs are set first, then MPD_Mode is cleared, which selects sine mode, the
			// generator is switched off, and then frequency and amplitude are set.
			this.InputSelectionChannel1		= IAInputSelection.EXT;
			this.InputSelectionChannel2		= IAInputSelection.EXT;
			this.MPD_Mode					= false;
			this.Dsg	 					= false;
			this.Frequency	 				= 1000;
			this.Amplitude	 				= 0.0;

			//Cache IA calibration
			this.CalibrationCache.CacheAll();

			//Initialize DSG, MPG settings
			this.DSG.Initialize();
		}



		/// <summary>
		/// Gets or sets the index of the module to use
		/// </summary>
		[Description("Get or set the module index for this impedance analyser module [0..4]")]
		public int ModuleIndex {
			get { return GetValue(IA.ValueId.ModuleIndex).intVal; } 
			set { SetValue((int)IA.ValueId.ModuleIndex, value); }
		}

		#region Coupling (Properties)

		/// <summary>
		/// Gets or sets the input coupling for both channels
		/// </summary>
		[Description("AC/DC Input coupling for both channels")]
		[Category(" F.I.A. - output ")]
		public InputCoupling Coupling {
			get {
				// Any nonzero coupling code reads back as AC; only 0 means DC. The setter writes
				// only 0 or 1.
				if(GetValue(IA.ValueId.IA_GetSet_InputCoupling).intVal == 0) {
					return InputCoupling.DC_Coupled;
				}else {
					return InputCoupling.AC_Coupled;
				}
			} 
			set {
				if(value == InputCoupling.DC_Coupled) {
					SetValue((int)IA.ValueId.IA_GetSet_InputCoupling, 0);
				}else {
					SetValue((int)IA.ValueId.IA_GetSet_InputCoupling, 1);
				}
			}
		}

		#endregion // Coupling

		#region Frequency (Property)

		/// <summary>
		/// Gets or sets the frequency of the DSG
		/// </summary>
		[Description("Get or set the frequency of the DSG")]
		[Category(" F.I.A. - output ")]
		public virtual Double Frequency {
			get { return GetValue(IA.ValueId.DsgFrequency).dblVal; } 
			set {
				// The range is (0, 40e6]: zero is rejected and 40 MHz is accepted.
				CheckWithinLimits("Frequency", value, 0, 40E6, false, true);

				SetValue((int)IA.ValueId.DsgFrequency, new EmbValue(value));
			}
		}

		#endregion // Frequency

		#region Amplitude (Property)

		/// <summary>
		/// Gets or sets the sine-amplitude in Volts
		/// </summary>
		/// <remarks> Maximum amplitude of the software DSG is 5V (pp)</remarks>
		[Category(" F.I.A. - output ")]
		[Description("Get or Set the amplitude (=Vpp/2) in V.")]
		public virtual Double Amplitude {
			get {
				// Amplitude access is serialized on this instance; other properties are not
				// locked.
				lock(this) {
					return GetValue(IA.ValueId.DsgAmplitude).dblVal; 
				}
			} 
			set {
				lock(this) {
					SetValue((int)IA.ValueId.DsgAmplitude, new EmbValue(value));
				}
			}
		}
		#endregion // Amplitude

		#region CustomFrequencyMultiplier1 (Property)
		/// <summary>
		/// Gets or sets the multiply factor for the CustomFrequencyList
		/// </summary>
		[Category(" F.I.A. - output ")]
		[Description("Multiply factor for wave type custom-frequency")]
		public Int32 CustomFrequencyMultiplier1 {
			get {
				return GetValue(IA.ValueId.IA_GetSet_CustomFreqFact1).intVal;
			}
			set {
				SetValue((int)IA.ValueId.IA_GetSet_CustomFreqFact1, new EmbValue(value));
			}
		}
		#endregion //CustomFrequencyMultiplier1 (Property)

		#region CustomFrequencyMultiplier2 (Property)
		/// <summary>
		/// Gets or sets the multiply factor for the CustomFrequencyList
		/// </summary>
		[Category(" F.I.A. - output ")]
		[Description("Multiply factor for wave type custom-frequency")]
		public Int32 CustomFrequencyMultiplier2 {
			get {
				return GetValue(IA.ValueId.IA_GetSet_CustomFreqFact2).intVal;
			}
			set {
				SetValue((int)IA.ValueId.IA_GetSet_CustomFreqFact2, new EmbValue(value));
			}
		}
		#endregion //CustomFrequencyMultiplier2 (Property)

		#region LineFrequencyFilter (Property)
		/// <summary>
		/// Gets or sets the flag for using the lowpass filter for DC calibration and DC non-calibration compensation
		/// </summary>
		[Category(" F.I.A. - output ")]
		[Description("Lowpass filter (switch on f<1 Hz)")]
		public Boolean LineFrequencyFilter {
			get {return GetValue(IA.ValueId.IA_GetSet_InputLPFilter).BooleanValue;}
			set {SetValue((int)IA.ValueId.IA_GetSet_InputLPFilter, value);}
		}
		#endregion //LineFrequencyFilter (Property)

		#region WaveType (Property)
		/// <summary>
		/// Gets or sets the type of wave
		/// </summary>
		[Category(" F.I.A. - output ")]
		public virtual Fra2.WaveType WaveType {
			get {
				switch(this.DSGModeIA) {
					case enDSGModeIA.Sine:
						return LanvaVan.Renteria.Fra2.WaveType.Sine;
					case enDSGModeIA.MultiSine5:
						return LanvaVan.Renteria.Fra2.WaveType.MultiSine5;
					case enDSGModeIA.MultiSine15:
						return LanvaVan.Renteria.Fra2.WaveType.MultiSine15;
					case enDSGModeIA.CustomMultiSine:
						return LanvaVan.Renteria.Fra2.WaveType.CustomMultiSine;
					case enDSGModeIA.MultiPulse:
						throw new InvalidOperationException("Wavetype not applicable in MPD-mode.");
					default:
						throw new ArgumentException("No such dsgmode.");
				}
			} 
			set {
				// The getter runs first and throws InvalidOperationException in multipulse mode,
				// so the wave type cannot be set while MPD_Mode is true; clear MPD_Mode first. An
				// unchanged wave type is skipped, except CustomMultiSine, which is always sent
				// again.
				if(WaveType == value && value != Fra2.WaveType.CustomMultiSine) return;

				switch(value) {
					case Fra2.WaveType.Sine:
						this.DSGModeIA	= IA.enDSGModeIA.Sine;
						break;
					case Fra2.WaveType.MultiSine5:
						this.DSGModeIA	= IA.enDSGModeIA.MultiSine5;
						break;
					case Fra2.WaveType.MultiSine15:
						this.DSGModeIA	= IA.enDSGModeIA.MultiSine15;
						break;
					case Fra2.WaveType.CustomMultiSine:
						this.DSGModeIA = IA.enDSGModeIA.CustomMultiSine;
						break;
					default:
						throw new NotSupportedException("No such wavetype supported.");
				}
			}
		}
		#endregion // WaveType

		#region Dsg (Property)

		/// <summary>
		/// Gets or sets the DSG control state
		/// </summary>
		[Category(" F.I.A. - output ")]
		public virtual Boolean Dsg {
			get {return GetValue(IA.ValueId.Dsg).boolVal;}
			set { SetValue((int)IA.ValueId.Dsg, value);}
		}
		#endregion // Dsg

		#region RunningState

		/// <summary>
		/// Get the current running state
		/// </summary>
		[Category(" F.I.A. - output ")]
		public RunningState RunningState {
			get {
				// Busy is checked first, so Aborted or Finished is reported only once the ADC is
				// Off or Finished.
				if(IsMeasuringBusy) {
					return LanvaVan.Renteria.RunningState.Running;
				}else { 
					// The flag is set by Abort and cleared by Start.
					if(IsAborted) {
						return LanvaVan.Renteria.RunningState.Aborted;
					}else {
						return LanvaVan.Renteria.RunningState.Finished;
					}
				}
			} 
		}
		#endregion //RunningState

		#region IsMeasuringBusy

		/// <summary>
		/// Check whether the ADC is busy
		/// </summary>
		public bool IsMeasuringBusy {
			get {
				AdcGetModeIA mode = this.ADC.Mode;

				// Every ADC mode other than Finished and Off counts as busy.
				if(((mode == AdcGetModeIA.Finished) || (mode == AdcGetModeIA.Stop))) {
					return false;
				}else {
					return true;
				}
			} 
		}
		#endregion // IsMeasuringBusy

		#region IsAborted property

		/// <summary>
		/// True if the adc was aborted
		/// </summary>
		private bool IsAborted {
			get {return _isAborted;} 
			set {_isAborted = value;}
		}
		#endregion // IsAborted property

		#endregion // properties

		#region Methods

        /// <summary>
        /// Gets the latest firmware version which is required
        /// </summary>
        public static Version LatestVersion { get; } = new Version(Settings.Default.MinRequiredFraFirmwareVersion);

		#region Overload_Reset()
		/// <summary>
		/// Resets the occured overload bits of both input channels
		/// </summary>
		public void Overload_Reset() {
			// Each channel is reset independently; either one may be skipped by the bit 0 rule in
			// ResetOverLoadChannelX.
			ResetOverLoadChannel1();
			ResetOverLoadChannel2();
		}
			#endregion

		#region Start()
		/// <summary>
		/// Starts the ADC
		/// </summary>
		public void Start() {
			IsAborted = false;
			ADC.Mode = AdcGetModeIA.Run;
		}
		#endregion // Start()

		#region Abort (public method)

		/// <summary>
		/// Aborts the current measurement
		/// </summary>
		public void Abort() {
			// The flag is set before the stop command, so RunningState reports Aborted as soon as
			// the ADC leaves its busy modes.
			IsAborted = true;
			ADC.Mode = AdcGetModeIA.Stop;  // Stop ADC
		}
		#endregion // Abort (public method)

		#region Finished()
		/// <summary>
		/// Called when the measurement has finished; performs no action
		/// </summary>
		public void Finished() {
		}
		#endregion // Finished()

		#region Helper methods

		#region CheckWithinLimits(...)
		private void CheckWithinLimits(string txt, double value, double min, double max, bool includeMin = true, bool includeMax = true) {
			// This is open-interval logic, and the endpoints are accepted only when allowed. NaN
			// fails every comparison, so it always throws.
			if(!((value > min) && (value < max))) {
				if(includeMin)	{ if(value == min) {return;}}
				if(includeMax)	{ if(value == max) {return;}}
				throw NewException(txt, value, min, max);
			}
		}

		/// <summary>
		/// Returns a new ArgumentOutOfRange exception
		/// </summary>
		private Exception NewException(string txt, double value, double min, double max) {
			return new ArgumentOutOfRangeException(String.Format("Value, {0}, out of range [{1},{2}]", value, min, max));
		}
		#endregion // CheckWithinLimits(...)

		#endregion // Helper methods


		#endregion // methods

		#region VGAGainCompFactorChX (Properties)

		#region GainCompFactorCh1 (Property)
		/// <summary>
		/// Gets or sets the gain compensation factor for Channel #1
		/// </summary>
		[Description("Get or set the gain compensation factor for channel #1")]
		[Category("IA")]
		public float GainCompFactorCh1 {
			get { return  GetValue(IA.ValueId.IA_GetSet_GainCompFactorCh1).fltVal; }
			set { 
				//Check Range
				CheckWithinLimits("GainCompFactorCh1", value, 0.5, 1.5);
				
				SetValue((int)IA.ValueId.IA_GetSet_GainCompFactorCh1, new EmbValue(value));
			}
		}
		#endregion //GainCompFactorCh1 (Property)

		#region GainCompFactorCh2 (Property)
		/// <summary>
		/// Gets or sets the gain compensation factor for Channel #2
		/// </summary>
		[Description("Get or set the gain compensation factor for channel #2")]
		[Category("IA")]
		public float GainCompFactorCh2 {
			get { return GetValue(IA.ValueId.IA_GetSet_GainCompFactorCh2).fltVal; } 
			set {
				//Check Range
				CheckWithinLimits("GainCompFactorCh2", value, 0.5, 1.5);

				SetValue((int)IA.ValueId.IA_GetSet_GainCompFactorCh2, new EmbValue(value));
			}
		}
		#endregion //GainCompFactorCh2 (Property)

		#endregion // VGAGainCompFactorChX (Properties)

		#region ADC-DAC-Related (Properties)

		#region AdcSamplingFrequency (Property)

		/// <summary>
		/// Gets or sets the Sampling frequency
		/// </summary>
		[Description("Get or set the Sampling frequency")]
		[Category("Acquisition")]
		public virtual double AdcSamplingFrequency {
			get { return GetValue(IA.ValueId.IA_GetSet_SamplingFrequency).dblVal; }
			set { 
				//Check (within limits)
				CheckWithinLimits("AdcSamplingFrequency", value, 0, 8388608d, false, true);

				SetValue((int)IA.ValueId.IA_GetSet_SamplingFrequency, new EmbValue(value));
			}
		}

		#endregion // AdcSamplingFrequency

		#region NumberOfSamples (Property)

		/// <summary>
		/// Gets or sets the number of samples to acquire
		/// </summary>
		[Description("Get or set number of samples to acquire")]
		[Category("Acquisition")]
		public int NumberOfSamples {
			// Convert.ToInt32 throws if the module reports a count above int.MaxValue.
			get { return Convert.ToInt32(GetValue(IA.ValueId.IA_GetSet_NumberOfSamples).UInt32Value); }
			// Convert.ToUInt32 throws OverflowException for negative values before anything is
			// sent.
			set { SetValue((int)IA.ValueId.IA_GetSet_NumberOfSamples, new EmbValue(Convert.ToUInt32(value))); }
		}
		#endregion // NumberOfSamples

		#region ADCFrequencyMode (Property)

		/// <summary>
		/// Gets or sets the ADC frequency mode
		/// </summary>
		[Description("Set or get the ADC Frequency mode")]
		[Category("Acquisition")]
		public ADCSamplingFrequencyModes ADCFrequencyMode {
			get { return (ADCSamplingFrequencyModes)GetValue(IA.ValueId.IA_GetSet_ADCFrequencyMode).intVal; }
			set { SetValue((int)IA.ValueId.IA_GetSet_ADCFrequencyMode, new EmbValue((Int32)value)); }
		}
		#endregion // ADCFrequencyMode

		#region AddsPerPoint (Property)

		/// <summary>
		/// Gets or sets the adds per point property
		/// </summary>
		[Description("Set or get the AddsPerPoint")]
		[Category("Averaging")]
		public int AddsPerPoint {
			get { return Convert.ToInt32(GetValue(IA.ValueId.IA_GetSet_AddsPerPoint).UInt32Value); }
			// Negative values throw OverflowException in Convert.ToUInt32.
			set { SetValue((int)IA.ValueId.IA_GetSet_AddsPerPoint, new EmbValue(Convert.ToUInt32(value))); }
		}
		#endregion // AddsPerPoint

		#region CyclesPerPoint (Property)

		/// <summary>
		/// Gets or sets the number of cycles per point property
		/// </summary>
		[Description("Set or get the Number of cycles to average")]
		[Category("Averaging")]
		public int CyclesPerPoint {
			get { return Convert.ToInt32(GetValue(IA.ValueId.IA_GetSet_CyclesPerPoint).UInt32Value); }
			// Negative values throw OverflowException in Convert.ToUInt32.
			set { SetValue((int)IA.ValueId.IA_GetSet_CyclesPerPoint, new EmbValue(Convert.ToUInt32(value))); }
		}
		#endregion // CyclesPerPoint

		#region CyclesInAveragedData (Property)

		/// <summary>
		/// Gets or sets the number of cycles in the averaged data
		/// </summary>
		[Description("Set or get the number of cycles in the Average output buffer")]
		[Category("Averaging")]
		public virtual int CyclesInAveragedData {
			get { return Convert.ToInt32(GetValue(IA.ValueId.IA_GetSet_CyclesInAvgBuffer).UInt32Value); }
			// Negative values throw OverflowException in Convert.ToUInt32.
			set { SetValue((int)IA.ValueId.IA_GetSet_CyclesInAvgBuffer, new EmbValue(Convert.ToUInt32(value))); }
		}
		#endregion // CyclesInAveragedData

		#region InterpolationPoints (Property)

		/// <summary>
		/// Gets or sets the Number of interleavepoints
		/// </summary>
		[Description("Set or get the Number of interleavepoints for multipoint undersampling")]
		[Category("Averaging")]
		public int InterLeavePoints {
			get { return Convert.ToInt32(GetValue(IA.ValueId.IA_GetSet_InterLeavePoints).UInt32Value); }
			// Negative values throw OverflowException in Convert.ToUInt32.
			set { SetValue((int)IA.ValueId.IA_GetSet_InterLeavePoints, new EmbValue(Convert.ToUInt32(value))); }
		}
		#endregion // InterpolationPoints

		#region MeasuredDCBiasChannel1 + MeasureADCBiasChannel1() + MeasureADCBiasChannel1(seconds) - for debugging only !!

		/// <summary>
		/// Compute the DC value during the last linePeriodTime
		/// </summary>
		[Obsolete("For debugging only", true)]
		public double MeasuredDCBiasChannel1 { 
			get { return MeasureADCBiasChannel1(); }
		}

		/// <summary>
		/// Compute the DC value during the last linePeriodTime
		/// </summary>
		[Obsolete("For debugging only", true)]
		public double MeasuredDCBiasChannel2 { 
			get { return MeasureADCBiasChannel2(); }
		}

		/// <summary>
		/// Compute the DC value during the last linePeriodTime
		/// </summary>
		public double MeasureADCBiasChannel1() {
			// One line period is measured. The microsecond value from TheRenteria is scaled to
			// seconds here and back to microseconds later.
			double seconds = Convert.ToDouble(TheRenteria.DefaultInstance.LinePeriodTimeInMicroseconds()) * 1.0E-06;
			
			return MeasureADCBiasChannel1(seconds);
		}

		/// <summary>
		/// Compute the DC value during the last linePeriodTime
		/// </summary>
		public double MeasureADCBiasChannel2() {
			double seconds = Convert.ToDouble(TheRenteria.DefaultInstance.LinePeriodTimeInMicroseconds()) * 1.0E-06;

			return MeasureADCBiasChannel2(seconds);
		}

		/// <summary>
		/// Compute the DC value during a specific period (in seconds)
		/// </summary>
		public double MeasureADCBiasChannel1(double seconds) {
			return MeasureADCBiasChannel(seconds, (int)IA.ValueId.IA_Get_ADCDCBiasChannel1);
		}

		/// <summary>
		/// Compute the DC value during a specific period (in seconds)
		/// </summary>
		public double MeasureADCBiasChannel2(double seconds) {
			return MeasureADCBiasChannel(seconds, (int)IA.ValueId.IA_Get_ADCDCBiasChannel2);
		}

		/// <summary>
		/// Compute the DC value during a specific period (in seconds)
		/// </summary>
		private double MeasureADCBiasChannel(double seconds, int getValueId) {
			// Seconds are converted to whole microseconds, rounded. For example, 0.02 s becomes
			// 20000. Values above about 2147 s overflow Convert.ToInt32.
			int usTime = Convert.ToInt32(seconds * 1000000);

			EmbValue usTimeValue = new EmbValue((int)usTime);

			double ret = GetValue(getValueId, usTimeValue).dblVal;

			// A NaN from the module is turned into an exception rather than passed on as a result.
			if(Double.IsNaN(ret)) {
				throw new ArgumentException("IA.MeasureADCBiasChannel returns NaN");
			}
			return ret;
		}
		#endregion // MeasureADCBiasChannel1(seconds)

		#region DCBiasAdcOffsetChannel1 + 2 (Property)
		/// <summary>
		/// Gets or sets the DC Bias ADC offset value for Channel 1
		/// </summary>
		[Description("Get or set the DC Bias ADC Offset Value for Channel1 on Volts ")]
		[Category("IA")]
		public float DCBiasAdcOffsetChannel1 {
			get {return GetValue(IA.ValueId.IA_GetSet_DCBiasAdcOffsetChannel1).fltVal;}
			set { 
				//Check Range
				CheckWithinLimits("DCBiasAdcOffsetChannel1", value, -0.5, 0.5);
				SetValue((int)IA.ValueId.IA_GetSet_DCBiasAdcOffsetChannel1, new EmbValue(value));
			}
		}

		/// <summary>
		/// Gets or sets the DC Bias ADC offset value for Channel 2
		/// </summary>
		[Description("Get or set the DC Bias ADC Offset Value for Channel2 on Volts ")]
		[Category("IA")]
		public float DCBiasAdcOffsetChannel2 {
			get {return GetValue(IA.ValueId.IA_GetSet_DCBiasAdcOffsetChannel2).fltVal;}
			set { 
				//Check Range
				CheckWithinLimits("DCBiasAdcOffsetChannel2", value, -0.5, 0.5);
				SetValue((int)IA.ValueId.IA_GetSet_DCBiasAdcOffsetChannel2, new EmbValue(value));
			}
		}
		#endregion //DCBiasAdcOffsetChannel1 + 2 (Property)

		#endregion // ADC-related (Properties)

		#region DCBias (Properties)

		#region DCBiasChannel X (Property)
		/// <summary>
		/// Gets or sets the DC Bias value for channel #1 [-10.035..+10.035] [V]
		/// </summary>
		[Description("Get or set the DC Bias Value for Channel1 on Volts ")]
		[Category("IA")]
		public float DCBiasChannel1 {
			get {
				return GetValue(IA.ValueId.IA_GetSet_DCBiasChannel1).fltVal;
			} 
			set {
				// Out-of-range values are clamped, not rejected. For example, 12.0 is sent as
				// 10.035. Only NaN still reaches the exception in CheckWithinLimits.
				if(value < -10.035f) {
					value = -10.035f;
				}
				if(value > 10.035f) {
					value = 10.035f;
				}
				//Check Range
				CheckWithinLimits("DCBiasChannel1", value, -10.035, 10.035);

				SetValue((int)IA.ValueId.IA_GetSet_DCBiasChannel1, new EmbValue(value));
			}
		}

		/// <summary>
		/// Gets or sets the DC Bias value for channel #2 [-10.035..+10.035] [V]
		/// </summary>
		[Description("Get or set the DC Bias Value for Channel2 on Volts ")]
		[Category("IA")]
		public float DCBiasChannel2 {
			get { return GetValue(IA.ValueId.IA_GetSet_DCBiasChannel2).fltVal; } 
			set {
				// Clamped to ±10.035 like channel 1; NaN still throws below.
				if(value < -10.035f) {
					value = -10.035f;
				}
				if(value > 10.035f) {
					value = 10.035f;
				}

				//Check Range
				CheckWithinLimits("DCBiasChannel2", value, -10.035, 10.035);

				SetValue((int)IA.ValueId.IA_GetSet_DCBiasChannel2, new EmbValue(value));
			}
		}
		#endregion // DCBiasChannel X (Property)

		#region DCBiasOffsetChannel X (Property)
		/// <summary>
		/// Gets or sets the DC Bias Offset.
		/// </summary>
		[Description("Get or set the DC Bias Offset Value for Channel1 on Volts ")]
		[Category("IA")]
		public float DCBiasOffsetChannel1 {
			get { return GetValue(IA.ValueId.IA_GetSet_DCBiasOffsetChannel1).fltVal; } 
			set {
				//Check Range
				CheckWithinLimits("DCBiasOffsetChannel1", value, -10.035, 10.035);
				SetValue((int)IA.ValueId.IA_GetSet_DCBiasOffsetChannel1, new EmbValue(value));
			}
		}

		/// <summary>
		/// Gets or sets the DC Bias Offset.
		/// </summary>
		[Description("Get or set the DC Bias Offset Value for Channel2 on Volts ")]
		[Category("IA")]
		public float DCBiasOffsetChannel2 {
			get {return GetValue(IA.ValueId.IA_GetSet_DCBiasOffsetChannel2).fltVal;}
			set { 
				//Check Range
				CheckWithinLimits("DCBiasOffsetChannel2", value, -10.035, 10.035);
				SetValue((int)IA.ValueId.IA_GetSet_DCBiasOffsetChannel2, new EmbValue(value));
			}
		}
		#endregion // DCBiasOffsetChannel X (Property)

		#endregion // DCBias

		#region DSGModeIA (Property protected)

		/// <summary>
		/// Sets or returns the wave-type
		/// </summary>
		protected enDSGModeIA DSGModeIA {
			get {return (enDSGModeIA)GetValue(IA.ValueId.DsgMode).intVal;} 
			set {SetValue((int)IA.ValueId.DsgMode, (Int32)value);}
		}
		#endregion // DSGModeIA (Property protected)

		#region MPD_Mode (Property)
		/// <summary>
		/// Gets or sets whether we are using the IA for MPD
		/// </summary>
		public Boolean MPD_Mode {
			get {
				if(this.DSGModeIA != enDSGModeIA.MultiPulse) {
					return false;
				}else {
					return true;
				}
			} 
			set {
				if(value == true) {
					this.DSGModeIA = IA.enDSGModeIA.MultiPulse;
				}else {
					// Turning MPD mode off always selects a single sine, not whatever multisine
					// was active before MPD mode.
					this.DSGModeIA = IA.enDSGModeIA.Sine;
				}
			}
		}
		#endregion // MPD_Mode

		#region ResetOverLoadChannelX()
		/// <summary>
		/// Resets the overload bits of channel #1
		/// </summary>
		public void ResetOverLoadChannel1() {
			// The reset command is sent only when bit 0 of the overload word is clear. While bit 0
			// is set, the call silently does nothing and the occurred bits stay latched.
			if((GetOverLoadChannel1 & 1) == 0) {
				SetValue((int)IA.ValueId.IA_Set_ResetOVLInputChannel1, 0);
			}
		}

		/// <summary>
		/// Resets the overload bits of channel #2
		/// </summary>
		public void ResetOverLoadChannel2() {
			// Same rule as channel 1: no reset is sent while bit 0 of the overload word is set.
			if((GetOverLoadChannel2 & 1) == 0) {
				SetValue((int)IA.ValueId.IA_Set_ResetOVLInputChannel2, 0);
			}
		}
		#endregion //ResetOverLoadChannelX()

		#region Firmware loading methods

		/// <summary>
		/// read the firmware into bytearray
		/// </summary>
		public static byte[] DSP_ConvertFileToBytestream(string fileName) {
			// Each line holds one byte in hexadecimal. Unlike the parameter image files, which are
			// decimal, this uses a different format.
			string[] buf  = System.IO.File.ReadAllLines(fileName);

			byte[] dspBytes = new byte[buf.Length];

			//convert to bytestream and reverse
			//bits from 0 1 2 3 4 5 6  7
			//     to 7 6 5 4 3 2 1  0
			for(int i = 0; i < dspBytes.Length; i++) {
				// Each byte is bit-reversed after parsing. For example, 0x01 becomes 0x80 and 0x0F
				// becomes 0xF0. A non-hex line throws FormatException.
				dspBytes[i] = LanvaVan.Utils.BitReverser.Reverse(Convert.ToByte(buf[i], 16));
			}

			return dspBytes;
        }

		/// <summary>
		/// Write firmware to the dsp
		/// </summary>
		public static void DSP_WriteToBootMemory(IA ia, byte[] byteBuffer) {
			IAMemoryBootStreamer imbh = ia.CreateIABootMemoryStream(byteBuffer);
			// The whole buffer is streamed before the reset, so the DSP restarts on complete
			// firmware.
			imbh.Write(byteBuffer.Length);
			// The reset comes after the download so the module runs the new firmware. The streamer
			// is released only after the reset.
			ia.ResetIA();	//reset ia after firmware download
			imbh.Release();
		}
		#endregion // Firmware loading methods
	}
}
