using System;
using System.Diagnostics.CodeAnalysis;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
/// <summary>
    /// GetSetValue 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
    public class Dac164GetSetValue : EmbObjectBase {
        /// <summary>
        /// Value indices understood by the embedded object. They must match the embedded side.
        /// </summary>
        internal const int Index_Get_Release = 0;
        internal const int Index_GetSet_Word = 1;
        internal const int Index_Get_FunctionPointerGetValue = 200;
        internal const int Index_Get_FunctionPointerSetValue = 201;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanvaVan.Renteria.Dac164GetSetValue"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="fcl">The FCL.</param>
        public Dac164GetSetValue(int handle, LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : base(handle, fcl) {
            InitializeIndices(FGH.Dac164.GroupId, FGH.Dac164.FunctionId.SetValue, FGH.Dac164.FunctionId.GetValue);
        }

        /// <summary>
        /// Releases the embedded objects.
        /// </summary>
        protected override void ReleaseEmbeddedObjects() {
            // Release is requested by reading index 0.
            GetValue(Index_Get_Release);
        }

        /// <summary>
        /// Pointer to my get value method
        /// </summary>
        public override int PointerToMyGetValueMethod {
            get { return GetValue(Index_Get_FunctionPointerGetValue).intVal; }
        }

        /// <summary>
        /// Pointer to my set value method.
        /// </summary>
        public override int PointerToMySetValueMethod {
            get { return GetValue(Index_Get_FunctionPointerSetValue).intVal; }
        }

        internal void WriteWord(int channel, short word) {
            EmbValue v = new EmbValue();
            // Channel goes in the low half and the word in the high half, sign-extended to 32
            // bits.
            v.LowInt32Value = channel;
            v.HighInt32Value = word;
            SetValue(Index_GetSet_Word, v);
        }

        internal short GetWord(int channel) {
            EmbValue v = new EmbValue();
            v.LowInt32Value = channel;
            // Only the two low bytes of the high half are kept, giving the signed word back. For
            // example, 0x0000FFFF reads as -1.
            return BitConverter.ToInt16(BitConverter.GetBytes(GetValue(Index_GetSet_Word, v).HighInt32Value), 0);
        }
    }
}
