/*
 * Serves as the shared base for modules that expose a Systat register, creating a Systat embedded
 * object for the module type. On initialize it runs the base setup, initializes ATS support, then
 * clears the internal dummy cell and shared bits in the register. The hardware identity comes from
 * the register's ID bit. IsAvailable needs ATS availability and a match between the configured
 * module and that hardware. Each ATS object from GetAtsSupport is released after use.
 */
namespace LanvaVan.Renteria
{
	using System;
	using LanvaVan.Renteria.Ats;
	using LanvaVan.Renteria.Apk;


	/// <summary>
	/// Base class for all SystatXXs.
	/// </summary>
	public abstract class HSystat : HBaseStat, IAtsSupport
	{
		protected HSystat(RenteriaModule renteriaMainModule, int index) : base(renteriaMainModule, index) { }

		protected override void OnInitialize()
		{
			 base.OnInitialize();
			 InitializeAts();

			 // If EObjectBase is not a Systat, the cast gives null and the register writes are
			 // skipped.
			 Systat embObject = EObjectBase as Systat;
			 if (embObject != null)
			 {
				  // Each Systat setter reads the register, changes one bit and writes it back, so
				  // these two lines make two round trips.
				  embObject.SystatUseInternalDummyCell = false;
				  embObject.SystatSharedBit = OnOff.Off;
			 }
		}


		public virtual RenteriaModule GetHardwareId()
		{
			Systat systat = EObjectBase as Systat;
			if (systat != null)
			{
				// The ID bit is mask 128; for example, register value 0x85 has it set and maps to
				// PGSTAT204.
				if (systat.SystatIdBit())
					return RenteriaModule.PGSTAT204;
				else
					return RenteriaModule.PGSTAT101;
			}
			else
				return RenteriaModule.Error;
		}

		byte _rawSystatId;
		[Obsolete("Use GetHardwareID", true)]
		public RenteriaModule HardwareId
		{
			get
			{
				// Zero means not yet read; if no Systat is connected it stays 0, Error is
				// returned, and the next call reads again.
				if (_rawSystatId == 0)
				{
					Systat systat = EObjectBase as Systat;
					if (systat != null)
					{
						if (systat.SystatIdBit())
							_rawSystatId = 204;
						else
							_rawSystatId = 101;
					}
				}

				if (_rawSystatId == 204)
					return RenteriaModule.PGSTAT204;
				else if (_rawSystatId == 101)
					return RenteriaModule.PGSTAT101;

				return RenteriaModule.Error;
			}
		}

		// Checks specifix Systat as part of common IsAvailable check in base class
		public override bool IsAvailable()
		{
			// The ATS object is released before the module check runs.
			AtsSupportSystat ats = ((IAtsSupport) this).GetAtsSupport() as AtsSupportSystat;

			bool atsAvailable = ats.IsAvailable();
			ats.Release();
			if (!atsAvailable)
				return false;

			switch (this.RenteriaModule)
			{
				case RenteriaModule.PGSTAT101:
				case RenteriaModule.M101:
					return GetHardwareId() == RenteriaModule.PGSTAT101;

				case RenteriaModule.PGSTAT204:
				case RenteriaModule.M204:
					return GetHardwareId() == RenteriaModule.PGSTAT204;

				case RenteriaModule.RENTERIA_IMP:
					return GetHardwareId() == RenteriaModule.RENTERIA_IMP;

				default:
					return false;
			}
		}

		private void InitializeAts()
		{
			AtsSupportSystat ats = null;
			try
			{
				// The finally block releases the object even when Initialize throws; the null
				// check covers a failed GetAtsSupport.
				ats = GetAtsSupport() as AtsSupportSystat;
				ats.Initialize();
			}
			finally
			{
				if (ats != null)
					ats.Release();
			}
		}




		#region IAtsSupport implementation

		public LanvaVan.Renteria.Ats.AtsSupport  GetAtsSupport()
		{
			 EmbObjectBase embObject = EObjectBase as EmbObjectBase;
			 if (embObject == null)
				  throw new ApkExceptionEObjectNotConnected();

			 // Every call builds a new object, which the caller must Release.
			 return new AtsSupportSystat((int)ATSModuleType.MainInstrument, 0, 2, embObject.FunctionCallLayer);
		}

		#endregion

		/// <summary>
		/// Create Systat EmbeddedObject
		/// </summary>
		protected override LanvaVan.Renteria.EObjectBase CreateEmbeddedObject
		(
		 LanvaVan.Renteria.Apk.FunctionCallLayer fcl
		)
		{
			 return new Systat(this.RenteriaModule, fcl);
		}
	}
}
