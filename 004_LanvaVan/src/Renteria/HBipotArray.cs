/*
 * Host-side bipot array module that creates a BipotArray embedded object for its index and
 * initializes through it once connected. Its nested descriptor lists four named values (cell,
 * current range, overload check and enabled), maps each name to a BipotArray value id, and ranks
 * cell before current range by numbers offset with the module index. Current range uses
 * HBipotArrayGetSetValueCurrentRange so its allowed values come from the module properties, and
 * enabled reuses GetSetValueBAEnable from the BA module.
 */
using System;
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using System.ComponentModel;

using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria
{
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class HBipotArray : HRenteriaModuleBase, IGetSetValueDescriptor
    {
        /// <summary>
        /// The index selects the embedded BipotArray and offsets the descriptor's rankings.
        /// </summary>
        public HBipotArray(int index)
            : base(index)
        {
        }

        public HBipotArray()
            : this(0)
        {
        }

        #region Members
        /// <summary>
        /// Called by the base class with its function call layer to build the BipotArray for this
        /// Index.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            return new BipotArray(Index, fcl);
        }

        [Category("Embedded")]
        [DefaultValue(true)]
        [Description("BipotArray EObject")]
        public BipotArray BipotArray
        {
            get
            {
                // Null when the embedded object is missing or of another type; IsInitialized and
                // OnInitialize dereference it.
                return EObjectBase as BipotArray;
            }
        }

        #endregion Members

        #region Overrides
        public override string ToString()
        {
            return "HBipotArray";
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.BipotArray;
        }

        public override bool IsInitialized
        {
            // BipotArray is only read after IsConnected is true.
            get { return IsConnected && BipotArray.IsInitialized; }
        }

        protected override void OnInitialize()
        {
            BipotArray.Initialize();
        }
        #endregion

        #region RenteriaModules Members

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.BIPOT_ARRAY; }
        }

        #endregion

        #region IGetSetValueDescriptor Members

        /// <summary>
        /// Each call returns a new descriptor bound to this module.
        /// </summary>
        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return (new BipotArrayGetSetValueDescriptor(this));
        }

        #endregion
        #region Nested Classes
        public class BipotArrayGetSetValueDescriptor : GetSetValueDescriptor
        {
            public BipotArrayGetSetValueDescriptor(HBipotArray ba)
                : base(ba)
            {
            }

            private HBipotArray HBipotArray
            {
                get
                {
                    return Target as HBipotArray;
                }
            }
            /// <summary>
            /// Appends four values to the base list. Overload check is read-only, and the write
            /// defaults are cell On, current range CR10_1mA and Enable.
            /// </summary>
            public override GetSetValues GetSetValues()
            {
                GetSetValues gsvs = base.GetSetValues();
                gsvs.Add(new GetSetValue(HBipotArray,
                    (int)BipotArray.ValueId.CheckOverloadUnderload,
                    ValueNames.CheckOverloadUnderload, GetSetValue.EnumReadWriteMode.Read));
                gsvs.Add(new GetSetValueOnOff(HBipotArray,
                    (int)BipotArray.ValueId.CellOnOff, ValueNames.CellOnOff, OnOff.On));
                gsvs.Add(new HBipotArrayGetSetValueCurrentRange(HBipotArray,
                    (int)BipotArray.ValueId.CurrentRange, ValueNames.CurrentRange, CurrentRange.CR10_1mA));
                gsvs.Add(new GetSetValueBAEnable(HBipotArray,
                    (int)BipotArray.ValueId.Enabled,
ValueNames.Enabled, BAEnable.Enable));
              
                return gsvs;
            }

            /// <summary>
            /// Gives the value id for each supported name and -1 for any other name.
            /// </summary>
            public override int GetValueID(string name)
            {
                switch (name)
                {
                    case ValueNames.CellOnOff:
                        return (int)BipotArray.ValueId.CellOnOff;
                    case ValueNames.CheckOverloadUnderload:
                        return (int)BipotArray.ValueId.CheckOverloadUnderload;
                    case ValueNames.CurrentRange:
                        return (int)BipotArray.ValueId.CurrentRange;
                    case ValueNames.Enabled:
                        return (int)BipotArray.ValueId.Enabled;
                    default:
                        return -1;
                }
            }

            public override List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }
            public class ValueNames
            {
                public const string CellOnOff = "Cell";
                public const string CurrentRange = "CurrentRange";
                public const string CheckOverloadUnderload = "CheckOverloadUnderload";
                public const string Enabled = "BAEnabled";

                /// <summary>
                /// Holds the same four names GetSetValues adds, in a fresh list on each call.
                /// </summary>
                internal static List<string> GetSupportValueNames()
                {
                    return new List<string>
                        {CellOnOff, CurrentRange, CheckOverloadUnderload,Enabled};
                }
            }

            /// <summary>
            /// Cell ranks at -600+Index and current range at -500+Index, so index 3 gives -597 and
            /// -497. Every other name falls back to the base ranking.
            /// </summary>
            public override int GetExecutionRanking(GetSetValue gsv)
            {
                if (gsv.Name == ValueNames.CellOnOff)
                {
                    return -600 + HBipotArray.Index;
                }
                else if (gsv.Name == ValueNames.CurrentRange)
                {
                    return -500 + HBipotArray.Index;
                }
                else
                {
                    return base.GetExecutionRanking(gsv);
                }
            }
        }
        #endregion
    }
}
