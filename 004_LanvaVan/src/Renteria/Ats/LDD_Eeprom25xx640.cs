/*
 * Two block devices over the local device driver that differ only in their largest buffer size,
 * 8192 for the first class and 128 for the second, and in the driver value ids behind their read
 * and write accessors. The base LDD_BlockDevice is given MaxBufferSize, ReadF and WriteF by these
 * overrides. Each accessor builds its GetSetValueInt32 on first use, bound to this device and its
 * id, and returns that same object on every later call.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// LDD interface for the 25xx640 Eeprom module.
    /// </summary>
    public class LDD_Eeprom25xx640
        : 
            LDD_BlockDevice
    {

        /// <summary>
        /// Both stay null until the ReadF or WriteF getter first runs.
        /// </summary>
        GetSetValueInt32 _readf = null;
        GetSetValueInt32 _writef = null;

        #region Construction

        public LDD_Eeprom25xx640 (FunctionCallLayer fcl)
            :
            base (fcl)
        {
        }

        #endregion


        #region Implementation

        /// <summary>
        /// This limit is fixed per class and does not depend on the FunctionCallLayer passed to the
        /// constructor.
        /// </summary>
        protected override int MaxBufferSize
        {
            get
            {
                return 8192;
            }
        }

        protected override GetSetValueInt32 ReadF
        {
            get
            {
                if (_readf == null)
                {
                    // The value id selects the driver's read function for this part; "Read" is the
                    // name given along with it.
                    _readf = new GetSetValueInt32 (this, (int)ELocalDeviceDriver.ValueId.LDD_ReadEEPROM25xx640, "Read");
                }

                return _readf;
            }

        }

        protected override GetSetValueInt32 WriteF
        {
            get
            {
                if (_writef == null)
                {
                    // The write accessor uses its own value id, so reads and writes go to separate
                    // driver functions.
                    _writef = new GetSetValueInt32 (this, (int)ELocalDeviceDriver.ValueId.LDD_WriteEEPROM25xx640, "Write");
                }

                return _writef;
            }

        }

        #endregion

    }

    /// <summary>
    /// LDD interface for the 93xx46A Eeprom module.
    /// </summary>
    public class LDD_EEProm93xx46A
        :
        LDD_BlockDevice
    {
        /// <summary>
        /// These fields are separate from the other class's fields, so each device instance keeps
        /// its own lazily built accessors.
        /// </summary>
        GetSetValueInt32 _readf = null;
        GetSetValueInt32 _writef = null;

        #region Construction

        public LDD_EEProm93xx46A (FunctionCallLayer fcl)
            :
            base (fcl)
        {
        }

        #endregion


        #region Implementation

        protected override int MaxBufferSize
        {
            get
            {
                // This is the limit reported to the base for this part, far below the 8192 of the
                // other class.
                return 128;
            }
        }

        protected override GetSetValueInt32 ReadF
        {
            get
            {
                if (_readf == null)
                {
                    // The pattern is the same as in the other class: build once, then reuse. Only
                    // the value id differs.
                    _readf = new GetSetValueInt32 (this, (int)ELocalDeviceDriver.ValueId.LDD_ReadEEPROM93xx46A, "Read");
                }

                return _readf;
            }

        }

        protected override GetSetValueInt32 WriteF
        {
            get
            {
                if (_writef == null)
                {
                    _writef = new GetSetValueInt32 (this, (int)ELocalDeviceDriver.ValueId.LDD_WriteEEPROM93xx46A, "Write");
                }

                return _writef;
            }
        }

        #endregion

    }
}
