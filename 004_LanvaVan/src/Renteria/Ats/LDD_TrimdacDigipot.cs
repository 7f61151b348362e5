/*
 * Abstract base for integer trim DAC and digipot drivers. Subclasses give their word width through
 * BitSize and override Read or Write for what the device supports; otherwise both throw
 * NotSupportedException.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Integer based LDD implementation.
    /// </summary>
    public abstract class LDD_TrimdacDigipot
        :
            LocalDeviceDriver<int>
    {

        #region Construction

        public LDD_TrimdacDigipot(FunctionCallLayer fcl) : base(fcl)
        {
        }

        #endregion


        #region Implementation

        /// <summary>
        /// Width of one device word in bits, for example 9 in the AD8842 subclass.
        /// </summary>
        protected abstract int BitSize
        {
            get;
        }

        /// <summary>
        /// Overridden, not supported.
        /// </summary>
        public override int Read(out int data, int bitsize, int offset = 0)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overridden, not supported.
        /// </summary>
        public override int Write(int data, int bitsize, int offset = 0)
        {
            throw new NotSupportedException();
        }
        #endregion


        #region Usage

        /// <summary>
        /// Delegates unchanged, so the embedded object is the ELocalDeviceDriver that
        /// LocalDeviceDriver builds.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return base.CreateEmbeddedObject(fcl);
        }
        #endregion

    }
}
