using System;
using System.ComponentModel;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
    /// Controlling a 250MHz Scangenerator Module.
    /// </summary>
    /// @ingroup model
    [Serializable]
    [DefaultProperty("HScan250")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HScangen250 : HScangen {
        /// <summary>
        /// Default Construktor with a default value.
        /// </summary>
        public HScangen250()
            : this(0) {
            // Empty.
        }

        /// <summary>
        /// Construktor with the module index.
        /// </summary>
        public HScangen250(int index) : base(index) {
        }

        /// <summary>
        /// Creates the EmbeddedObject.
        /// </summary>
        /// <returns>The created EmbeddedObject.</returns>
        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) {
            return new Scangen250(Index, fcl);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
        /// </returns>
        public override string ToString() {
            return "HScan250";
        }

        #region Scan control

        /// <summary>
        /// Return a specific <see cref="ScangenSettingsConv"/> or null
        /// </summary>
        /// <returns>A specific <see cref="ScangenSettingsConv"/> or null</returns>
        public override ScangenSettingsConv GetSettingsConverter() {
            return new Scangen250SettingsConv();
        }

        /// <summary>
        /// Gets a specific HScangenSettings
        /// </summary>
        /// <returns></returns>
        public override HScangenSettings GetPropertyBag() {
            return new HScangen250Settings();
        }

        /// <summary>
        /// Starts a scan.
        /// </summary>
        public override bool Start() {
            // Repeats the base check so a running scan does not get its zero-crossing count
            // written again.
            if (Scangen.StartScan) {
                return false;
            }

            // Rewriting the same value pushes the zero-crossing count to the device before the
            // base start checks readiness.
            Scangen250.NrZeroCrossingsLoad = Scangen250.NrZeroCrossingsLoad;

            return base.Start();
        }

        /// <summary>
        /// Call the low overhead (minimal data transfer) version of the 
        /// embedding object's initialization if it is available.
        /// </summary>
        internal override void InitializeMinimal() {
            Scangen250.Initialize(false);
        }

        /// <summary>
        /// find, if an scan250-module is plugged in
        /// </summary>
        /// <returns></returns>
        public override bool IsAvailable() {
            // Without a connection there is no function call layer to query the module with.
            if (!IsConnected)
                return false;

            AtsSupport ats = new AtsSupport((int)ATSModuleType.Scan250, Index, 2, Scangen250.FunctionCallLayer);
            return ats.IsAvailable();
        }

        #endregion Scan control

        /// <summary>
        /// Gets the Embedded Scangen250.
        /// </summary>
		[Category("Embedded"), DefaultValue(true), Description("Scan250 EObject")]
        public Scangen250 Scangen250 {
            get { return EObjectBase as Scangen250; }
        }

        /// <summary>
        /// Gets the <see cref="RenteriaModule"/> type of this object.
        /// </summary>
		public override RenteriaModule RenteriaModule {
			get { return LanvaVan.Renteria.RenteriaModule.SCAN250; }
        }
    }
}
