/*
 * Wraps a module's EEPROM specific-data byte array and exposes its first two bytes as typed
 * properties: byte 0 is the layout version and byte 1 is reserved. The constructor keeps the
 * caller's array reference, so every setter writes straight into that same array and
 * SpecificDataArray hands that array back. Derived classes read and write further offsets through
 * the protected field.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Base class for the core EEProm Header structures like RenteriaModule, etc.
    /// </summary>
    
    [System.ComponentModel.Editor(typeof(LanvaVan.Utils.ComponentModel.QuickWatchEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class EEPromModule
    {
        public EEPromModule(byte[] specificData)
        {
            _specificData = specificData;
        }

        /// <summary>
        /// No length check is made, so a getter or setter on an array shorter than the offset it
        /// touches throws IndexOutOfRangeException.
        /// </summary>
        protected byte[] _specificData;

        public byte[] SpecificDataArray
        {
            get { return _specificData; }
        }

        /// <summary>
        /// Gets/sets module version layout.
        /// </summary>
        [System.ComponentModel.Description("Layout version.")]
        [System.ComponentModel.Category("Specific base")]
        public virtual LayoutVersion Version
        {
            get
            {
                if (Enum.IsDefined(typeof(LayoutVersion), _specificData[0]))
                    return (LayoutVersion)_specificData[0];
                else
                    return LayoutVersion.Version_Error;
            }
            set
            {
                // An undefined byte reads back as Version_Error, so that value only marks an
                // unknown layout and is refused here; VersionAsByte writes any byte without this
                // check.
                if (value == LayoutVersion.Version_Error)
                    throw new System.ComponentModel.InvalidEnumArgumentException("");
                _specificData[0] = (byte)value;
            }
        }
        /// <summary>
        /// Gets/sets module version layout.
        /// </summary>
        [System.ComponentModel.Description("Layout version as byte (0=version_0).")]
        [System.ComponentModel.Category("Specific base")]
        public byte VersionAsByte
        {
            get { return _specificData[0]; }
            set { _specificData[0] = value; }
        }
        /// <summary>
        /// Reserved 1 byte member.
        /// </summary>
        [System.ComponentModel.Description("Reserved byte 1.")]
        [System.ComponentModel.Category("Specific base")]
        public virtual byte Reserved1
        {
            get { return _specificData[1]; }
            set { _specificData[1] = value; }
        }
    }
}
