/*
 * Host-side BA module that creates a BAModule embedded object for its index, reports the
 * BipotArray role, and initializes through that object. Its nested descriptor lists the named
 * values a caller can get or set: overload check, cell, current range, setpoint, mode and enabled.
 * It maps each name to a value id taken partly from BipotArray and partly from BAModule, and ranks
 * them so that mode, cell and current range get ordered numeric ranks offset by the module index.
 * ATS support is only handed out while connected. Two typed GetSetValue classes at the end convert
 * BAMode and BAEnable to and from embedded values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using System.Drawing.Design;

namespace LanvaVan.Renteria
{
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class HBAModule : HRenteriaModuleBase, IGetSetValueDescriptor, Ats.IAtsSupport
    {
        /// <summary>
        /// The index selects the embedded BAModule and offsets the descriptor's rankings.
        /// </summary>
        public HBAModule(int index)
            : base(index)
        {
        }

        /// <summary>
        /// Defaults to index 0.
        /// </summary>
        public HBAModule()
            : this(0)
        {
        }

        #region Members
        /// <summary>
        /// The base class calls this with its function call layer, and the BAModule is built for
        /// this module's Index.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            return new BAModule(Index, fcl);
        }

        [Category("Embedded")]
        [Editor(typeof(Forms.BAModuleEditorHelper), typeof(UITypeEditor))]
        public BAModule BAModule
        {
            get
            {
                // The as cast yields null when no BAModule embedded object exists; IsInitialized,
                // OnInitialize and InitializeMinimal dereference this property.
                return EObjectBase as BAModule;
            }
        }

        #endregion Members

        #region Overrides
        public override string ToString()
        {
            return "HBAModule";
        }

        protected override ModuleRole GetModuleRole()
        {
            // Shares the BipotArray role with HBipotArray.
            return ModuleRole.BipotArray;
        }

        public override bool IsInitialized
        {
            // The && short-circuit means BAModule is only touched once connected.
            get { return IsConnected && BAModule.IsInitialized; }
        }

        protected override void OnInitialize()
        {
            BAModule.Initialize(true);
        }

        internal override void InitializeMinimal()
        {
            BAModule.InitializeMinimal();
        }
 
        #endregion

        #region RenteriaModules Members

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.BA; }
        }

        #endregion


        /// <summary>
        /// Gets or sets a value indicating whether the potential measurement is supported.
        /// </summary>
        public bool SupportsPotentialMeasurement { get; set; }


        #region IGetSetValueDescriptor Members

        /// <summary>
        /// Each call builds a new descriptor bound to this module.
        /// </summary>
        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return (new BAGetSetValueDescriptor(this));
        }

        #endregion

        #region IAtsSupport Members

        Ats.AtsSupport Ats.IAtsSupport.GetAtsSupport()
        {
            // Checked first because the ATS support object needs the BAModule's function call
            // layer.
            if (IsConnected == false)
            {
                throw new ApkExceptionNotConnected();
            }
            return new AtsSupportBA((int)Ats.ATSModuleType.BA, this.Index, 2, BAModule.FunctionCallLayer);
        }

        #endregion
        #region Nested Classes
        public class BAGetSetValueDescriptor : GetSetValueDescriptor
        {
            public BAGetSetValueDescriptor(HBAModule ba)
                : base(ba)
            {
            }

            private HBAModule HBAModule
            {
                get
                {
                    return Target as HBAModule;
                }
            }
                      
            /// <summary>
            /// Adds six values to the base list. Overload check is read-only. The write defaults
            /// are: cell On, current range CR10_1mA, setpoint 0.0, mode Bipot and Enable.
            /// </summary>
            public override GetSetValues GetSetValues()
            {
                GetSetValues gsvs = base.GetSetValues();
                // CheckOverloadUnderload, cell, current range and enabled use BipotArray ids,
                // while setpoint and mode use BAModule ids.
                gsvs.Add(new GetSetValue(HBAModule,
                    (int)BipotArray.ValueId.CheckOverloadUnderload,
                    ValueNames.CheckOverloadUnderload, GetSetValue.EnumReadWriteMode.Read));
                gsvs.Add(new GetSetValueOnOff(HBAModule,
                    (int)BipotArray.ValueId.CellOnOff,
                    ValueNames.CellOnOff, OnOff.On));
                gsvs.Add(new HBipotArrayGetSetValueCurrentRange(HBAModule,
                    (int)BipotArray.ValueId.CurrentRange,
                    ValueNames.CurrentRange, CurrentRange.CR10_1mA));
                gsvs.Add(new GetSetValueDouble(HBAModule,
                    (int)BAModule.ValueIdBaModule.DacVoltage,
                    ValueNames.Setpoint, 0.0));
                gsvs.Add(new GetSetValueBAMode(HBAModule,
                    (int)BAModule.ValueIdBaModule.SetMode,
                    ValueNames.Mode, LanvaVan.Renteria.BAMode.Bipot));
                gsvs.Add(new GetSetValueBAEnable(HBAModule,
(int)BipotArray.ValueId.Enabled,
ValueNames.Enabled, LanvaVan.Renteria.BAEnable.Enable));

                return gsvs;
            }

            /// <summary>
            /// Reverse of GetSetValues by name; any other name, including BAFraOn, returns -1.
            /// </summary>
            public override int GetValueID(string name)
            {
                switch (name)
                {
                    case ValueNames.CheckOverloadUnderload:
                        return (int)BipotArray.ValueId.CheckOverloadUnderload;
                    case ValueNames.CellOnOff:
                        return (int)BipotArray.ValueId.CellOnOff;
                    case ValueNames.CurrentRange:
                        return (int)BipotArray.ValueId.CurrentRange;
                    case ValueNames.Setpoint:
                        return (int)BAModule.ValueIdBaModule.DacVoltage;
                    case ValueNames.Mode:
                        return (int)BAModule.ValueIdBaModule.SetMode;
                    case ValueNames.Enabled:
                        return (int)BipotArray.ValueId.Enabled;
                }
                return -1;
            }

            public override List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }
            /// <summary>
            /// BAFraOn has a name and a rank but is absent from both the supported list and
            /// GetValueID.
            /// </summary>
            public class ValueNames
            {
                public const string CellOnOff = "Cell";
                public const string CurrentRange = "CurrentRange";
                public const string CheckOverloadUnderload = "CheckOverloadUnderload";
                public const string Mode = "BaMode";
                public const string Setpoint = "BaSetpoint";
                public const string BAFraOn = "BAFraOn";
                public const string Enabled = "BAEnabled";

                internal static List<string> GetSupportValueNames()
                {
                    return new List<string>
                        {CellOnOff, CurrentRange, Mode, Setpoint, CheckOverloadUnderload,Enabled};
                }
            }

            /// <summary>
            /// Ranks by name: Mode gets -900+Index, cell -600+Index, BAFraOn a fixed -550, and
            /// current range -500+Index; for example, index 2 gives -898, -598, -550 and -498.
            /// Because -550 does not move with Index, it stays between cell and current range only
            /// while Index is below 50.
            /// </summary>
            public override int GetExecutionRanking(GetSetValue gsv)
            {
                if (gsv.Name == ValueNames.Mode)
                {
                    return -900 + HBAModule.Index;
                }
                else if (gsv.Name == ValueNames.CellOnOff)
                {
                    return -600 + HBAModule.Index;
                }
                else if (gsv.Name == ValueNames.BAFraOn)
                {
                    // Cell is ranked with -600+index
                    return -550;
                }
                else if (gsv.Name == ValueNames.CurrentRange)
                {
                    return -500 + HBAModule.Index;
                }
                else
                {
                    return base.GetExecutionRanking(gsv);
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Maps embedded 0 to Bipot and any nonzero value to Array, and writes Bipot as 0 and Array as
    /// 1.
    /// </summary>
    [Serializable()]
    public class GetSetValueBAMode : GetSetValue<BAMode>
    {
        public GetSetValueBAMode(HObjectBase target, int valueId, string name, BAMode value)
            : base(target, valueId, name)
        {
            ValueT = value;
        }

        protected override BAMode ConvertTo(EmbValue e)
        {
            if (e.intVal == 0)
            {
                return BAMode.Bipot;
            }
            else
            {
                return BAMode.Array;
            }
        }

        protected override EmbValue ConvertFrom(BAMode value)
        {
            if (value == BAMode.Bipot)
            {
                return new EmbValue(0);
            }
            else
            {
                return new EmbValue(1);
            }
        }
    }

    /// <summary>
    /// Carries BAEnable as an embedded bool: false means Disable and true means Enable.
    /// </summary>
    [Serializable()]
    public class GetSetValueBAEnable : GetSetValue<BAEnable>
    {
        public GetSetValueBAEnable(HObjectBase target, int valueId, string name, BAEnable value)
            : base(target, valueId, name)
        {
            ValueT = value;
        }

        protected override BAEnable ConvertTo(EmbValue e)
        {
            if (e.boolVal == false)
            {
                return BAEnable.Disable;
            }
            else
            {
                return BAEnable.Enable;
            }
        }

        protected override EmbValue ConvertFrom(BAEnable value)
        {
            if (value == BAEnable.Disable)
            {
                return new EmbValue(false);
            }
            else
            {
                return new EmbValue(true);
            }
        }
    }
}
