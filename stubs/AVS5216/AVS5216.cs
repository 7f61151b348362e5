// Stand-in for AVS5216, the call surface of the spectrometer's native driver, which cannot be had
// here (no device, no native library). It stands for two attached spectrometers, each with a serial
// number, a pixel count, a rising wavelength table, version strings, a stored device name and a
// detector type. A measurement produces one smooth spectrum per scan once the scan's time (the
// integration time times the number of averages) has passed; the stand-in has no trigger input, so
// every trigger mode starts at once. It posts no window messages. The light reaching it passes the
// light source's shutter, wired to the instrument's DIO connector P1 (port A, bit 1, open while
// high): while the instrument's stand-in in the same process holds that line low (see
// stubs/RenteriaStandIn/SpectrometerLines.cs) a measurement sees only the dark offset; with no
// instrument writing it the light passes.
namespace RalraLio.Welderen
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class AVS5216
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct AvsIdentityType
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string m_SerialNumber;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DarkCorrectionType
        {
            public byte m_Enable;
            public byte m_ForgetPercentage;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SmoothingType
        {
            public ushort m_SmoothPix;
            public byte m_SmoothModel;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerType
        {
            public byte m_Mode;
            public byte m_Source;
            public byte m_SourceType;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ControlSettingsType
        {
            public ushort m_StrobeControl;
            public uint m_LaserDelay;
            public uint m_LaserWidth;
            public float m_LaserWaveLength;
            public ushort m_StoreToRam;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MeasConfigType
        {
            public ushort m_StartPixel;
            public ushort m_StopPixel;
            public float m_IntegrationTime;
            public uint m_IntegrationDelay;
            public uint m_NrAverages;
            public DarkCorrectionType m_CorDynDark;
            public SmoothingType m_Smoothing;
            public byte m_SaturationDetection;
            public TriggerType m_Trigger;
            public ControlSettingsType m_Control;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DetectorType
        {
            public byte m_SensorType;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct DeviceConfigType
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public char[] m_aUserFriendlyId;
            public DetectorType m_Detector;
        }

        public enum SENS_TYPE : byte
        {
            SENS_TCD1304 = 1,
            SENS_ILX554 = 2,
            SENS_ILX511 = 3,
        }

        private const int SUCCESS = 0;
        private const int ERR_INVALID_HANDLE = -1;
        private const int ERR_INVALID_PARAMETER = -2;
        private const int ERR_INVALID_SIZE = -3;
        private const int ERR_NOT_INITIALIZED = -4;
        private const int ERR_NO_MEASUREMENT_DATA = -5;
        private const int VERSION_LENGTH = 16;

        /// <summary>
        /// One attached spectrometer and the state of its measurement.
        /// </summary>
        private class Spectrometer
        {
            public string SerialNumber;
            public double[] Lambda;
            public DeviceConfigType Config;
            public bool Active;
            public bool HighResAdc;
            public bool Prepared;
            public MeasConfigType Measurement;
            public Stopwatch Clock = new Stopwatch();
            public short NrOfScans;
            public long ScansRead;
            public bool Dark;

            public Spectrometer(string serialNumber, string storedName, SENS_TYPE sensor, int pixels, double lambda0, double lambda1, double lambda2)
            {
                SerialNumber = serialNumber;
                Lambda = new double[pixels];
                for (int i = 0; i < pixels; i++)
                {
                    Lambda[i] = lambda0 + lambda1 * i + lambda2 * i * i;
                }
                Config.m_aUserFriendlyId = new char[64];
                storedName.CopyTo(0, Config.m_aUserFriendlyId, 0, storedName.Length);
                Config.m_Detector.m_SensorType = (byte)sensor;
            }

            /// <summary>
            /// The scans finished since the measurement began; the clock stops with the measurement.
            /// </summary>
            public long ScansDone()
            {
                double scanTime = Measurement.m_IntegrationTime * Math.Max(1u, Measurement.m_NrAverages);
                long done = (long)(Clock.Elapsed.TotalMilliseconds / scanTime);
                if (NrOfScans > 0)
                {
                    done = Math.Min(done, NrOfScans);
                }
                if (Measurement.m_Control.m_StoreToRam > 0)
                {
                    done = Math.Min(done, Measurement.m_Control.m_StoreToRam);
                }
                return done;
            }

            /// <summary>
            /// Counts at a wavelength: a dark offset and, unless the shutter was closed, a broad
            /// peak, the whole within the ADC range.
            /// </summary>
            public double Counts(double lambda)
            {
                double fullScale = HighResAdc ? 65535d : 16383d;
                double peak = Dark ? 0d : Math.Exp(-Math.Pow((lambda - 560d) / 150d, 2d));
                return 0.02d * fullScale + 0.7d * fullScale * peak;
            }
        }

        private static readonly Spectrometer[] Attached =
        {
            new Spectrometer("1502001U1", "ASM80001", SENS_TYPE.SENS_TCD1304, 3648, 180d, 0.21d, -0.000003d),
            new Spectrometer("1502002U2", string.Empty, SENS_TYPE.SENS_ILX554, 2048, 200d, 0.44d, -0.00002d),
        };

        private static readonly string FpgaVersion = "004.003.000.000";
        private static readonly string FirmwareVersion = "001.004.000.000";
        private static readonly string DllVersion = "9.2.0.0";

        private static bool _initialized;
        private static IntPtr _messageWindow = IntPtr.Zero;

        /// <summary>
        /// The active spectrometer behind a handle (1 for the first attached one), or null.
        /// </summary>
        private static Spectrometer FromHandle(IntPtr a_hDevice)
        {
            long index = a_hDevice.ToInt64() - 1;
            if (!_initialized || index < 0 || index >= Attached.Length || !Attached[index].Active)
            {
                return null;
            }
            return Attached[index];
        }

        public static int AVS_Init(short a_Port)
        {
            _initialized = true;
            return Attached.Length;
        }

        public static int AVS_Done()
        {
            foreach (Spectrometer spectrometer in Attached)
            {
                spectrometer.Active = false;
                spectrometer.Clock.Reset();
            }
            _initialized = false;
            _messageWindow = IntPtr.Zero;
            return SUCCESS;
        }

        public static int AVS_GetNrOfDevices()
        {
            return _initialized ? Attached.Length : ERR_NOT_INITIALIZED;
        }

        /// <summary>
        /// Writes one identity record per attached spectrometer, back to back, when the list size
        /// holds them all; always reports the size they need.
        /// </summary>
        public static unsafe int AVS_GetList(uint a_ListSize, ref uint a_pRequiredSize, ref byte a_pList)
        {
            if (!_initialized)
            {
                return ERR_NOT_INITIALIZED;
            }
            int structSize = Marshal.SizeOf(typeof(AvsIdentityType));
            a_pRequiredSize = (uint)(Attached.Length * structSize);
            if (a_ListSize < a_pRequiredSize)
            {
                return ERR_INVALID_SIZE;
            }
            fixed (byte* list = &a_pList)
            {
                for (int i = 0; i < Attached.Length; i++)
                {
                    AvsIdentityType identity = new AvsIdentityType() { m_SerialNumber = Attached[i].SerialNumber };
                    Marshal.StructureToPtr(identity, (IntPtr)(list + i * structSize), false);
                }
            }
            return Attached.Length;
        }

        public static int AVS_Activate(ref AvsIdentityType a_pDeviceId)
        {
            if (!_initialized)
            {
                return ERR_NOT_INITIALIZED;
            }
            for (int i = 0; i < Attached.Length; i++)
            {
                if (Attached[i].SerialNumber == a_pDeviceId.m_SerialNumber)
                {
                    Attached[i].Active = true;
                    return i + 1;
                }
            }
            return ERR_INVALID_PARAMETER;
        }

        public static int AVS_Deactivate(IntPtr a_hDevice)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            spectrometer.Active = false;
            spectrometer.Clock.Reset();
            return SUCCESS;
        }

        public static int AVS_GetNumPixels(IntPtr a_hDevice, ref ushort a_pNumPixels)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            a_pNumPixels = (ushort)spectrometer.Lambda.Length;
            return SUCCESS;
        }

        /// <summary>
        /// Fills the wavelength of every pixel, starting at the given element.
        /// </summary>
        public static unsafe int AVS_GetLambda(IntPtr a_hDevice, ref double a_pWaveLength)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            fixed (double* waveLength = &a_pWaveLength)
            {
                Marshal.Copy(spectrometer.Lambda, 0, (IntPtr)waveLength, spectrometer.Lambda.Length);
            }
            return SUCCESS;
        }

        /// <summary>
        /// Writes the three version strings, zero-terminated, into buffers of 16 bytes each.
        /// </summary>
        public static unsafe int AVS_GetVersionInfo(IntPtr a_hDevice, ref byte a_pFPGAVersion, ref byte a_pFirmwareVersion, ref byte a_pDLLVersion)
        {
            if (FromHandle(a_hDevice) == null)
            {
                return ERR_INVALID_HANDLE;
            }
            fixed (byte* fpga = &a_pFPGAVersion, firmware = &a_pFirmwareVersion, dll = &a_pDLLVersion)
            {
                WriteVersion(FpgaVersion, fpga);
                WriteVersion(FirmwareVersion, firmware);
                WriteVersion(DllVersion, dll);
            }
            return SUCCESS;
        }

        private static unsafe void WriteVersion(string version, byte* buffer)
        {
            byte[] text = Encoding.ASCII.GetBytes(version);
            for (int i = 0; i < VERSION_LENGTH; i++)
            {
                buffer[i] = i < text.Length ? text[i] : (byte)0;
            }
        }

        public static int AVS_UseHighResAdc(IntPtr a_hDevice, bool a_Enable)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            spectrometer.HighResAdc = a_Enable;
            return SUCCESS;
        }

        public static int AVS_PrepareMeasure(IntPtr a_hDevice, ref MeasConfigType a_pMeasConfig)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            if (a_pMeasConfig.m_StartPixel > a_pMeasConfig.m_StopPixel ||
                a_pMeasConfig.m_StopPixel >= spectrometer.Lambda.Length ||
                a_pMeasConfig.m_IntegrationTime <= 0f)
            {
                return ERR_INVALID_PARAMETER;
            }
            spectrometer.Measurement = a_pMeasConfig;
            spectrometer.Prepared = true;
            return SUCCESS;
        }

        /// <summary>
        /// Starts a measurement of a number of scans (a negative number: until stopped).
        /// </summary>
        public static int AVS_Measure(IntPtr a_hDevice, IntPtr a_hWnd, short a_Nmsr)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            if (!spectrometer.Prepared)
            {
                return ERR_INVALID_PARAMETER;
            }
            spectrometer.NrOfScans = a_Nmsr;
            spectrometer.ScansRead = 0;
            object shutterLine = AppDomain.CurrentDomain.GetData("RenteriaStandIn.DioP1PortA");
            spectrometer.Dark = shutterLine is byte && ((byte)shutterLine & 2) == 0;
            spectrometer.Clock.Restart();
            return SUCCESS;
        }

        public static int AVS_StopMeasure(IntPtr a_hDevice)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            spectrometer.Clock.Stop();
            return SUCCESS;
        }

        /// <summary>
        /// Hands out the next finished scan that has not been read yet, one value per pixel of the
        /// prepared range; with none left it returns an error.
        /// </summary>
        public static unsafe int AVS_GetScopeData(IntPtr a_hDevice, ref uint a_pAveragedCount, ref double a_pSpectrum)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            if (!spectrometer.Prepared || spectrometer.ScansRead >= spectrometer.ScansDone())
            {
                return ERR_NO_MEASUREMENT_DATA;
            }
            spectrometer.ScansRead++;
            MeasConfigType measurement = spectrometer.Measurement;
            a_pAveragedCount = Math.Max(1u, measurement.m_NrAverages);
            fixed (double* spectrum = &a_pSpectrum)
            {
                for (int pixel = measurement.m_StartPixel; pixel <= measurement.m_StopPixel; pixel++)
                {
                    spectrum[pixel - measurement.m_StartPixel] = spectrometer.Counts(spectrometer.Lambda[pixel]);
                }
            }
            return SUCCESS;
        }

        /// <summary>
        /// Writes the device configuration as raw bytes when the given size holds it.
        /// </summary>
        public static unsafe int AVS_GetParameter(IntPtr a_hDevice, uint a_Size, ref uint a_pRequiredSize, ref byte a_pData)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            a_pRequiredSize = (uint)Marshal.SizeOf(typeof(DeviceConfigType));
            if (a_Size < a_pRequiredSize)
            {
                return ERR_INVALID_SIZE;
            }
            fixed (byte* data = &a_pData)
            {
                Marshal.StructureToPtr(spectrometer.Config, (IntPtr)data, false);
            }
            return SUCCESS;
        }

        /// <summary>
        /// Stores the device configuration; it stays with the device until the program ends.
        /// </summary>
        public static int AVS_SetParameter(IntPtr a_hDevice, ref DeviceConfigType a_pData)
        {
            Spectrometer spectrometer = FromHandle(a_hDevice);
            if (spectrometer == null)
            {
                return ERR_INVALID_HANDLE;
            }
            if (a_pData.m_aUserFriendlyId == null || a_pData.m_aUserFriendlyId.Length != 64)
            {
                return ERR_INVALID_PARAMETER;
            }
            spectrometer.Config = a_pData;
            spectrometer.Config.m_aUserFriendlyId = (char[])a_pData.m_aUserFriendlyId.Clone();
            return SUCCESS;
        }

        /// <summary>
        /// Registers the window meant for the driver's messages.
        /// </summary>
        public static int AVS_Register(IntPtr a_hWnd)
        {
            _messageWindow = a_hWnd;
            return SUCCESS;
        }
    }
}
