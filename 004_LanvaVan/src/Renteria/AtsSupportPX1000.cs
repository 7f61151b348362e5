namespace LanvaVan.Renteria
{
	using LanvaVan.Renteria.Apk;
	using LanvaVan.Renteria.Ats;

	/// <summary>
	/// Supports the mesure management.
	/// </summary>
	public class AtsSupportPX1000 : AtsSupport
	{
		private EEPromPX1000 _eePromPX1000;

		/// <summary>Create a AtsSupport which cares about all of the Autolab Test System issues</summary>
		public AtsSupportPX1000(int moduleType, int moduleIndex, int localEEPromSelect, FunctionCallLayer fcl)
			: base(moduleType, moduleIndex, localEEPromSelect, fcl)
		{
		}

		/// <summary>
		/// Gets the EEProm header.
		/// </summary>
		/// <returns>The EEProm header.</returns>
		public EEPromHeader GetEEPromHeader()
		{
			return new EEPromHeader(EEProm.HeaderDataArray);
		}

		/// <summary>
		/// Reads the specific EEProm data.
		/// </summary>
		/// <returns>The specific data.</returns>
		private EEPromPX1000 ReadSpecificData()
		{
			// Each read builds a new object from the EEProm data, so changes to a returned
			// instance are not kept.
			return new EEPromPX1000(EEProm.SpecificDataArray);
		}

		/// <summary>
		/// Gets the EEProm data of the pX1000.
		/// </summary>
		public EEPromPX1000 EEPromPX1000
		{
			get
			{
				return this.ReadSpecificData();
			}

			private set
			{
				this._eePromPX1000 = value;
			}
		}

		/// <summary>
		/// Initialization of the pX1000: sets the digipot from the EEProm value before the base initialization
		/// </summary>
		public override void Initialize()
		{
			// The digipot has to be set from the stored value before base initialization runs.
			if (this.EEPromPX1000 != null)
			{
				SetDigipot(this.EEPromPX1000.Digipot);
			}

			base.Initialize();
		}

		/// <summary>Sets the Digipot</summary>
		/// <param name="digipotValue">Digipot Value</param>
		public void SetDigipot(byte digipotValue)
		{
			// 36 is the selection passed for the digipot; it has to match what the test system
			// expects.
			AtsSelectionData atsSelectionData = CreateAtsSelectionData(36);

			// The value only takes effect when Release is called.
			new DigipotAD5290()
			{
				AtsSelectionData = atsSelectionData,
				Value = digipotValue
			}.Release();
		}

		/// <summary>
		/// Writes the digipot value to the PX1000 eeprom.
		/// </summary>
		/// <param name="value">The value to be written to the eeprom</param>
		public void SaveDigipotValue(byte value)
		{
			// EEPromPX1000 is created fresh on every get, so this assignment lands on a temporary
			// object before WriteToEEProm is called.
			this.EEPromPX1000.Digipot = value;
			this.EEProm.WriteToEEProm();
		}
	}
}
