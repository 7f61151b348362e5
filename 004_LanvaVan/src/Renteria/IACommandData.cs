/*
 * Declares the stream base that pairs an embedded memory stream with a DSP command word, and the
 * helper that composes that word. The constructor ORs a read flag, the ADC module and the caller's
 * function into one value and stores it on the embedded object, together with the double-read
 * flag. Derived streams then set their buffers and DefaultNrOfPointsToRead, which the
 * parameterless Read and DumpData reuse.
 */
using LanvaVan.Renteria.Apk;
namespace LanvaVan.Renteria
{
    public abstract class IACommandMemoryStream : IAMemoryStream
    {
        public enum ValueIdCms
        {
            GetSet_Command = 20,
            GetSet_DoubleRead = 21
        }

        private int _defaultNrOfPointsToRead;

        /// <summary>
        /// The base constructor runs first, so the stream is initialized before Command and
        /// DoubleRead are sent. Every stream built here is a read from the ADC module; only the
        /// function varies.
        /// </summary>
        internal IACommandMemoryStream(int handle, IACommandData.Function function, bool doubleRead, FunctionCallLayer fcl)
            : base(handle, fcl)
        {
            Command = IACommandData.BuildCommandData(IACommandData.DSP_RW.DSP_READ, IACommandData.Module.MODULE_ADC, function);
            DoubleRead = doubleRead;
        }
        internal uint Command
        {
            get
            {
                return GetValue((int)ValueIdCms.GetSet_Command).UInt32Value;
            }
            set
            {
                SetValue((int)ValueIdCms.GetSet_Command, new EmbValue(value));
            }
        }
        private bool DoubleRead
        {
            get
            {
                return GetValue((int)ValueIdCms.GetSet_DoubleRead).boolVal;
            }
            set
            {
                SetValue((int)ValueIdCms.GetSet_DoubleRead, value);
            }
        }
        /// <summary>
        /// Unlike Command and DoubleRead, this value is kept on the host only, and derived
        /// constructors set it to the buffer size they allocate.
        /// </summary>
        public int DefaultNrOfPointsToRead
        {
            get
            {
                return _defaultNrOfPointsToRead;
            }
            protected set
            {
                _defaultNrOfPointsToRead = value;
            }
        }
        /// <summary>
        /// A read of the DefaultNrPointsToRead and returns the number of read points.
        /// </summary>
        public int Read()
        {
            // Read(int) is virtual, so a derived override such as a block-wise reader also handles
            // this call.
            return Read(DefaultNrOfPointsToRead);
        }
        /// <summary>
        /// A dump of the DefaultNrOfPointsToRead.
        /// </summary>
        public void DumpData()
        {
            DumpData(DefaultNrOfPointsToRead);
        }
        public abstract void DumpHostData();
    }

    internal class IACommandData
    {
        internal enum DSP_RW : uint
        {
            DSP_WRITE = 0x00000000,
            DSP_READ = 0x10000000
        }

        internal enum Module : uint
        {
            MODULE_ADC = 0x00000000,
            MODULE_DSG = 0x01000000,
            MODULE_MPD = 0x02000000,
            MODULE_DIGIPOT = 0x03000000,
            MODULE_CALIBRATION = 0x06000000
        }

        internal enum Function : uint
        {
            ADC_FFTRESULTS_CH1 = 0x00100000,
            ADC_FFTRESULTS_CH2 = 0x00200000,
            ADC_FFTARRAY_CH1 = 0x00300000,
            ADC_FFTARRAY_CH2 = 0x00400000,
            ADC_AVERAGED_CH1 = 0x00500000,
            ADC_AVERAGED_CH2 = 0x00600000,
            ADC_NONAVERAGED_CH1 = 0x00700000,
            ADC_NONAVERAGED_CH2 = 0x00800000,
            CALIBRATION_EEPROM_READ = 0x00200004
        }

        /// <summary>Build the command up as follows.
        /// 
        /// 3			   2              1  1      0							
        /// 1	            8 7	           4   3      0
        /// +---------------------------------------+
        /// |RW|	Mod.|    Function       |   Variant |
        /// +---------------------------------------+
        /// </summary>
        internal static uint BuildCommandData(IACommandData.DSP_RW readWrite, IACommandData.Module module, IACommandData.Function function)
        {
            // The three enums occupy disjoint bits, so OR acts as addition: DSP_READ | MODULE_ADC
            // | ADC_AVERAGED_CH1 gives 0x10000000 | 0 | 0x00500000 = 0x10500000.
            return (uint)readWrite | (uint)module | (uint)function;
        }
    }
}
