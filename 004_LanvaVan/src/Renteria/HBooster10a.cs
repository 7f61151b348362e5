/*
 * Host-side 10 A booster bound to an HDio and a DIO group. When its embedded object is needed, it
 * creates the HDio's embedded Dio or adds a reference to it, then builds a Booster10a on that Dio.
 * A successful connection release also releases the HDio connection. Initialization brings up the
 * HDio before the booster. While connected, availability comes from the embedded booster's
 * connection flag.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;

using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]     
    public class HBooster10a : HBooster
    {
        #region Members

        private HDio _hDio;
        private DioGroup _dioGroup = DioGroup.P1;
        #endregion Members

        public HBooster10a(int index)
            : base(index)
        {
        }

        public HBooster10a()
            : this(0)
        {
        }

        /// <summary>
        /// HDio must be set before connecting, because CreateEmbeddedObject throws without it.
        /// </summary>
        public HBooster10a(HDio dio, DioGroup dioGroup)
            : this(0)
        {
            HDio = dio;
            DioGroup = dioGroup;
        }

        #region EObject Membersions

        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            if (HDio == null)
            {
                throw new ApkException("HBooster10A. No Dio specified");
            }
            // Must run before the constructor, which takes HDio.Dio and adds a reference to it.
            HDio.CreateOrAddRefEmbObject(fcl);
            return new Booster10a(HDio.Dio, DioGroup, fcl);
        }

        public override int ReleaseConnection()
        {
            int error = base.ReleaseConnection();
            // The HDio connection is released only when the booster's own release returns OK;
            // otherwise it stays open.
            if (error == (int)ApkErrorId.OK)
            {
                HDio.ReleaseConnection();
            }
            return error;
        }

        #endregion EObject Members


        public HDio HDio
        {
            get
            {
                return _hDio;
            }
            set
            {
                _hDio = value;
            }
        }

        public DioGroup DioGroup
        {
            get { return _dioGroup; }
            set { _dioGroup = value; }
        }

        #region Properties
        [Category("Embedded")]
        [DefaultValue(true)]
        [Description("Booster10a EObject")]
        public Booster10a Booster10a
        {
            get
            {
                return EObjectBase as Booster10a;
            }
        }

        #endregion Properties

        #region HBooster Members
        /// <summary>
        /// Gets the supported current ranges.
        /// </summary>
        /// <value>The current ranges.</value>
        public override IEnumerable<CurrentRange> CurrentRanges
        {
            get
            {
                // Reports exactly one range.
                yield return CurrentRange.CR06_10A;
            }
        }
        #endregion HBooster Members

        #region Overrides
        public override string ToString()
        {
            return "HBooster10a";
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.Booster;
        }

        public override bool IsInitialized
        {
            get { return IsConnected && Booster10a.IsInitialized; }
        }

        protected override void OnInitialize()
        {
            // The HDio is initialized first because Booster10a.Initialize sets port directions on
            // its Dio.
            if (HDio.IsInitialized == false)
            {
                HDio.Initialize();
            }
            Booster10a.Initialize();
        }

        #endregion

        #region RenteriaModules Members

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.BOOSTER10A; }
        }

        #endregion

        public override bool IsAvailable()
        {            
            if (IsConnected)
            {
                // Taken from the embedded object only while connected; otherwise the base answer
                // is used.
                return Booster10a.IsBoosterConnected;
            }
            return base.IsAvailable();
        }
    }
}
