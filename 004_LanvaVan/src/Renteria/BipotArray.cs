/*
 * Controls one embedded bipot/array object through numbered value ids. The constructor creates the
 * object, and reading the Release id frees it. Setting ModuleIndex also writes the matching
 * default WCR address. Initialize sets a local initialized flag, then writes current range
 * CR10_1mA and cell off.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class BipotArray : EmbObjectBase
    {
        private bool _isInitialized;

        public BipotArray(int moduleIndex, FunctionCallLayer fcl)
            : base(fcl)
        {
            // Indices are set before the create call, and ModuleIndex is assigned last because its
            // setter writes to the object just created.
            InitializeIndices(FGH.BipotArray.GroupId, FGH.BipotArray.FunctionId.SetValue, FGH.BipotArray.FunctionId.GetValue);
            _handle = CreateEmbeddedObject(FGH.BipotArray.FunctionId.Create);
            ModuleIndex = moduleIndex;
        }

        public BipotArray(FunctionCallLayer fcl) : this(0, fcl) { }


        /// <summary>
        /// Just means nothing for the C-function
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        private int GetDefaultAddress(int moduleIndex)
        {
            // Maps index 0..4 to fixed addresses (for example, index 2 gives 0xA); any other index
            // throws.
            if (moduleIndex == 0) return 0x9;
            if (moduleIndex == 1) return 0x4;
            if (moduleIndex == 2) return 0xA;
            if (moduleIndex == 3) return 0xC;
            if (moduleIndex == 4) return 0xD;

            throw new ArgumentOutOfRangeException(string.Format("GetDefaultAddress({0})", moduleIndex));
        }

        /// <summary>
        /// Release the array
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // Reading value id Release is what frees the embedded array.
            GetValue((int)ValueId.Release);
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public virtual void Initialize()
        {
            // The flag is local and is set before the writes, so it stays true even if a write
            // throws.
            _isInitialized = true;

            CurrentRange = Utils.CurrentRange.CR10_1mA;
            CellOn = OnOff.Off;
        }



        /// <summary>
        /// Gets sets the modue index, initialzies the default address of the BipotArray
        /// DO NOT override this method
        /// </summary>
        [Description("Get or set the module index for this bipot/array module [0..4]")]
        public int ModuleIndex
        {
            get
            {
                return GetValue((int)BipotArray.ValueId.ModuleIndex).intVal;
            }
            set
            {
                // The index is written before the address lookup. An index outside 0..4 is
                // therefore stored, and the lookup then throws, leaving the old address in place.
                SetValue((int)BipotArray.ValueId.ModuleIndex, value);
                WCR_Address = GetDefaultAddress(value);
            }
        }

        public int WCR_Address
        {
            get
            {
                return GetValue((int)BipotArray.ValueId.Address).intVal;
            }
            set
            {
                SetValue((int)BipotArray.ValueId.Address, value);
            }
        }

        public Utils.CurrentRange CurrentRange
        {
            get
            {
                return (Utils.CurrentRange)GetValue((int)BipotArray.ValueId.CurrentRange).intVal;
            }
            set
            {
                SetValue((int)BipotArray.ValueId.CurrentRange, (int)value);
            }
        }

        public OnOff CellOn
        {
            get
            {
                // Any true boolVal reads as On, and writes send 1 or 0.
                return GetValue((int)BipotArray.ValueId.CellOnOff).boolVal ? OnOff.On : OnOff.Off;
            }
            set
            {
                SetValue((int)BipotArray.ValueId.CellOnOff, value == OnOff.On ? 1 : 0);
            }
        }

        public bool Enabled
        {
            get
            {
                return GetValue((int)BipotArray.ValueId.Enabled).boolVal;
            }
            set
            {
                SetValue((int)BipotArray.ValueId.Enabled, value);
            }
        }

        public enum ValueId
        {
            Release = 0,
            ModuleIndex = 1,
            CurrentRange = 2,
            CellOnOff = 3,
            Address = 4,
            CheckOverloadUnderload = 13,
            Enabled = 15,
            GetFunctionPointerGetValue = 200,
            GetFunctionPointerSetValue = 201
        }

        #region EObjectBase

        public override int PointerToMyGetValueMethod
        {
            get { return GetValue((int)BipotArray.ValueId.GetFunctionPointerGetValue).intVal; }
        }

        public override int PointerToMySetValueMethod
        {
            get { return GetValue((int)BipotArray.ValueId.GetFunctionPointerSetValue).intVal; }
        }
        #endregion
    }
}
