using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria {

   /// <summary>
   /// Host-side wrapper for an embedded calculated property (made by EObjectFactory with
   /// EI_FIFUNC_CREATE_CALCPROP) in group 18, the group of ERawProperty and ETimeProperty.
   /// Multiplier, offset and function type are read and written by value index through the base
   /// accessors: value = multiplier * source + offset.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class ECalcProperty : EmbObjectBase {
      #region FUNCTION ID CONSTANTS

      /// <summary>
      /// Within group 18, set is function 10, get 11 and release 12.
      /// </summary>
      protected const short groupID = 18;
      private const short functionIndex_SetValue = 10;
      private const short functionIndex_GetValue = 11;
      private const short functionIndex_Release = 12;

      private const Int32 valueIndex_Multiplier = 0;
      private const Int32 valueIndex_Offset = 1;
      private const Int32 valueIndex_FunctionType = 2;

      #endregion

      #region CONSTRUCTORS

      internal ECalcProperty(int handle, FunctionCallLayer fcl)
         : base(handle, fcl) {
         InitializeIndices(groupID, functionIndex_SetValue, functionIndex_GetValue);
      }

      #endregion

      /// <summary>
      /// Releases the embedded object, then zeroes the handle so this wrapper no longer refers to
      /// it.
      /// </summary>
      protected override void ReleaseEmbeddedObjects() {
         Int32 nothing = -1;
         object[] funcArgs = new object[2] { _handle, nothing };
         _fcl.CallEmbeddedFunction(groupID, functionIndex_Release, ref funcArgs);
         _handle = 0;
      }

      [Description("The multiplier in 'value = multiplier*x + offset'.")]
      public float Multiplier {
         get { return GetValue(valueIndex_Multiplier).fltVal; }
         set { SetValue(valueIndex_Multiplier, new EmbValue(value)); }
      }

      [Description("The offset in 'value = multiplier*x + offset'.")]
      public float Offset {
         get { return GetValue(valueIndex_Offset).fltVal; }
         set { SetValue(valueIndex_Offset, new EmbValue(value)); }
      }

      /// <summary>
      /// 0 for the polynomial, 1 for the ESPR function (see HCalcProperty).
      /// </summary>
      public int FunctionType {
         get { return GetValue(valueIndex_FunctionType).intVal; }
         set { SetValue(valueIndex_FunctionType, new EmbValue(value)); }
      }
   }

   /// <summary>
   /// Embedded calculated property of type CalcType.EC_LIN_SUM_PROP: the sum of the calculated
   /// properties added to it, per active EI (the resulting setpoint of an EEISetpointControl).
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class ECalcSumProperty : ECalcProperty {
      private const short functionIndex_AddCalcProperty = 13;

      internal ECalcSumProperty(FunctionCallLayer fcl, int handle)
         : base(handle, fcl) {
      }

      /// <summary>
      /// Adds a term to the sum for the given EI; throws ApkException when the embedded code
      /// refuses it.
      /// </summary>
      public void AddCalcProperty(ECalcProperty calcProperty, ActiveEI activeEI) {
         EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
         object[] funcArgs = new object[4] { _handle, calcProperty.Handle, (int)activeEI, (int)retVal };
         _fcl.CallEmbeddedFunction(groupID, functionIndex_AddCalcProperty, ref funcArgs);
         retVal = (EmbRetVal)(uint)Convert.ToInt32(funcArgs[3]);
         if (retVal != EmbRetVal.S_OK) {
            throw ApkException.CreateException("ECalcSumProperty.AddCalcProperty", retVal);
         }
      }
   }
}
