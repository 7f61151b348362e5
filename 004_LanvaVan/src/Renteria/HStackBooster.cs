using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// A stackbooster is a active switch an can use to disconnect the booster from the cell.
    /// The stackbooster needs the Interconnection module to do this and needs DIO signals from the 
    /// DIO module. This is an module with stack detection so when the stack and the booster are not
    /// connected this module can give a feedback.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability",
       "CA1501:AvoidExcessiveInheritance")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CS1591")]
    public class HStackBooster : HBooster {
        #region Constructors
        /// <summary>
        /// The DIO starts unassigned and is looked up on first creation if still null; the group
        /// defaults to P1.
        /// </summary>
        private HDio _hDio;
        private DioGroup _dioGroup = DioGroup.P1;

        /// <summary>
        /// Initializes a new instance of the <see cref="HStackBooster"/> class.
        /// </summary>
        public HStackBooster(int index)
            : base(index) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HStackBooster"/> class.
        /// </summary>
        public HStackBooster()
            : this(0) {
        }

        /// <summary>
        /// Creates the embedded object.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl) {
            // With no DIO assigned, the DIO of the owning instrument is looked up and stored, so
            // later creations reuse it.
            if (HDio == null) {
                TheRenteria renteria = TheRenteria.FindInstance(this);
                HDio = renteria != null ? renteria.FindDio() : null;
            }
            // Stack detection needs the DIO module, so creation fails instead of building a
            // booster without one.
            if (HDio == null)
                throw new ApkException("HStackBooster.CreateEmbeddedObject, hDio == null");
            // The DIO embedded object must exist, or gain a reference, before the booster is
            // created on its handle.
            HDio.CreateOrAddRefEmbObject(fcl);
            return new EStackBooster(HDio.Handle, DioGroup, 0, fcl);
        }

        /// <summary>
        /// The DIO connection is released here, then the base components.
        /// </summary>
        protected override void ReleaseSubComponents() {
            if (HDio != null) {
                HDio.ReleaseConnection();
            }
            base.ReleaseSubComponents();
        }
        #endregion Constructors
        /// <summary>
        /// Gets or sets the DIO .
        /// Required for stack detection, obtained from PGStat.
        /// </summary>
        /// <value>The HDio.</value>
        public HDio HDio {
            get { return _hDio; }
            set { _hDio = value; }
        }

        /// <summary>
        /// Gets or sets the dio group.
        /// </summary>
        /// <value>The dio group.</value>
        public DioGroup DioGroup {
            get { return _dioGroup; }
            set { _dioGroup = value; }
        }

        /// <summary>
        /// Gets the embedded <see cref="EStackBooster"/> object.
        /// </summary>
        [Category(DevStrings.Category_Embedded)]
        [DefaultValue(true)]
        [Description("StackBooster EObject")]
        public EStackBooster EStackBooster {
            get { return EObjectBase as EStackBooster; }
        }

        /// <summary>
        /// Gets an enumeration with all current ranges supported.
        /// </summary>
        public override IEnumerable<CurrentRange> CurrentRanges {
            // Only the single 20 A range is offered for this module.
            get { yield return CurrentRange.CR05_20A; }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            return "HStackBooster";
        }

        /// <summary>
        /// Gets the type of the module (CR/booster/slave).
        /// </summary>
        /// <returns></returns>
        protected override ModuleRole GetModuleRole() {
            return ModuleRole.Booster;
        }

        /// <summary>
        /// Is initialized?
        /// </summary>
        /// <value>The is initialized.</value>
        public override bool IsInitialized {
            get {
                // IsConnected is checked first, so EStackBooster is read only when there is a
                // connection.
                return IsConnected && EStackBooster.IsInitialized;
            }
        }

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        protected override void OnInitialize() {
            // The DIO is initialized before the booster because the booster relies on it for stack
            // detection. It is skipped when missing or already initialized.
            if (HDio != null && !HDio.IsInitialized)
                HDio.Initialize();
            EStackBooster.Initialize();
        }

        /// <summary>
        /// Gets the renteria module.
        /// </summary>
        /// <value>The renteria module.</value>
        public override RenteriaModule RenteriaModule { get { return RenteriaModule.BOOSTER20A; } }

        /// <summary>
        /// Determines whether this instance is available.
        /// Checks if the current object is connected to the embedded object.
        /// </summary>
        /// <returns>Returns true if the connection is available, otherwise false is returned.</returns>
        public override bool IsAvailable() {
            // When connected, the hardware is asked to confirm the connection. Otherwise the base
            // decides.
            if (IsConnected)
                return EStackBooster.CheckConnection();
            return base.IsAvailable();
        }
    }
}
