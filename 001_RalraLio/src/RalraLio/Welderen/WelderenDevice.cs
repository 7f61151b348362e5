/*
 * Wraps one spectrometer reached through the AVS5216 native calls: the constructor activates it by
 * serial number, reads its pixel count, wavelength table, version strings and stored
 * configuration, and fills a measurement configuration with defaults. Most public properties read
 * and write fields of that configuration, so their values reach the device only when
 * StartMeasurement passes it to AVS_PrepareMeasure. StartMeasurement turns wavelength bounds into
 * a pixel range, may widen it by the smoothing width, and starts measuring. A StopMeasurement
 * overload then stops the device, drains the stored scans and trims the widened pixels again.
 * WelderenDeviceHardwareSetup snapshots a subset of these settings and saves or loads it as a
 * data-contract file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace RalraLio.Welderen
{
    public class WelderenDevice : IWelderenDevice, IDisposable
    {
        /// <summary>
        /// Native handle returned by AVS_Activate, kept as a long and wrapped in a new IntPtr for
        /// each native call.
        /// </summary>
        private long Device { get; set; }
        /// <summary>
        /// Measurement configuration that the property accessors below edit in place; it is sent to
        /// the device only by AVS_PrepareMeasure in StartMeasurement.
        /// </summary>
        private AVS5216.MeasConfigType MeasurementData;
        /// <summary>
        /// Passed to AVS_Measure after a cast to short.
        /// </summary>
        public long NrMeasurements { get; set; }
        public string SerialNumber { get; private set; }
        public ushort LambdaSize { get; private set; }
        /// <summary>
        /// Wavelength of each pixel, indexed by pixel number, with LambdaSize entries;
        /// StartMeasurement searches it and StopMeasurement labels points from it.
        /// </summary>
        public List<double> Lambda { get; private set; }
        public string FpgaVersion { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string DllVersion { get; private set; }

        private ushort StartPixel
        {
            get { return MeasurementData.m_StartPixel; }
            set { MeasurementData.m_StartPixel = value; }
        }
        private ushort StopPixel
        {
            get { return MeasurementData.m_StopPixel; }
            set { MeasurementData.m_StopPixel = value; }
        }
        public float IntegrationTime
        {
            get { return MeasurementData.m_IntegrationTime; }
            set { MeasurementData.m_IntegrationTime = value; }
        }
        public float MinimumIntegrationTime { get; private set; }
        public float MaximumIntegrationTime { get; private set; }

        /// <summary>
        /// Keeps the value as given, while the configuration holds only the converted count from
        /// CalculateIntegrationDelay.
        /// </summary>
        private float _integrationDelay;
        public float IntegrationDelay
        {
            get { return _integrationDelay; }
            set
            {
                // Zero is accepted; only negative values throw.
                if (value < 0d)
                    throw new ArgumentException("IntegrationDelay should be positive", "IntegrationDelay");

                _integrationDelay = value;
                MeasurementData.m_IntegrationDelay = CalculateIntegrationDelay(value);
            }
        }
        public uint NrAverages
        {
            get { return MeasurementData.m_NrAverages; }
            set { MeasurementData.m_NrAverages = value; }
        }
        public byte DarkCorrectionEnable
        {
            get { return MeasurementData.m_CorDynDark.m_Enable; }
            set { MeasurementData.m_CorDynDark.m_Enable = value; }
        }
        public byte DarkCorrectionForgetPercentage
        {
            get { return MeasurementData.m_CorDynDark.m_ForgetPercentage; }
            set
            {
                // The type is unsigned, so only values above 100 need rejecting.
                if (value > 100)
                    throw new ArgumentException("Percentage should be between 0 and 100", "DarkCorrectionForgetPercentage");

                MeasurementData.m_CorDynDark.m_ForgetPercentage = value;
            }
        }
        public ushort SmoothingSmoothPix
        {
            get { return MeasurementData.m_Smoothing.m_SmoothPix; }
            set
            {
                // 2048 itself is allowed; this value is also the width StartMeasurement adds on
                // each side and StopMeasurement trims off again.
                if (value > 2048)
                    throw new ArgumentException(string.Format("Number of pixels should be less than {0}", 2048), "SmoothingSmoothPix");

                MeasurementData.m_Smoothing.m_SmoothPix = value;
            }
        }
        public byte SmoothingSmoothModel
        {
            get { return MeasurementData.m_Smoothing.m_SmoothModel; }
            set { MeasurementData.m_Smoothing.m_SmoothModel = value; }
        }
        public byte SaturationDetection
        {
            get { return MeasurementData.m_SaturationDetection; }
            set { MeasurementData.m_SaturationDetection = value; }
        }
        public byte TriggerMode
        {
            get { return MeasurementData.m_Trigger.m_Mode; }
            set { MeasurementData.m_Trigger.m_Mode = value; }
        }
        public byte TriggerSource
        {
            get { return MeasurementData.m_Trigger.m_Source; }
            set { MeasurementData.m_Trigger.m_Source = value; }
        }
        public byte TriggerSourceType
        {
            get { return MeasurementData.m_Trigger.m_SourceType; }
            set { MeasurementData.m_Trigger.m_SourceType = value; }
        }
        private ushort ControlStrobeControl
        {
            get { return MeasurementData.m_Control.m_StrobeControl; }
            set { MeasurementData.m_Control.m_StrobeControl = value; }
        }
        private uint ControlLaserDelay
        {
            get { return MeasurementData.m_Control.m_LaserDelay; }
            set { MeasurementData.m_Control.m_LaserDelay = value; }
        }
        private uint ControlLaserWidth
        {
            get { return MeasurementData.m_Control.m_LaserWidth; }
            set { MeasurementData.m_Control.m_LaserWidth = value; }
        }
        private float ControlLaserWaveLength
        {
            get { return MeasurementData.m_Control.m_LaserWaveLength; }
            set { MeasurementData.m_Control.m_LaserWaveLength = value; }
        }
        private ushort ControlStoreToRam
        {
            get { return MeasurementData.m_Control.m_StoreToRam; }
            set { MeasurementData.m_Control.m_StoreToRam = value; }
        }

        /// <summary>
        /// Starts false, so the constructor's assignment of true reaches AVS_UseHighResAdc.
        /// </summary>
        private bool _useHighResAdc;
        public bool UseHighResAdc
        {
            get
            {
                return _useHighResAdc;
            }
            set
            {
                // The native call is made only when the value changes, so assigning the current
                // value sends nothing to the device.
                if (UseHighResAdc != value)
                {
                    _useHighResAdc = value;
                    AVS5216.AVS_UseHighResAdc(new IntPtr(Device), value);
                }
            }
        }

        /// <summary>
        /// Never changed in this class, so StartMeasurement widens the range whenever there is
        /// room.
        /// </summary>
        private bool _usePixelExtention = true;
        private string _autolabSerialNumber;
        /// <summary>
        /// Set by StartMeasurement and read by StopMeasurement, which trims the extra pixels only
        /// when it is true.
        /// </summary>
        private bool _pixelsExtended = false;

        public bool IsAutolabOemDevice
        {
            get
            {
                return AutolabSerialNumber.StartsWith("ASM8");
            }
        }

        public string AutolabSerialNumber
        {
            get { return _autolabSerialNumber; }
            set
            {
                // Writes to the device only on a change; the constructor fills the backing field
                // directly, so reading the stored name never writes it back.
                if (AutolabSerialNumber != value)
                {
                    _autolabSerialNumber = value;
                    SetAutolabSerialNumber(AutolabSerialNumber);
                }
            }
        }

        public string Name { get; set; }
        public bool IsIdle { get { return State == WelderenDeviceState.Idle; } }
        public WelderenDeviceState State { get; set; }

        /// <summary>
        /// Order matters: native calls need Device from AVS_Activate, and MeasurementData is
        /// replaced with a fresh instance before the defaults below are set into it.
        /// </summary>
        internal WelderenDevice(string serial)
        {
            AVS5216.AvsIdentityType identity = new AVS5216.AvsIdentityType();
            SerialNumber = identity.m_SerialNumber = serial;

            Device = (long)AVS5216.AVS_Activate(ref identity);

            ushort pixelCount = 0;
            AVS5216.AVS_GetNumPixels(new IntPtr(Device), ref pixelCount);
            LambdaSize = pixelCount;
            double[] wavelengths = new double[LambdaSize];
            // The native call fills the managed array through a reference to its first element, so
            // the array must already hold LambdaSize entries.
            AVS5216.AVS_GetLambda(new IntPtr(Device), ref wavelengths[0]);
            Lambda = new List<double>(wavelengths);

            byte[] fpgaV = new byte[16];
            byte[] firmwareV = new byte[16];
            byte[] dllV = new byte[16];
            AVS5216.AVS_GetVersionInfo(new IntPtr(Device), ref fpgaV[0], ref firmwareV[0], ref dllV[0]);

            // Each version buffer is read as single-byte characters up to the first zero byte, or
            // all 16 bytes if there is none; if the first byte is zero the property stays null.
            for (int i = 0; i < 16; i++)
            {
                if (fpgaV[i] == 0)
                    break;
                FpgaVersion += (char)fpgaV[i];
            }

            for (int i = 0; i < 16; i++)
            {
                if (firmwareV[i] == 0)
                    break;
                FirmwareVersion += (char)firmwareV[i];
            }
            for (int i = 0; i < 16; ++i)
            {
                if (dllV[i] == 0)
                    break;
                DllVersion += (char)dllV[i];
            }

            MeasurementData = new AVS5216.MeasConfigType();

            IntegrationTime = 500;
            // Goes through the setter, so the configuration gets CalculateIntegrationDelay(0),
            // which is 1.
            IntegrationDelay = 0;
            NrAverages = 1;
            NrMeasurements = 1;
            DarkCorrectionEnable = 0; //disable dark correction
            DarkCorrectionForgetPercentage = 0;
            SmoothingSmoothModel = 0;
            SmoothingSmoothPix = 0;
            SaturationDetection = 0;
            TriggerMode = 1;
            TriggerSource = 0;
            TriggerSourceType = 0;

            //Control
            ControlStoreToRam = 0x7FFE;

            // Must follow activation because the setter calls the device.
            UseHighResAdc = true;

            AVS5216.DeviceConfigType deviceConfig = GetDeviceConfigType();
            // The friendly id is a char array whose text ends at the first '\0'; with no
            // terminator the name is taken as empty.
            int userFriendlyNameStringEnd = Array.IndexOf<char>(deviceConfig.m_aUserFriendlyId, '\0');
            _autolabSerialNumber = userFriendlyNameStringEnd != -1 ? new string(deviceConfig.m_aUserFriendlyId, 0, userFriendlyNameStringEnd) : string.Empty;
            // A friendly id beginning with "ASM8" becomes the display name; otherwise the hardware
            // serial is used.
            Name = IsAutolabOemDevice ? AutolabSerialNumber : SerialNumber;


            // Minimum integration time depends on the detector: 0.010 for the TCD1304, 1.05 for
            // the ILX554 and ILX511, and 10 for any other sensor.
            switch ((AVS5216.SENS_TYPE)deviceConfig.m_Detector.m_SensorType)
            {
                case AVS5216.SENS_TYPE.SENS_TCD1304:
                    MinimumIntegrationTime = 0.010f;
                    break;
                case AVS5216.SENS_TYPE.SENS_ILX554:
                case AVS5216.SENS_TYPE.SENS_ILX511:
                    MinimumIntegrationTime = 1.05f;
                    break;
                default:
                    MinimumIntegrationTime = 10f;
                    break;
            }
            MaximumIntegrationTime = 600000;

            State = WelderenDeviceState.Idle;
        }

        /// <summary>
        /// The wavelength bounds become pixel indices by linear search, which yields the intended
        /// range when wavelengths rise with pixel index.
        /// </summary>
        public void StartMeasurement(double startWaveLength, double stopWaveLength, float integrationTime, uint nrAverages, byte mode)
        {
            IntegrationTime = integrationTime;
            NrAverages = nrAverages;
            TriggerMode = mode;
            TriggerSource = 0;
            TriggerSourceType = 0;
            StartPixel = 0;
            // Advances to the first pixel whose wavelength is at least startWaveLength, stopping
            // at the last pixel if none is; with wavelengths 200, 201, 202, 203 and a start of
            // 201.5 it stops at pixel 2.
            while (Lambda[StartPixel] < startWaveLength && StartPixel < LambdaSize - 1)
            {
                StartPixel++;
            }

            // Counts down from pixel LambdaSize - 1 to the last pixel whose wavelength is at most
            // stopWaveLength, or to pixel 0.
            StopPixel = (ushort)LambdaSize;
            StopPixel--;
            while (Lambda[StopPixel] > stopWaveLength && StopPixel > 0)
            {
                StopPixel--;
            }

            if (_usePixelExtention)
            {
                // Widens the range by SmoothingSmoothPix on both sides only if both ends stay on
                // the detector; with 3 pixels, range 10..100 and 2048 pixels it becomes 7..103,
                // while a start of 2 leaves it unchanged.
                if ((StartPixel >= SmoothingSmoothPix) && (LambdaSize > SmoothingSmoothPix) &&
                    (StopPixel < (LambdaSize - SmoothingSmoothPix)))
                {
                    StartPixel = (ushort)(StartPixel - SmoothingSmoothPix);
                    StopPixel = (ushort)(StopPixel + SmoothingSmoothPix);
                    _pixelsExtended = true;
                }
                else
                {
                    _pixelsExtended = false;
                }
            }
            else
            {
                _pixelsExtended = false;
            }

            // The configuration is sent first, then measuring starts with the WelderenDevices
            // listener window handle, whose window procedure raises DeviceMessage for
            // measurement-ready messages.
            AVS5216.AVS_PrepareMeasure(new IntPtr(Device), ref MeasurementData);
            AVS5216.AVS_Measure(new IntPtr(Device), WelderenDevices.Instance.Handle, (short)NrMeasurements);
        }

        /// <summary>
        /// Pairs each returned point with referenceIn at its scan number minus one.
        /// </summary>
        public void StopMeasurement(IList referenceIn, out List<int> scan, out List<double> lambda, out List<double> values, out List<double> referenceOut)
        {
            // normal measurement
            StopMeasurement(referenceIn, 1, out scan, out lambda, out values, out referenceOut);
        }

        /// <summary>
        /// For each point the reference index is scan number times step minus one, so with step 2
        /// the points of scan 3 take referenceIn[5]; indices past the end are skipped, so
        /// referenceOut can be shorter than values.
        /// </summary>
        public void StopMeasurement(IList referenceIn, int step, out List<int> scan, out List<double> lambda, out List<double> values, out List<double> referenceOut)
        {
            StopMeasurement(out scan, out lambda, out values);

            var reference = new List<double>();
            if (referenceIn != null)
            {
                scan.ForEach((i) =>
                {
                    int index = i * step - 1;
                    if (index < referenceIn.Count)
                    {
                        // if count is larger than the possible reference index
                        // add data
                        reference.Add(Convert.ToDouble(referenceIn[index]));
                    }
                });
            }
            referenceOut = reference;
        }

        /// <summary>
        /// Returns three parallel lists with one entry per point, all scans concatenated: the scan
        /// number starting at 1, the pixel's wavelength and the measured value.
        /// </summary>
        public void StopMeasurement(out List<int> scan, out List<double> lambda, out List<double> values)
        {
            scan = new List<int>();
            lambda = new List<double>();
            values = new List<double>();
            // Uses the range last sent by StartMeasurement, including any widening.
            int measurementCountPerScan = (MeasurementData.m_StopPixel - MeasurementData.m_StartPixel + 1);

            // One buffer serves every scan; AddRange copies its contents into values before the
            // next read overwrites it.
            double[] data = new double[measurementCountPerScan];
            uint averagedStoredCount = 0;
            int currentScan = 1;
            AVS5216.AVS_StopMeasure(new IntPtr(Device));
            // Reads scans until AVS_GetScopeData returns nonzero, each read supplying
            // measurementCountPerScan values.
            while (AVS5216.AVS_GetScopeData(new IntPtr(Device), ref averagedStoredCount, ref data[0]) == 0)
            {
                values.AddRange(data);
                for (int i = 0; i < measurementCountPerScan; i++)
                {
                    scan.Add(currentScan);
                    lambda.Add(Lambda[MeasurementData.m_StartPixel + i]);
                }
                currentScan++;
            }
            // After the loop currentScan is one past the last scan read, so this leaves the number
            // of scans.
            currentScan--;
            if (_pixelsExtended)
            {
                // Scans are trimmed from last to first so removals never shift a scan not yet
                // handled, and within a scan the tail goes before the head for the same reason;
                // with 97 points per scan and 3 extra pixels, scan 0 loses indices 94..96, then
                // 0..2, keeping 91.
                for (int i = currentScan - 1; i >= 0; i--)
                {
                    int currentIndexStart = i * measurementCountPerScan;
                    scan.RemoveRange(currentIndexStart + measurementCountPerScan - SmoothingSmoothPix, SmoothingSmoothPix);
                    scan.RemoveRange(currentIndexStart, SmoothingSmoothPix);
                    lambda.RemoveRange(currentIndexStart + measurementCountPerScan - SmoothingSmoothPix, SmoothingSmoothPix);
                    lambda.RemoveRange(currentIndexStart, SmoothingSmoothPix);
                    values.RemoveRange(currentIndexStart + measurementCountPerScan - SmoothingSmoothPix, SmoothingSmoothPix);
                    values.RemoveRange(currentIndexStart, SmoothingSmoothPix);
                }
            }
        }

        public AVS5216.DeviceConfigType GetDeviceConfigType()
        {
            // The buffer is sized to the managed struct layout, and a nonzero status from
            // AVS_GetParameter throws before any decoding.
            int configLength = Marshal.SizeOf(typeof(AVS5216.DeviceConfigType));
            uint sizeOfStruct = 0;
            byte[] rawConfiguration = new byte[configLength];
            if (AVS5216.AVS_GetParameter(new IntPtr(Device), (uint)configLength, ref sizeOfStruct, ref rawConfiguration[0]) != 0)
            {
                throw new Exception("Error: Failed getting Welderen Device Configuration Type");
            }
            // The raw bytes go into unmanaged memory so PtrToStructure can build the struct; the
            // memory is freed in finally even if conversion throws.
            IntPtr ptrDevConfig = Marshal.AllocHGlobal(configLength);
            try
            {
                Marshal.Copy(rawConfiguration, 0, ptrDevConfig, configLength);
                return (AVS5216.DeviceConfigType)Marshal.PtrToStructure(ptrDevConfig, typeof(AVS5216.DeviceConfigType));
            }
            finally
            {
                Marshal.FreeHGlobal(ptrDevConfig);
            }
        }

        private void SetAutolabSerialNumber(string userFriendlyName)
        {
            // A terminator is appended and the name is written only if the result is under 64
            // characters, so at most 62 characters of text; longer names are not written and no
            // exception is raised.
            char[] userFriendlyNameCharArray = (userFriendlyName + '\0').ToCharArray();
            if (userFriendlyNameCharArray.Length < 64)
            {
                // The current configuration is read first so only the start of the id array
                // changes and every other parameter is written back as it was.
                AVS5216.DeviceConfigType deviceConfig = GetDeviceConfigType();
                Array.Copy(userFriendlyNameCharArray, deviceConfig.m_aUserFriendlyId, userFriendlyNameCharArray.Length);

                if (AVS5216.AVS_SetParameter(new IntPtr(Device), ref deviceConfig) != 0)
                    throw new Exception("Error: Failed setting Welderen user friendly name.");
            }
        }


        /// <summary>
        /// Each value goes through its property setter, so an out-of-range value throws after the
        /// earlier ones were applied, and UseHighResAdc reaches the device only if it differs.
        /// </summary>
        public void ApplyHardwareSetup(WelderenDeviceHardwareSetup setup)
        {
            Name = setup.Name;
            IntegrationDelay = setup.IntegrationDelay;
            DarkCorrectionEnable = setup.DarkCorrectionEnable;
            DarkCorrectionForgetPercentage = setup.DarkCorrectionForgetPercentage;
            SmoothingSmoothModel = setup.SmoothingModel;
            SmoothingSmoothPix = setup.SmoothingPixels;
            UseHighResAdc = setup.UseHighResAdc;
        }

        #region IDisposable
        public void Dispose()
        {
            AVS5216.AVS_Deactivate(new IntPtr(Device));
        }
        #endregion

        /// <summary>
        /// Converts nanoseconds and truncates toward zero: 0 gives 20.84 × 6 / 125 = 1.0003, stored
        /// as 1, and 100 gives 5.8003, stored as 5.
        /// </summary>
        private static uint CalculateIntegrationDelay(double nanoseconds)
        {
            return (uint)((nanoseconds + 20.84d) * 6d / 125d);
        }
    }

    /// <summary>
    /// Serializable copy of exactly the settings ApplyHardwareSetup restores; the constructor reads
    /// them from any IWelderenDevice.
    /// </summary>
    [DataContract]
    public class WelderenDeviceHardwareSetup
    {
        public WelderenDeviceHardwareSetup(IWelderenDevice device)
        {
            Name = device.Name;
            IntegrationDelay = device.IntegrationDelay;
            DarkCorrectionEnable = device.DarkCorrectionEnable;
            DarkCorrectionForgetPercentage = device.DarkCorrectionForgetPercentage;
            SmoothingModel = device.SmoothingSmoothModel;
            SmoothingPixels = device.SmoothingSmoothPix;
            UseHighResAdc = device.UseHighResAdc;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public float IntegrationDelay { get; set; }
        [DataMember]
        public byte DarkCorrectionEnable { get; set; }
        [DataMember]
        public byte DarkCorrectionForgetPercentage { get; set; }
        [DataMember]
        public byte SmoothingModel { get; set; }
        [DataMember]
        public ushort SmoothingPixels { get; set; }
        [DataMember]
        public bool UseHighResAdc { get; set; }

        /// <summary>
        /// Reading runs on a thread-pool task, so an open or parse error surfaces as a faulted
        /// task.
        /// </summary>
        public static Task<WelderenDeviceHardwareSetup> Load(string fileName)
        {
            return Task.Run<WelderenDeviceHardwareSetup>(() =>
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(WelderenDeviceHardwareSetup));
                // The static lock serializes file access between Load and Save within the process.
                lock (_lock)
                {
                    using (var stream = System.IO.File.OpenRead(fileName))
                    {
                        return (WelderenDeviceHardwareSetup)serializer.ReadObject(stream);
                    }
                }
            });
        }

        /// <summary>
        /// The snapshot is taken on the worker thread, so it reflects the device's values when the
        /// task runs.
        /// </summary>
        public static Task Save(IWelderenDevice device, string fileName)
        {
            return Task.Run(() =>
            {
                var setup = new WelderenDeviceHardwareSetup(device);
                setup.Save(fileName);
            });
        }

        public void Save(string fileName)
        {
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(WelderenDeviceHardwareSetup));
            lock (_lock)
            {
                // FileMode.Create replaces any existing file.
                using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
                    serializer.WriteObject(stream, this);
                }
            }
        }

        static readonly object _lock = new object();
    }
}
