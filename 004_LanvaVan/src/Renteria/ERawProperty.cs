/*
 * Wraps one embedded raw-property object, reached by a handle, and reads or writes its fields
 * through FunctionCallLayer calls in function group 18. Channel, module handle, source and value
 * go through the base GetValue/SetValue with a value index. The raw data bytes go through direct
 * group calls. These calls report a status in the last argument slot and throw ApkException when
 * it is non-zero. AsLong, AsCrSample and AsAdc164Sample decode either those bytes or the Value
 * field. ReleaseEmbeddedObjects frees the handle and then sets it to 0.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria {

   /// <summary>
   /// Each instance holds one embedded handle, either passed in or created by EObjectFactory, and
   /// shows as an expandable node in property grids.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class ERawProperty : EmbObjectBase {
      #region PROPERTIES

      #region FUNCTION ID CONSTANTS

      /// <summary>
      /// Get and set are passed to InitializeIndices in set, get order; release is used only by
      /// ReleaseEmbeddedObjects.
      /// </summary>
      private const short functionIndex_GetValue = 1;
      private const short functionIndex_SetValue = 0;
      private const short functionIndex_Release = 2;

      #endregion
      #region INDEX CONSTANTS

      /// <summary>
      /// The value indices select the field that the base GetValue/SetValue reads or writes; index
      /// 1000 is only read, by DumpSettings.
      /// </summary>
      private const short groupID = 18;
      private const Int32 valueIndex_Channel = 0;
      private const Int32 valueIndex_ModuleHandle = 1;
      private const Int32 valueIndex_Source = 2;
      private const Int32 valueIndex_Value = 3;
      private const Int32 valueIndex_DebugPrintDumpSettings = 1000;

      #endregion
      #endregion // PROPERTIES

      #region CONSTRUCTORS

      //--------------------------------------------------------------------
      internal ERawProperty(int handle, FunctionCallLayer fcl)
         : base(handle, fcl) {
         // Both constructors end here, so every instance is bound to group 18 and the same set and
         // get function numbers before any property is used.
         InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
      }
      //--------------------------------------------------------------------
      public ERawProperty(FunctionCallLayer fcl)
         : this(EObjectFactory.CreateERawPropertyHandle(fcl), fcl) {
      }
      //--------------------------------------------------------------------
      protected override void ReleaseEmbeddedObjects() {
         // The release call takes two arguments; only the handle in slot 0 names the object, and
         // the second slot is filled with -1.
         Int32 nothing = -1;
         object[] funcArgs = new object[2] { _handle, nothing };
         _fcl.CallEmbeddedFunction(groupID, functionIndex_Release, ref funcArgs);
         // The instance stops holding the handle it has just freed.
         _handle = 0;
      }

      #endregion // CONSTRUCTORS

      #region PROPERTIES

      //--------------------------------------------------------------------
      public Int32 ModuleHandle {
         get { return GetValue(valueIndex_ModuleHandle).intVal; }
         set { SetValue(valueIndex_ModuleHandle, value); }
      }
      //--------------------------------------------------------------------
      public Int32 Channel {
         get { return GetValue(valueIndex_Channel).intVal; }
         set { SetValue(valueIndex_Channel, value); }
      }
      //--------------------------------------------------------------------
      public RenteriaModule SourceModule {
         // Reads SourceId and converts it with ConvertTo; the setter stores whatever integer
         // RenteriaModuleConvert.Parse returns.
         get { return ConvertTo(SourceId); }
         set { SourceId = RenteriaModuleConvert.Parse(value); }
      }
      /// <summary>
      /// Maps embedded source codes to modules: 3 gives PGSTAT12 and 22 gives FRA2. The explicit 0
      /// and 31 give Error, and so does every code without a case, such as 10 to 19.
      /// </summary>
      private static RenteriaModule ConvertTo(Int32 embeddedValue) {
         switch (embeddedValue) {
         case 0: return RenteriaModule.Error;
         case 1: return RenteriaModule.PSTAT10;
         case 2: return RenteriaModule.PGSTAT10;
         case 3: return RenteriaModule.PGSTAT12;
         case 4: return RenteriaModule.PGSTAT20;
         case 5: return RenteriaModule.PGSTAT30;
         case 6: return RenteriaModule.PGSTAT100;
         case 7: return RenteriaModule.PGSTAT797;
         case 8: return RenteriaModule.PGSTAT_MP;
         case 9: return RenteriaModule.PGSTAT101;
         case 20: return RenteriaModule.ADC164;
         case 21: return RenteriaModule.ADC750;
         case 22: return RenteriaModule.FRA2;
         case 23: return RenteriaModule.ADC_MP;
         case 30: return RenteriaModule.DAC164;
         case 31: return RenteriaModule.Error;
         case 32: return RenteriaModule.SCANGEN;
         case 33: return RenteriaModule.DAC_MP;
         case 34: return RenteriaModule.SCAN250;
         case 40: return RenteriaModule.BOOSTER10A;
         case 41: return RenteriaModule.BOOSTER20A;
         case 42: return RenteriaModule.ECD;
         default: return RenteriaModule.Error;
         }
      }
      /// <summary>
      /// The value 100 has no case in ConvertTo, so a source of IntToFloat reads back through
      /// SourceModule as Error.
      /// </summary>
      internal enum SourceIdEnums { IntToFloat = 100 }

      internal Int32 SourceId {
         get { return GetValue(valueIndex_Source).intVal; }
         set { SetValue(valueIndex_Source, value); }
      }
      //--------------------------------------------------------------------
      public Int32 AsLong() {
         // Reads the first four returned data bytes as an Int32 in machine byte order, the same
         // order SetValue(Int32) writes; it fails if fewer than four bytes come back.
         return BitConverter.ToInt32(GetDataAsBytes(), 0);
      }
      //--------------------------------------------------------------------
      public CrSample AsCrSample() {
         // Built from the Value field (index 3), not from the raw data bytes that AsLong and
         // AsAdc164Sample use.
         return new CrSample(Value);
      }
      //--------------------------------------------------------------------
      public Adc164RawSample AsAdc164Sample() {
         return new Adc164RawSample(GetDataAsBytes());
      }
      //--------------------------------------------------------------------
      private byte[] GetDataAsBytes() {
         byte[] asBytesFromRaw = new byte[10];
         EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
         object[] parameters = new object[3] { 
           _handle, 
           asBytesFromRaw, 
           (Int32)retVal 
         };
         _fcl.CallEmbeddedFunction(groupID, 9, ref parameters);
         if (Convert.ToInt32(parameters[2]) != 0) {
            throw new ApkException("ERawProperty.GetDataAsBytes returns " + (Convert.ToInt32(parameters[2])));
         }
         return parameters[1] as byte[];
      }
      //--------------------------------------------------------------------
      private void SetDataAsBytes(byte[] asBytes) {
         // Copies the input into a zero-padded 8-byte buffer, so a 4-byte Int32 fills bytes 0 to 3
         // and leaves 4 to 7 at 0. Input longer than 8 bytes throws IndexOutOfRangeException
         // before any embedded call.
         byte[] longsfromBytes = new byte[8];
         for (int i = 0; i < asBytes.Length; i++) {
            longsfromBytes[i] = asBytes[i];
         }
         EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
         object[] parameters = new object[3] { 
            _handle, 
            longsfromBytes, 
            (Int32)retVal 
         };
         // Group function 8 takes the buffer; a non-zero status in slot 2 throws ApkException.
         _fcl.CallEmbeddedFunction(groupID, 8, ref parameters);
         if (Convert.ToInt32(parameters[2]) != 0) {
            throw new ApkException("ERawProperty.SetDataAsBytes returns " + (Convert.ToInt32(parameters[2])));
         }
      }
      //--------------------------------------------------------------------
      public void SetValue(Int32 longValue) {
         // Uses BitConverter byte order, the same as AsLong, so SetValue(5) followed by AsLong()
         // gives 5 if the embedded object returns the stored bytes unchanged.
         SetDataAsBytes(BitConverter.GetBytes(longValue));
      }
      //--------------------------------------------------------------------
      public void SetValue(CrSample sample) {
         SetDataAsBytes(sample.ToByteArray());
      }
      //--------------------------------------------------------------------
      // for debugging purposes only
      public Int32 DumpSettings() {
         // Reads value index 1000 through the ordinary get path and returns its integer part.
         return GetValue(valueIndex_DebugPrintDumpSettings).intVal;
      }
      //--------------------------------------------------------------------
      public EmbValue Value {
         // A generic EmbValue at index 3; AsCrSample wraps this field.
         get { return GetValue(valueIndex_Value); }
         set { SetValue(valueIndex_Value, value); }
      }
      #endregion
   }
}
