/*
 * Wraps an embedded potentiometric stripping analysis object, created in the constructor through
 * CreateEmbeddedObject. Every property reaches that object only by index: getters read through
 * GetValue and setters write through SetValue, each using one of the constants below. Object
 * arguments are sent as their Handle, while flags and enums are sent as values. Releasing the
 * embedded object is itself a GetValue call.
 */
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.FunctionHandlers
{
    //==================E_PotentioStrippingAnalysis=================================

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EPotentiometricStrippingAnalysis : EFunctionHandler
    {
        #region added for calling from .Net apps

        /// <summary>
        /// Indices understood by the embedded object. A property's meaning comes from its index,
        /// not its name. Index 4 sits out of numeric order among the set indices. Indices from 200
        /// up are used for the method pointers and for release rather than for settings.
        /// </summary>
        private const int Index_Get_DataDirectionUp = 2;
        private const int Index_GetSet_UseFilter = 3;
        private const int Index_Set_CCmode = 5;
        private const int Index_Get_DeltaT = 6;
        private const int Index_Get_LowestPotential = 7;
        private const int Index_Set_CalcNormalProperty = 8;
        private const int Index_Set_CalcXRangeProperty = 9;
        private const int Index_Set_GetSetValueCellSwitch = 10;
        private const int Index_Set_GetSetValueMode = 4;
        private const int Index_Get_DivXUsed = 11;
        private const int Index_Set_AutoCurrentRange = 13;
        private const int Index_Set_AutoCurrentRangeOnOff = 14;
        private const int Index_Get_PointerToGetValue = 200;
        private const int Index_Get_PointerToSetValue = 201;
        private const int Index_Get_Release = 202;

        /// <summary>
        /// Passes 0 to the base constructor and keeps the handle returned by CreateEmbeddedObject
        /// in _handle. This happens before any property can be read or written.
        /// </summary>
        public EPotentiometricStrippingAnalysis(FunctionCallLayer fcl)
            : base(0, fcl)
        {
            // Create the embedded objects required by COOL
            _handle = CreateEmbeddedObject(FGH.ADK.GroupId, FGH.ADK.FunctionId.CreatePotentiometricStrippingAnalysis);
        }

		public override int Release()
		{
			return base.Release ();
		}

		protected override void ReleaseEmbeddedObjects()
		{
			// Reading index 202 is what releases the embedded object; the value returned by that
			// read is discarded.
			GetValue (Index_Get_Release);
		}

		public override int PointerToMySetValueMethod
        {
            get
            {
                // The two pointer properties return the int read at index 201 (set method) and
                // index 200 (get method).
                return GetValue(Index_Get_PointerToSetValue).intVal;
            }
        }

        public override int PointerToMyGetValueMethod
        {
            get
            {
                return GetValue(Index_Get_PointerToGetValue).intVal;
            }
        }

        // Interfaces
        internal double DeltaT
        {
            get
            {
                return GetValue(Index_Get_DeltaT).dblVal;
            }
        }

        internal int RawLowestPotential
        {
            get
            {
                return GetValue(Index_Get_LowestPotential).intVal;
            }
        }

        internal ECalcProperty Potential
        {
            set
            {
                // value.Handle is dereferenced here, so passing null throws
                // NullReferenceException. The same holds for PotentialDivX and for the two
                // getSetValue setters.
                SetValue(Index_Set_CalcNormalProperty, value.Handle);
            }
        }

        internal ECalcProperty PotentialDivX
        {
            set
            {
                SetValue(Index_Set_CalcXRangeProperty, value.Handle);
            }
        }

        internal bool DivXUsed
        {
            get
            {
                return GetValue(Index_Get_DivXUsed).boolVal;
            }
        }

        internal bool FilterOnOff
        {
            // FilterOnOff is the only property here that both reads and writes the same index.
            get { return GetValue(Index_GetSet_UseFilter).boolVal; }
            set { SetValue(Index_GetSet_UseFilter, value); }
        }

        internal bool DataUp
        {
            get { return GetValue(Index_Get_DataDirectionUp).boolVal; }
        }

        internal bool Ccmode
        {
            set { SetValue(Index_Set_CCmode, value); }
        }

        public EObjectBase getSetValueCellSwitch
        {
            set { SetValue(Index_Set_GetSetValueCellSwitch, value.Handle); }
        }

        public EObjectBase getSetValueMode
        {
            set { SetValue(Index_Set_GetSetValueMode, value.Handle); }
        }

        public bool AutoCurrentRangeOnOff
        {
            set { SetValue(Index_Set_AutoCurrentRangeOnOff, value); }
        }

        public CurrentRange AutoCurrentRange
        {
            // The enum is converted to its int value and then narrowed to short before it is sent.
            // The bool setters, by contrast, pass their value directly.
            set { SetValue(Index_Set_AutoCurrentRange, (short) (int) value); }
        }
        #endregion

    }
}
