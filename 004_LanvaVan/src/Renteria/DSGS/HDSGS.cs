/*
 * Host-side holder whose factory hook builds an EDSGS on the given call layer; the EDSGS property
 * casts the stored object back with as, so it yields null for any other type.
 */
using LanvaVan.Renteria.Apk;
using System;

namespace LanvaVan.Renteria.DSGS
{
    [Serializable]
    public class HDSGS: HObjectBase
    {
        #region Internal Methods
        
        internal HDSGS() : base() { }


        #endregion

        /// <summary>
        /// Hook method
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new EDSGS(fcl);
        }
        /// <summary>
        /// Returns embedded onbject
        /// </summary>
        internal EDSGS EDSGS
        {
            get { return this.EObjectBase as EDSGS; }
        }

    }
}
