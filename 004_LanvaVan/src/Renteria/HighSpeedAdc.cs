/*
 * Defines the abstract base for high-speed ADC modules, together with a packed register value, the
 * gain and channel enumerations, and a helper that makes sure named output signal arrays exist on
 * a command. Concrete modules supply the settings object, its converter and the memory size.
 * CreateHighSpeedSettings(bool) builds a settings object through the abstract factory and, when
 * asked and the embedded object is an Adc750, fills it from that device. IsAvailable asks
 * AtsSupport, through the module's function-call layer, whether the module is present. The command
 * helper adds each missing signal array once and leaves existing ones in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria
{
    [Serializable()]
    public abstract class HighSpeedAdc : HRenteriaModuleBase
    {

        #region Public types

        [Serializable()]
        public struct SoftReg : IConvertible
        {
            private readonly byte _byteVal;

            /// <summary>
            /// Packs the low two bits of each argument into one byte, with ad1 in bits 0 to 1 and
            /// ad2 in bits 2 to 3, so the value always lies from 0 to 15. Example: ad1 = 5 gives 5
            /// &amp; 3 = 1, and ad2 = 2 gives (2 &amp; 3) &lt;&lt; 2 = 8, so the value is 9; any
            /// higher bits of either argument are dropped.
            /// </summary>
            public SoftReg(ushort ad1, ushort ad2)
            {
                _byteVal = (byte)(ad1 & 3);
                _byteVal |= (byte)((ad2 & 3) << 2);
            }
            public byte Value
            {
                get { return this._byteVal; }
            }
            /// <summary>
            /// Combines the string EcoConvert returns for the nibble with the decimal value in
            /// parentheses.
            /// </summary>
            public override string ToString()
            {
                string binval = LanvaVan.Utils.EcoConvert.ConvertNibbleToBinarystring(_byteVal);
                return string.Format("{0} ({1})", binval, _byteVal);
            }

            #region IConvertible Members

            /// <summary>
            /// Reports Double although the stored value is a byte; the numeric To* methods below
            /// convert that byte, while ToBoolean, ToChar, ToDateTime, ToDecimal and ToType throw
            /// ApkException.
            /// </summary>
            public System.TypeCode GetTypeCode()
            {
                return TypeCode.Double;
            }

            public double ToDouble(IFormatProvider provider)
            {
                return Convert.ToDouble(_byteVal);
            }

            public bool ToBoolean(IFormatProvider provider)
            {
                throw new ApkException("The method or operation is not implemented.");
            }

            public byte ToByte(IFormatProvider provider)
            {
                return _byteVal;
            }

            public char ToChar(IFormatProvider provider)
            {
                throw new ApkException("The method or operation is not implemented.");
            }

            public DateTime ToDateTime(IFormatProvider provider)
            {
                throw new ApkException("The method or operation is not implemented.");
            }

            public decimal ToDecimal(IFormatProvider provider)
            {
                throw new ApkException("The method or operation is not implemented.");
            }

            public short ToInt16(IFormatProvider provider)
            {
                return Convert.ToInt16(_byteVal);
            }

            public int ToInt32(IFormatProvider provider)
            {
                return Convert.ToInt32(_byteVal);
            }

            public long ToInt64(IFormatProvider provider)
            {
                return Convert.ToInt64(_byteVal);
            }

            /// <summary>
            /// The packed value never exceeds 15, so this conversion cannot overflow.
            /// </summary>
            public sbyte ToSByte(IFormatProvider provider)
            {
                return Convert.ToSByte(_byteVal);
            }

            public float ToSingle(IFormatProvider provider)
            {
                return Convert.ToSingle(_byteVal);
            }

            /// <summary>
            /// Ignores the provider and returns the same text as ToString().
            /// </summary>
            public string ToString(IFormatProvider provider)
            {
                return ToString();
            }

            public object ToType(Type conversionType, IFormatProvider provider)
            {
                throw new ApkException("The method or operation is not implemented.");
            }

            public ushort ToUInt16(IFormatProvider provider)
            {
                return Convert.ToUInt16(_byteVal);
            }

            public uint ToUInt32(IFormatProvider provider)
            {
                return Convert.ToUInt32(_byteVal);
            }

            public ulong ToUInt64(IFormatProvider provider)
            {
                return Convert.ToUInt64(_byteVal);
            }

            #endregion
        }

        public enum GainSelect
        {
            Gain1	 = 0,
            Gain25	 = 1,
            Gain5	 = 2,
            Gain10	 = 3,
            Gain20	 = 4,
            Gain100	 = 5,
            none     = 6,
        }

        public enum Channel1Select
        {
            Internal = 0,
            External = 1,
        }

        public enum Channel2Select
        {
            Internal = 0,
            External = 1,
        }

        public struct ChannelAndGainStructure
        {
            public int channelSelection;
            public int gainSelection;
        }

        #endregion

        #region Constructor

        protected HighSpeedAdc(int index) : base(index) {}
        #endregion

        #region Abstract members

        public abstract HighSpeedAdcSettings CreateHighSpeedSettings();
        public abstract HighSpeedSettingsConverter GetSettingsConverter();
        public abstract int MaxPointsMemory { get; }

        #endregion

        #region Other members

        /// <summary>
        /// Returns false when the embedded object is not an EmbObjectBase, because the AtsSupport
        /// query needs its FunctionCallLayer; otherwise the answer comes from AtsSupport for this
        /// module type and Index.
        /// </summary>
        protected bool IsAvailable(int moduleType)
        {
            if (this.EObjectBase as EmbObjectBase == null)
                return false;
            AtsSupport ats = new AtsSupport(moduleType, Index, 2, (this.EObjectBase as EmbObjectBase).FunctionCallLayer);
            return ats.IsAvailable();
        }

        /// <summary>
        /// When copySettings is false or the embedded object is not an Adc750, the result keeps
        /// whatever defaults the concrete CreateHighSpeedSettings gives it.
        /// </summary>
        public HighSpeedAdcSettings CreateHighSpeedSettings(bool copySettings)
        {
            HighSpeedAdcSettings hsAdcSettings = CreateHighSpeedSettings();
            if (copySettings && (this.EObjectBase as Adc750) != null)
            {
                hsAdcSettings.CopySettingsFrom(this.EObjectBase as Adc750);
            }
            return hsAdcSettings;
        }

        /// <summary>
        /// Gives the largest raw AD word; the base returns the full 16-bit range, and derived
        /// modules may override it.
        /// </summary>
        public virtual UInt16 MaxAdWord
        {
            get
            {
                return UInt16.MaxValue; //65535
            }
        }

        #endregion
    }

    #region HighSpeedAdcCommandHelper

    public sealed class HighSpeedAdcCommandHelper
    {
        /// <summary>
        /// Returns the array called name, first adding an empty output Signal array with its parent
        /// set when none exists, so repeated calls with the same name add it only once.
        /// </summary>
        static ICommandParameter GetOrCreateSignalArray(IExecCommand parent, CommandParameters13 dataArrays, string name)
        {
            if (!dataArrays.Contains(name))
            {
                CommandParameterDataArray newSignal = new CommandParameterDataArray(name, 
                    new ParameterObject<List<double>>(new List<double>(0)),
                    IParameterDirection.Out, ParameterType.Signal);
                newSignal.Parent = parent;
                dataArrays.Add(newSignal);
            }
            return dataArrays[name]; 
        }

        /// <summary>
        /// Ensures that every name in args exists; duplicate names or names already present add
        /// nothing, and an empty args does nothing.
        /// </summary>
        public static void GetOrCreateSignalArray(IExecCommand parent, CommandParameters13 dataArrays, params string[] args )
        {
            foreach (string name in args)
                GetOrCreateSignalArray(parent, dataArrays, name);
        }
    }

    #endregion
}
