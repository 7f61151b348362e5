using LanvaVan.Renteria.Apk;
using System;
using System.ComponentModel;
using System.Linq;


namespace LanvaVan.Renteria
{
    /// <summary>
    /// Represents the embedded EQCM measurement module.
    /// </summary>
    public class Eqcm : EmbObjectBase
    {

        /// <summary>
        /// Enum which represents all possible value identifiers including get/set value pointers.
        /// </summary>
        public enum ValueId : int
        {
            /// <summary>
            /// These numbers are the value ids passed to the device, so changing one changes which
            /// device value is read or written.
            /// </summary>
            Status = 0,
            Frequency = 1,
            DrivingForce = 2,
            Temperature = 3,
            ModuleIndex = 4,
            Release = 5,
            FrequencyOffset = 6,
            DrivingForceOffset = 7,
            GetValuePointer = 200,
            SetValuePointer = 201
        }

        /// <summary>
        /// This is only a local flag set by Initialize. Nothing here checks or changes the device
        /// state.
        /// </summary>
        private bool _isInitialized;


        /// <summary>
        /// Constructor to create a new Eqcm class object with its own FCL.
        /// </summary>
        public Eqcm( FunctionCallLayer fcl)
            : base(fcl)
        {
            // Indices are set up before the embedded object is created, so that creation and every
            // later GetValue or SetValue call work on an initialised base.
            InitializeIndices(FGH.Eqcm.GroupId, FGH.Eqcm.FunctionId.SetValue, FGH.Eqcm.FunctionId.GetValue);
            //Create the embedded object in the APK device
            _handle = this.CreateEmbeddedObject((short)FGH.Eqcm.FunctionId.Create);
        }

        /// <summary>
        /// Constructor to create an new Eqcm object with its own FCL using a module index
        /// as parameter.
        /// </summary>
        /// <param name="moduleIndex">Module index to use</param>
        public Eqcm(int moduleIndex, FunctionCallLayer fcl)
            : this(fcl)
        {
            // The module index is only written after the chained constructor has created the
            // device object, because the value goes to that object.
            this.ModuleIndex = moduleIndex;
        }

        /// <summary>
        /// An object to an embedded object has to implement the release function so the embedded object
        /// can be released from the APK device.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // Release is done by reading the Release value id; the read itself asks the device to
            // free the object, and its returned value is ignored.
            this.GetValue((int)ValueId.Release);
        }

        /// <summary>
        /// Gets the initialization status of the eqcm object.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Marks this eqcm object as initialized.
        /// </summary>
        public void Initialize()
        {
            _isInitialized = true;
        }

        /// <summary>
        /// Gets the frequency value measured in Hz by the EQCM module.
        /// </summary>
        [Description("The corrected frequency measured by the eqcm module")]
        public Int32 DeltaFrequency
        {
            get
            {
                // Each access reads a new value from the device; nothing is cached.
                return GetValue((int)ValueId.Frequency).intVal;
            }

        }

        /// <summary>
        /// Gets or sets the frequency Offset used to correct the measured eqcm frequency.
        /// </summary>
        [Description("The frequency offset used to correct the frequency measured by the eqcm module")]
        public Int32 FrequencyOffset
        {
            get
            {
                // cast the value to an int
                return (int)GetValue((int)ValueId.FrequencyOffset).intVal;
            }
            set
            {
                // The offset goes to the device, which uses it to correct the frequency returned
                // by DeltaFrequency.
                SetValue((int)ValueId.FrequencyOffset, (int)value);
            }
        }

        /// <summary>
        /// Gets the driving force value measured by the EQCM module.
        /// </summary>
        [Description("Get the driving force measured by the EQCM module")]
        public Int32 DrivingForce
        {
            get
            {
                return GetValue((int)ValueId.DrivingForce).intVal;
            }
        }

        /// <summary>
        /// Gets the temperature value of the EQCM module.
        /// </summary>
        [Description("Get the temperature of the EQCM module")]
        public UInt16 Temperature
        {
            get
            {
                // The temperature comes from the word field of the returned value, not the int
                // field used by the other readings.
                return (ushort)this.GetValue((int)ValueId.Temperature).wordVal;
            }
        }

        /// <summary>
        /// Gets or sets the module index of the EQCM module.
        /// </summary>
        [Description("Get or set the module index for this EQCM module")]
        public Int32 ModuleIndex
        {
            get
            {
                // cast the value to an int
                return (Int32)this.GetValue((int)ValueId.ModuleIndex).intVal;
            }
            set
            {
                this.SetValue((int)ValueId.ModuleIndex, (Int32)value);
            }
        }

        /// <summary>
        /// Gets or sets the status register of the EQCM module.
        /// </summary>
        [Description("Get or set the status register of this eqcm module.\n Bit0 0=On, 1=off.")]
        public byte Status
        {
            get
            {
                return (byte)GetValue((int)ValueId.Status).byteVal;
            }
            set
            {
                // The byte is wrapped in an EmbValue, while the other setters pass an int
                // directly.
                SetValue((int)ValueId.Status, new EmbValue(value));
            }
        }

        /// <summary>
        /// Gets the status of the oscillation
        /// </summary>
        [Description("Gets the status of the oscillation register")]
        public bool IsOscillating
        {
            get
            {
                // Bit 1 of the status register is the oscillation flag, so a status of 3 gives
                // true and 1 gives false. Each call reads the register from the device again.
                return (Status & 2) == 2;
            }
        }

        /// <summary>
        /// Overriden version of the get value pointer.
        /// </summary>
        public override int PointerToMyGetValueMethod
        {
            get
            {
                return GetValue((int)ValueId.GetValuePointer).intVal;
            }
        }

        /// <summary>
        /// Overriden version of the set value pointer.
        /// </summary>
        public override int PointerToMySetValueMethod
        {
            get { return GetValue((int)ValueId.SetValuePointer).intVal; }
        }



    }
}
