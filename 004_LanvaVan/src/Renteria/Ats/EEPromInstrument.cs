using System;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Base class for the instrument specific EEPROM data.
    /// </summary>
    /// <remarks>
    /// This is the layout descriped in document EEPROM_Layout.doc.
    /// </remarks>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EEPromInstrument
    {
        /// <summary>
        /// Byte array ClassProperty.
        /// </summary>
        /// <value>byte array</value>
        [System.ComponentModel.Description("Header as array.")]
        public byte[] ByteArray
        {
            get { return _bytes; }
            set { _bytes = value; }
        }
        protected byte[] _bytes;

        private EEPromMainNonAtsModuleList _nonAtsModules;
        private C_Constants _C1C2Constants;

        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="bytesSpecificdata"></param>
        public EEPromInstrument(byte[] bytesSpecificdata)
        {
            // The buffer is shared, not copied, so every setter below writes straight into the
            // caller's array. It must be assigned before the support checks, because the derived
            // overrides they call may read it.
            _bytes = bytesSpecificdata;
            // create Non Ats devices if the langth of this eeprom class happens to have enough bytes to support them
            if (HasNonAtsDeviceSupport)
                CreateNonAtsModules();
            // create C1C2 constants if the langth of this eeprom class happens to have enough bytes to support them
            if (HasC1C2ConstantsSupport)
                InitializeC1C2ConstantSupport(bytesSpecificdata);
        }

        /// <summary>
        /// This creates an instance of a derived class (EEPromuaRenteriaIII, EEPromRenteriaInstrument). 
        /// </summary>
        /// <param name="eeprom"></param>
        /// <returns></returns>
        public static EEPromInstrument CreateEEPromInstrument(EEProm eeprom)
        {
            // The instrument type is read from the specific data array, not from other fields of
            // the EEProm.
            return CreateEEPromInstrument(eeprom.SpecificDataArray);
        }

        /// <summary>
        /// This creates an instance of a derived class (EEPromuaRenteriaIII, EEPromRenteriaInstrument). 
        /// </summary>
        /// <remarks>This looks at the first byte (i.e. enum instrument) and instanciates the correct eeprom class.</remarks>
        /// <param name="bytesSpecificdata"></param>
        /// <returns></returns>
        public static EEPromInstrument CreateEEPromInstrument(byte[] bytesSpecificdata)
        {
            // Byte 0 holds the instrument id; an unknown id maps to Instrument.Error and yields a
            // plain base instance instead of throwing.
            Instrument inst = ToInstrument(bytesSpecificdata);
            return CreateEEPromInstrument(bytesSpecificdata, inst);
        }

        /// <summary>
        /// This creates an instance of a derived class (EEPromuaRenteriaIII, EEPromRenteriaInstrument). 
        /// </summary>
        /// <param name="bytesSpecificdata"></param>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public static EEPromInstrument CreateEEPromInstrument(byte[] bytesSpecificdata, Instrument instrument)
        {
            EEPromInstrument eeInstrument = null;
            switch (instrument)
            {
                case Instrument.µRenteria_III:
                case Instrument.µRenteria_III_FRA:
                case Instrument.CT797:
                    eeInstrument = new EEPromuRenteriaIII(bytesSpecificdata);
                    break;
                case Instrument.Renteria:
                    eeInstrument = new EEPromRenteriaInstrument(bytesSpecificdata);
                    break;
                case Instrument.UpdateBox:
                    eeInstrument = new EEPromUpdateBox(bytesSpecificdata);
                    break;
                case Instrument.Systat:
                    eeInstrument = new EEPromSystat(bytesSpecificdata);
                    break;
                case Instrument.ECI10M_E:
                case Instrument.ECI10M_I:
                    eeInstrument = new EEPromCba(bytesSpecificdata);
                    break;
                // Error gets the base class, whose support flags are all false, so it exposes only
                // the raw bytes, version and instrument.
                case Instrument.Error:
                    eeInstrument = new EEPromInstrument(bytesSpecificdata);
                    break;
                default:
                    // Reached only for enum members that have no EEPROM class here.
                    throw new ArgumentException(String.Format("Cannot create EEPromInstrument class of type {0}", instrument));
            }
            // Setting Instrument writes byte 0 and raises the change event only if the stored byte
            // differs; at this point nobody has subscribed yet.
            eeInstrument.Instrument = instrument;
            return eeInstrument;
        }

        /// <summary>
        /// Layout version for this instrument.
        /// </summary>
        public LayoutVersion Version
        {
            get
            {
                // Byte 1 holds the layout version. An undefined value reads as Version_Error
                // rather than throwing, so bad data can still be shown.
                if (Enum.IsDefined(typeof(LayoutVersion), _bytes[1]))
                    return (LayoutVersion)Enum.ToObject(typeof(LayoutVersion), _bytes[1]);
                else
                    return LayoutVersion.Version_Error;
            }
            set
            {
                // Version_Error is a read-only marker and is never written to the buffer.
                if (value == LayoutVersion.Version_Error)
                    throw new ArgumentException("Invalid property value!");
                // Only a real change raises SpecificDataChanged, so an unchanged assignment does
                // not mark the data as modified.
                if (_bytes[1] != (byte)value)
                {
                    _bytes[1] = (byte)value;
                    OnSpecificDataChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Upgrades this class to the most recent layouts version.
        /// </summary>
        /// <param name="currentVersion"></param>
        protected virtual void UpgradeToLatestVersion(LayoutVersion currentVersion)
        {
        }

        /// <summary>
        /// Tests whether the layout of this EEProm is valid.
        /// </summary>
        /// <returns>true iff layout of this EEProm is valid</returns>
        public virtual bool IsLayoutValid
        {
            // The base never claims a valid layout; derived classes decide.
            get { return false; }
        }

        /// <summary>
        /// Gets/sets the NovaReady ClassProperty on this instrument.
        /// </summary>
        /// <value>NovaReady type</value>
        public virtual NovaReady NovaReady
        {
            get { throw new NotSupportedException("Unable to determine Novaready in base class"); }
            set { throw new NotSupportedException("Unable to determine Novaready in base class"); }
        }

        /// <summary>
        /// Bytes with no matching NovaReady value map to Unspecified instead of failing.
        /// </summary>
        protected NovaReady ToNovaReady(byte value)
        {
            foreach (object o in Enum.GetValues(typeof(NovaReady)))
            {
                if (Convert.ToByte(o) == value)
                    return (NovaReady)o;
            }
            return NovaReady.Unspecified;
        }

        /// <summary>
        /// Gets/sets the instrument type ClassProperty on this instrument.
        /// </summary>
        /// <value>Instrument type</value>
        public virtual Instrument Instrument
        {
            get { return ToInstrument(_bytes[0]); }
            set
            {
                if (_bytes[0] != Convert.ToByte(value))
                {
                    _bytes[0] = Convert.ToByte(value);
                    OnSpecificDataChanged(new EventArgs());
                }
            }
        }

        #region module support

        /// <summary>
        /// Gets the main module of the instrument.
        /// </summary>
        /// <returns></returns>
        public virtual RenteriaModule GetMainModule()
        {
            throw new NotSupportedException("EEPromInstrument.GetMainModule()");
        }


        /// <summary>
        /// Sets the main module of the instrument.
        /// </summary>
        public virtual void SetMainModule(RenteriaModule m)
        {
            throw new NotSupportedException("EEPromInstrument.SetMainModule()");
        }
        #endregion

        /// <summary>
        /// Conv byte to instrument.
        /// </summary>
        /// <param name="specificData"></param>
        /// <returns></returns>
        public static Instrument ToInstrument(byte[] specificData)
        {
            return ToInstrument(specificData[0]);
        }

        /// <summary>
        /// Tests whether the supplied instrument id is known as instrument the software supports.
        /// </summary>
        /// <param name="Value">instrument id as supplied by c1</param>
        /// <returns>Instrument as known by this software</returns>
        public static Instrument ToInstrument(byte Value)
        {
            // This is a linear scan over the enum values, so an id matches only if it is an exact
            // member value.
            foreach (Instrument option in Enum.GetValues(typeof(Instrument)))
            {
                if (Convert.ToByte(option) == Value)
                    return option;
            }
            return Instrument.Error;
        }

        #region non-ats modules

        /// <summary>
        /// This looks at the eeprom contents and creates the list of attached non-ats modules.
        /// </summary>
        public void CreateNonAtsModules()
        {
            // The list is built on the same buffer at the derived offset, so module edits write in
            // place. Going through the property also hooks the change event.
            NonAtsModules = new EEPromMainNonAtsModuleList(Offset_NonAtsDevices, ByteArray);
        }

        public EEPromMainNonAtsModuleList NonAtsModules
        {
            get { return _nonAtsModules; }
            set
            {
                // Unhook the old list before replacing it, so a discarded list no longer raises
                // change events on this instance.
                if (_nonAtsModules != null)
                    _nonAtsModules.NonAtsChanged -= new ValueEventHandler<int>(_nonAtsModules_NonAtsChanged);
                _nonAtsModules = value;
                if (_nonAtsModules != null)
                    _nonAtsModules.NonAtsChanged += new ValueEventHandler<int>(_nonAtsModules_NonAtsChanged);
            }
        }

        public virtual bool HasNonAtsDeviceSupport
        {
            get { return false; }
        }

        /// <summary>
        /// This is read only when HasNonAtsDeviceSupport is true; otherwise the access throws.
        /// </summary>
        protected virtual int Offset_NonAtsDevices
        {
            get { throw new NotSupportedException("Non-ATS devices not supported"); }
        }

        #endregion

        #region cabinet

        /// <summary>
        /// True iff this eeprom supports cabinet settings.
        /// </summary>
        public virtual bool SupportsCabinet
        {
            get { return false; }
        }

        /// <summary>
        /// Each cabinet offset throws unless a derived class supports cabinets; check
        /// SupportsCabinet first.
        /// </summary>
        protected virtual int Offset_CabinetNumber
        {
            get { throw new NotSupportedException("Cabinet number not supported"); }
        }

        protected virtual int Offset_CabinetPosition
        {
            get { throw new NotSupportedException("Cabinet position not supported"); }
        }

        protected virtual int Offset_CabinetType
        {
            get { throw new NotSupportedException("Cabinet type not supported"); }
        }
        /// <summary>
        /// Represents the CabinetNumber ClassProperty on this instrument.
        /// </summary>
        /// <value>int value</value>
        public virtual ushort CabinetNumber
        {
            get
            {
                // The number is stored big-endian in two bytes, so the bytes are swapped before
                // BitConverter reads them as little-endian. For example, bytes 0x01 0x02 give 258.
                return BitConverter.ToUInt16(EcoConvert.SwapBytes(_bytes, Offset_CabinetNumber, 2), 0);
            }
            set
            {
                UpgradeToLatestVersion(Version);
                // Written big-endian the same way: 258 becomes 0x01 0x02. Both bytes are compared
                // so the event fires only on a real change.
                byte[] b = EcoConvert.SwapBytes(BitConverter.GetBytes(value));
                if (b[0] != _bytes[Offset_CabinetNumber] || b[1] != _bytes[Offset_CabinetNumber + 1])
                {
                    b.CopyTo(_bytes, Offset_CabinetNumber);
                    OnSpecificDataChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Represents the CabinetPostion ClassProperty on this instrument.
        /// </summary>
        /// <value>char value</value>
        public virtual char CabinetPostion
        {
            get { return (char)_bytes[Offset_CabinetPosition]; }
            set
            {
                UpgradeToLatestVersion(Version);
                // The position is a single byte; chars above 255 are truncated by the cast to
                // byte.
                if (_bytes[Offset_CabinetPosition] != value)
                {
                    _bytes[Offset_CabinetPosition] = (byte)value;
                    OnSpecificDataChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Represents the CabinetType ClassProperty on this instrument.
        /// </summary>
        /// <value>Cabinet type</value>
        public virtual InstrumentId.CabinetTypes CabinetType
        {
            get
            {
                byte b = _bytes[Offset_CabinetType];
                // An undefined stored byte throws on read, unlike Version, which falls back to an
                // error value.
                if (!Enum.IsDefined(typeof(LanvaVan.Renteria.RenteriaHardware.InstrumentId.CabinetTypes), (int)b))
                    throw new System.ComponentModel.InvalidEnumArgumentException("Enum not supported (CabinetType)");
                return (LanvaVan.Renteria.RenteriaHardware.InstrumentId.CabinetTypes)b;
            }
            set
            {
                UpgradeToLatestVersion(Version);
                if (_bytes[Offset_CabinetType] != (byte)(int)value)
                {
                    _bytes[Offset_CabinetType] = (byte)(int)value;
                    OnSpecificDataChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// CasingNumber and Prefix exist only on derived layouts.
        /// </summary>
        public virtual int CasingNumber
        { get { throw new NotSupportedException("casing number not supported"); } }

        public virtual string Prefix
        { get { throw new NotSupportedException("casing number not supported"); } }

        #endregion

        #region C1C2 constants

        /// <summary>
        /// Reads the c1c2 constants supported on some instruments (not by uautolib III mainboards yet though).
        /// </summary>
        public C_Constants C1C2Constants
        {
            get
            {
                // The constants are available only when supported; otherwise the getter throws
                // instead of returning null.
                if (!HasC1C2ConstantsSupport)
                    throw new ApplicationException("Not available");
                return _C1C2Constants;
            }
            private set
            {
                _C1C2Constants = value;
            }
        }

        public virtual bool HasC1C2ConstantsSupport
        {
            get { return false; }
        }

        protected virtual int Offset_C1C2Constants
        {
            get { throw new NotSupportedException("C1/C2 constants not supported"); }
        }

        protected virtual int Length_C1C2Constants
        {
            get { throw new NotSupportedException("C1/C2 constants not supported"); }
        }

        public void CreateC1C2ConstantSupport()
        {
            InitializeC1C2ConstantSupport(_bytes);
        }
        protected void InitializeC1C2ConstantSupport(byte[] bytesSpecificdata)
        {
            // The constants are copied into their own array, so edits reach the buffer only
            // through the ContentChanged handler below.
            byte[] c1c2_constants = new byte[Length_C1C2Constants];
            for (int i = 0; i < c1c2_constants.Length; ++i)
                c1c2_constants[i] = bytesSpecificdata[i + Offset_C1C2Constants];
            // Fixed-point parsing of the constant bytes; the arguments 5 and true are passed as
            // given.
            EEPromFixedPointArray fpa = new EEPromFixedPointArray(5, true, c1c2_constants);
            fpa.ContentChanged += new ValueChangeEventHandler<int>(_C1C2Constants_ContentChanged);

            // This calls GetMainModule, which throws in the base, so any class that enables C1C2
            // support must override it.
            C1C2Constants = new C_Constants(fpa, ModuleDataBase.HighestC1CurrentRange(GetMainModule()));
        }

        /// <summary>
        /// This creates a new instrument id. The id consists of serial number and instrument type.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="dioDecoderSerial">iff instrument has a dio and has recorded its serial number there, this function tests that a value is present and does not default to serialnumber (is possibly 0) </param>
        /// <returns>newly created instrument id</returns>
        public virtual InstrumentId CreateInstrumentId(int serialNumber, int dioDecoderSerial)
        {
            // A nonzero DIO decoder serial takes precedence; zero means it was not recorded, so
            // the given serial number is used.
            if (dioDecoderSerial != 0)
                serialNumber = dioDecoderSerial;
            return CreateInstrumentId(serialNumber);

        }
        public virtual InstrumentId CreateInstrumentId(int serialNumber)
        {
            return new InstrumentId(serialNumber, this);
        }
        #endregion

        #region change event

        public event EventHandler SpecificDataChanged;

        /// <summary>
        /// RaisesSpecificDataChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnSpecificDataChanged(EventArgs e)
        {
            // Copy the handler to a local before invoking it if subscriptions can change from
            // another thread.
            if (SpecificDataChanged != null)
                SpecificDataChanged(this, e);
        }

        private void _nonAtsModules_NonAtsChanged(object sender, ValueEventArgs<int> e)
        {
            OnSpecificDataChanged(new EventArgs());
        }

        private void _C1C2Constants_ContentChanged(object sender, ValueChangeEventArgs<int> e)
        {
            // OldValue carries the index within the constants block and Value carries the new
            // content; only the low byte is written back. For example, index 3 goes to
            // Offset_C1C2Constants + 3.
            _bytes[Offset_C1C2Constants + e.OldValue] = (byte)(e.Value & 0xff);
            OnSpecificDataChanged(new EventArgs());
        }
        #endregion
    }
}
