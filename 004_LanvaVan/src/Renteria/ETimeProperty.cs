/*
 * Wraps one embedded time-property object in function group 18, reached by a handle through a
 * FunctionCallLayer. TimeValue uses the base GetValue/SetValue path. IntervalTime and
 * TimeInSeconds make direct group calls with handle, value and status slots, read the value back
 * from slot 1, and throw ApkException when the status is non-zero. Releasing calls function 21 and
 * then clears the handle.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
namespace LanvaVan.Renteria {
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class ETimeProperty : EmbObjectBase {
      #region PROPERTIES

      /// <summary>
      /// Same group number as the raw property, but with different function numbers.
      /// </summary>
      private const Int16 group_id = 18;

      internal const Int32 functionIndex_GetValue = 20;
      internal const Int32 functionIndex_SetValue = 27;

      private const int Index_GetSet_TimeValue = 1;
      #endregion // PROPERTIES

      #region CONSTRUCTORS

      internal ETimeProperty(Int32 handle, FunctionCallLayer fcl)
         : base(handle, fcl) {
         // Binds the base get/set path to functions 27 (set) and 20 (get) before any property is
         // used; the constructor is internal, so the handle always comes from the caller.
         InitializeIndices(group_id, functionIndex_SetValue, functionIndex_GetValue);
      }
      
      #endregion // CONSTRUCTORS

      #region METHODS

      /// <summary>
      /// releases the embedded object handle.
      /// </summary>
      protected override void ReleaseEmbeddedObjects() {
         ReleaseEmbeddedTimeProperty();
      }

      /// <summary>
      /// Virtual, so derived types may change how the handle is freed; -1 fills the second argument
      /// slot, and the handle is set to 0 afterwards.
      /// </summary>
      protected virtual void ReleaseEmbeddedTimeProperty() {
         Int32 nothing = -1;
         object[] parameters = new object[2] { _handle, nothing };
         _fcl.CallEmbeddedFunction(group_id, 21, ref parameters);
         _handle = 0;
      }

      #endregion // METHODS

      #region PROPERTIES

      /// <summary>
      /// Gets or sets the EmbValue of the ETimeProperty.
      /// </summary>
      internal EmbValue TimeValue {
         // Field index 1, read and written through the base get/set path set up in the
         // constructor.
         get {
            return GetValue(Index_GetSet_TimeValue);
         }
         set {
            SetValue(Index_GetSet_TimeValue, value);
         }
      }
      //--------------------------------------------------------------------
      public Int32 IntervalTime {
         // Function 22 fills slot 1, which is converted to Int32; the error text prints the status
         // in hex, so a status of 255 shows as "ff".
         get {
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            Int32 intervalTimeInMicroSec = 0;
            object[] parameters = new object[3] { _handle, intervalTimeInMicroSec, (Int32)retVal };

            _fcl.CallEmbeddedFunction(group_id, 22, ref parameters);
            if (Convert.ToInt32(parameters[2]) != 0) {
               throw new ApkException(
                       String.Format("ETimeProperty.get_IntervalTime returns {0:x}",
                       Convert.ToInt32(parameters[2])));
            }
            return Convert.ToInt32(parameters[1]);
         }
         set {
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            // The new value goes in slot 1 to function 23; nothing but the status is read back.
            object[] parameters = new object[3] { _handle, value, (Int32)retVal };

            _fcl.CallEmbeddedFunction(group_id, 23, ref parameters);
            if (Convert.ToInt32(parameters[2]) != 0) {
               throw new ApkException(
                       String.Format("ETimeProperty.set_IntervalTime returns {0:x}",
                       Convert.ToInt32(parameters[2])));
            }
         }
      }
      //--------------------------------------------------------------------
      public double TimeInSeconds {
         // Same pattern as IntervalTime, with functions 24 (get) and 25 (set) and a double in slot
         // 1.
         get {
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            double timeInSeconds = 0.0;
            object[] parameters = new object[3] { _handle, timeInSeconds, (Int32)retVal };

            _fcl.CallEmbeddedFunction(group_id, 24, ref parameters);
            if (Convert.ToInt32(parameters[2]) != 0) {
               throw new ApkException(
                       String.Format("ETimeProperty.get_TimeInSeconds returns {0:x}",
                       Convert.ToInt32(parameters[2])));
            }
            return Convert.ToDouble(parameters[1]);
         }
         set {
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            object[] parameters = new object[3] { _handle, value, (Int32)retVal };

            _fcl.CallEmbeddedFunction(group_id, 25, ref parameters);
            if (Convert.ToInt32(parameters[2]) != 0) {
               throw new ApkException(
                       String.Format("ETimeProperty.set_TimeInSeconds returns {0:x}",
                       Convert.ToInt32(parameters[2])));
            }
         }
      }

      #endregion // PROPERTIES
   }
}
