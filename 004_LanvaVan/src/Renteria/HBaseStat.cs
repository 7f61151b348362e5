/*
 * Host-side wrapper for a main module's pgstat. It checks the module type, creates a BaseStat or
 * BasePGStat embedded object for it, and routes initialization and status queries through that
 * object via the IBasePgstat and BasePgstatBase views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Host-PgStat, represents the Basestat/BasePGStat embedded-object (both with an embedded renteriamodule)
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HBaseStat : HRenteriaModuleBase
    {
        private readonly RenteriaModule _renteriaMainModule;

        public HBaseStat(RenteriaModule renteriaMainModule, int index)
            : base(index)
        {
            // Accepts any main module plus CBA; any other module throws ArgumentException.
            if (!RenteriaModuleConvert.IsMainModule(renteriaMainModule) && renteriaMainModule != RenteriaModule.CBA)
                throw new ArgumentException(string.Format("HBaseStat, module is not a mainmodule: {0}",  renteriaMainModule));

            _renteriaMainModule = renteriaMainModule;
        }

        public HBaseStat(RenteriaModule renteriaMainModule) : this(renteriaMainModule, 0) { }

        /// <summary>
        /// Chooses Basestat or BasePgstat
        /// </summary>
        /// <param name="fcl"></param>
        /// <returns></returns>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // Creates a BaseStat for modules that RenteriaModuleConvert counts as basestats, and a
            // BasePGStat for every other accepted module.
            if (RenteriaModuleConvert.IsBaseStat(_renteriaMainModule))
                return new BaseStat(_renteriaMainModule, fcl);

            return new BasePGStat(_renteriaMainModule, fcl);
        }

        public override RenteriaModule RenteriaModule
        {
            get { return _renteriaMainModule; }
        }

        [Category(PGStatDescriptionStrings.Category_ExpertProperties)]
        [Description("Collection of currentranges supported by this")]
        public IEnumerable<Utils.CurrentRange> CurrentRanges { get; internal set; }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.MainModule;
        }

        public IBasePgstat BasePgstat
        {
            // The as cast yields null when the embedded object is null or does not implement
            // IBasePgstat.
            get { return EObjectBase as IBasePgstat; }
        }

        /// <summary>
        /// For fetching BasePgstatBase-specific stuff
        /// </summary>
        public BasePgstatBase BasePgstatbase
        {
            get { return EObjectBase as BasePgstatBase;}
        }

        public override bool IsInitialized
        {
            // Short-circuits on IsConnected, so the embedded object is queried only while
            // connected.
            get { return IsConnected && BasePgstat.IsInitialized; }
        }

        protected override void OnInitialize()
        {
            // The as cast yields null when the properties found are not SignalModuleProperties; a
            // BaseStat then skips setting the relay settle times.
            SignalModuleProperties p = RenteriaFactory.FindRenteriaModuleProperties(this) as RenteriaHardware.SignalModuleProperties;
            BasePgstat.Initialize(p);
        }

        internal override void InitializeMinimal()
        {
            BasePgstatbase.InitializeMinimal();
        }


        public virtual bool Supports(HRenteriaModuleBase module)
        {
            // Accepts every module.
            return true;
        }
    }
}
