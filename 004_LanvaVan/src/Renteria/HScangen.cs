using System;
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Controlling a scangenerator module.
	/// </summary>
	/// @ingroup model
	[Serializable]
	[DefaultProperty("HScangen")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
    public class HScangen : HRenteriaModuleBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="index"></param>
		public HScangen(int index)
			: base(index) {
			// Empty.
		}

		/// <summary>
		/// Constructor for default index.
		/// </summary>
		public HScangen()
			: this(0) {
			// Empty.
		}

		/// <summary>
		/// Creates the EmbeddedObject.
		/// </summary>
		/// <returns>The created EmbeddedObject.</returns>
        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) {
			return new Scangen(fcl);
		}

        /// <summary>
        /// Gets the Embedded Scangen.
        /// </summary>
        [Category("Embedded"), DefaultValue(true), Description("Scangen EObject")]
        public Scangen Scangen {
            get { return EObjectBase as Scangen; }
        }

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </returns>
		public override string ToString() {
			return "HScangen";
		}

		#region Scan control

		/// <summary>
		/// Return a specific <see cref="ScangenSettingsConv"/> or null
		/// </summary>
		/// <returns>A specific <see cref="ScangenSettingsConv"/> or null</returns>
		public virtual ScangenSettingsConv GetSettingsConverter() {
			return new ScangenSettingsConv();
		}

		/// <summary>
		/// Gets a specific HScangenSettings
		/// </summary>
		/// <returns></returns>
		public virtual HScangenSettings GetPropertyBag() {
			return new HScangenSettings();
		}

		/// <summary>
		/// Opens the gate for a Scan
		/// </summary>
		/// <remarks>
		/// Unsure is: HoldModeForced
		/// </remarks>
		public virtual bool Start() {
			// A scan already running is left untouched and reported as not started.
			if (Scangen.StartScan) {
				return false;
			}

            // readyToStartScan ist false wenn die Startspitze kleiner als der 
            // untere Umkehrwert gewählt ist z.b. Startpot -0.3V, obere Grenze -0.1V
            // also wird die Startspitze auf die obere Grenze gesetzt.
            Scangen.SetForcedDirection(Scangen.ScangenDirectionForced.Up);

            // readyToStartScan ist false wenn NrVerticies 0 ist.
            // die NrVertixesLoad ist damit immer auf 1.
            Scangen.NrVerticesLoad = Scangen.NrVerticesLoad;

            // Start fails when the device still reports it cannot start after the direction and
            // vertex count above are pushed.
            if (!Scangen.ReadyToStartScan)
                return false;

			// The output is enabled before StartScan so the scan begins with the signal on.
			Scangen.OutputSignal = true;
			Scangen.StartScan = true;

			return true;
		}

		/// <summary>
		/// Closes the gate for a Scan
		/// </summary>
		/// <remarks>
		/// Unsure is: HoldModeForced
		/// </remarks>
		public virtual bool Interrupt() {
			// Hold mode is forced around the stop and released last; an idle module gives false
			// and nothing is written.
			if (Scangen.StartScan) {
				Scangen.HoldModeForced = true;
				Scangen.OutputSignal = false;
				Scangen.StartScan = false;
				Scangen.HoldModeForced = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks whether the scan has finished and, if so, closes the gate.
		/// </summary>
		/// <remarks>
		/// Unsure is: Output Signal
		/// </remarks>
		public bool Ended() {
			// The gate is closed only once the device reports the scan finished; until then this
			// is a pure poll.
			if (Scangen.ScanFinished) {
				Scangen.OutputSignal = false;
				Scangen.StartScan = false;
				return true;
			}
			return false;
		}

		#endregion Scan control

		#region HRenteriaModuleBase overrides

		/// <summary>
		/// Gets role of this module.
		/// </summary>
		/// <returns>ModuleRole.ScanGen</returns>
		protected override ModuleRole GetModuleRole() {
			return ModuleRole.ScanGen;
		}

		/// <summary>
		/// Returns a value indicating whether this object has been initialized.
		/// </summary>
		public override bool IsInitialized {
			get {
				// IsConnected is checked first because Scangen is null while unconnected.
				return IsConnected && Scangen.IsInitialized;
			}
		}

		/// <summary>
		/// Derived class have to implement this function
		/// to perform initialization.
		/// </summary>
		protected override void OnInitialize() {
			Scangen.Initialize();
		}

		/// <summary>
		/// Gets the <see cref="RenteriaModule"/> type of this object.
		/// </summary>
		public override RenteriaModule RenteriaModule {
			get { return LanvaVan.Renteria.RenteriaModule.SCANGEN; }
		}

		#endregion HRenteriaModuleBase overrides

		/// <summary>
		/// Applies the given settings to the embedded scan generator.
		/// </summary>
		/// <param name="hScangenSettings"></param>
		public void ApplySettings(HScangenSettings hScangenSettings) {
            // When not connected the settings are dropped without error.
            if (IsConnected) {
                hScangenSettings.CreateOrAddRefEmbObject(Scangen.FunctionCallLayer);
                Scangen.ApplySettings(hScangenSettings);
                // The settings keep an embedded object only for the length of this apply.
                hScangenSettings.ReleaseConnection();
            }
		}
	}
}
