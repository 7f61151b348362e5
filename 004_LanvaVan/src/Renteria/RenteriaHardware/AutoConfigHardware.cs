/*
 * Builds a module configuration for one instrument by probing the connected hardware and marking
 * modules available, and saves it to the instrument's hardware setup file when that file does not
 * exist yet. Filename is resolved lazily from the serial. Modules is loaded lazily from Filename
 * when it was not supplied, so Filename must resolve before Modules is first read. AutoConfig
 * reads the EEPROM header and instrument record from the instrument's connection, resets the
 * non-main modules to unavailable, and then re-enables the on-board, external, probed ATS and
 * EEPROM-listed non-ATS modules. Message and Icon carry a warning for the caller when part of the
 * configuration could not be done automatically.
 */
using System;
using System.Linq;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;
using System.Windows.Forms;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
	public class AutoConfigHardware
	{
		/// <summary>
		/// Identifies the instrument. It is fixed at construction and never null, because the
		/// primary constructor throws on null.
		/// </summary>
		private readonly InstrumentId _serial;
		/// <summary>
		/// Backing field for Modules. It stays null until it is assigned or lazily loaded from
		/// Filename.
		/// </summary>
		private RenteriaModules _modules;

		/// <summary>
		/// Backing field for Filename. Null means the setup file name has not been looked up yet.
		/// </summary>
		private string _filename;

		/// <summary>
		/// Every other constructor chains here, so all of them get the null check on serial and
		/// start with an empty Message and no Icon.
		/// </summary>
		public AutoConfigHardware(InstrumentId serial)
		{
		    if (serial == null)
		    {
		        throw new ApplicationException("AutoConfig configuration error");
		    }
		    _serial = serial;
		    Icon = MessageBoxIcon.None;
		    Message = String.Empty;
		}

        /// <summary>
        /// Converts the string to an InstrumentId first. If that conversion yields null, the
        /// chained constructor throws.
        /// </summary>
        public AutoConfigHardware(string serialAsString)
            : this(TheRenteria.GetInstrumentIdFromString(serialAsString))
        {
        }

	    /// <summary>
	    /// Supplies the module set directly, so Modules is not loaded from the setup file while
	    /// this value is non-null.
	    /// </summary>
	    public AutoConfigHardware(RenteriaModules modules, InstrumentId serial)
			: this(serial)
      {
      	Modules = modules;
      }

        public AutoConfigHardware(RenteriaModules modules, string serialAsString)
            : this(modules, TheRenteria.GetInstrumentIdFromString(serialAsString))
        {
        }

        /// <summary>
        /// On first read with nothing assigned, loads the default module data from Filename. It
        /// stays null if Filename is null. Assigning null allows a fresh load on the next read.
        /// </summary>
        internal RenteriaModules Modules
        {
            get 
            {
                if (_modules == null
                    && Filename != null)
                {
                    _modules = RenteriaFactory.LoadDefaultRenteriaModuleData(Filename);
                }
                return _modules;
            }
            set 
            {
                _modules = value;
            }
        }

        /// <summary>
        /// Looks up the setup file name from the serial on first read and caches it. If the lookup
        /// returns null, it is repeated on every read.
        /// </summary>
        public string Filename
        {
            get
            {
                if (_filename == null)
                {
                    _filename = EcoEnvironment.GetHardwareSetupFileName(_serial);
                }
                return _filename;
            }
            set { _filename = value; }
        }

        /// <summary>
        /// Empty until AutoConfig meets a case it cannot configure automatically. It then holds the
        /// warning text meant for the user.
        /// </summary>
        public String Message
        {
            get; private set;
        }

        /// <summary>
        /// None by default. It is set to Warning together with Message.
        /// </summary>
        public MessageBoxIcon Icon
        {
            get; private set;
        }

        /// <summary>
        /// Runs the full configuration only when there is no usable setup file. Returns true after
        /// configuring and saving, and false when the file is already on disk, which it leaves
        /// untouched.
        /// </summary>
        public bool AutoConfigIfNeeded()
        {
            if (Filename == null
                || System.IO.File.Exists(Filename) == false)
            {
                // Assigned before AutoConfig so that a lazily loaded Modules, when none was
                // supplied, is read through this name.
                Filename = EcoEnvironment.GetOrCreateHardwareSetupFileName(_serial);
                AutoConfig();
                // The save happens even when AutoConfig returned early because no instance exists
                // for the serial, so the file then holds the unprobed module data.
                Modules.Save(Filename, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Probes the connected instrument and rewrites module availability in Modules. It does
        /// nothing when no instance exists for the serial. Non-main modules are cleared before
        /// anything is re-enabled. A temporary instrument is registered only around the ATS probing
        /// and is unregistered afterwards.
        /// </summary>
        public void AutoConfig()
        {
            TheRenteria lab = TheRenteria.GetInstance(_serial);
            if (lab == null)
            {
                return;
            }

            // The header version is needed later to decide which main-module signals are offered.
            EEPromHeader header = lab.Connection.RenteriaConnectionInfo.EEPromHeader;
            EEPromInstrument instr = lab.Connection.RenteriaConnectionInfo.EEPromInstrument;
            //Update-Packs are not automatically configurable
			if (instr is EEPromUpdateBox)
			{
				// For an update box, only the EEPROM-listed non-ATS modules are enabled, with F20
				// also enabling I20. Nothing is reset first, the rest of the configuration is
				// skipped, and a warning is left in Message.
				if (instr.NonAtsModules != null)
				{
					foreach (EEPromMainNonAtsRevision revision in instr.NonAtsModules)
					{
						if (revision.Available == true)
						{
							MakeAvailable(revision.Module(), 0);
							if (revision.Module() == RenteriaModule.F20)
							{
								MakeAvailable(RenteriaModule.I20, 0);
							}
						}
					}
				}
                Message = "Automatic configuration with an 'Renteria USB Interface' is not possible. Please check your Renteria and configure it manually.";
                Icon = MessageBoxIcon.Warning;
				return;
			}

			// The main module reported by the EEPROM record decides which on-board and externally
			// connected modules apply below.
			RenteriaModule mainModule = instr.GetMainModule();

			// Every non-main module at indices 0 to 15 is set unavailable with Override cleared,
			// so only what the following steps find stays enabled.
			foreach (RenteriaModule module in ModuleDataBase.AllButMainModules)
			{
                MakeUnavailable(module);
            }

			Modules.SetMainModule(mainModule);

			// handle onboardmodules (always available)
			foreach (RenteriaModule module in ModuleDataBase.OnBoardModules(mainModule))
			{
                MakeAvailable(module, 0);
            }

			// handle extconnectedmodules (such as shield etc.)
			foreach (RenteriaModule module in ModuleDataBase.ExtConnectedModules(mainModule))
			{
				// Only these two External variants are enabled; any other externally connected
				// module stays unavailable from the reset.
				if (module == RenteriaModule.External
					|| module == RenteriaModule.External_ADC3_DAC3)
				{
                    MakeAvailable(module, 0);
                }
            }

            // Holds a reference only when this method registered the instrument itself, so only
            // that registration is undone at the end and an existing one is left in place.
            Instrument instrument = null;
            if (lab.GetInstrument() == null)
            {
                instrument = RenteriaFactory.CreateInstrument(Modules);
                lab.RegisterInstrument(instrument);
                // The ATS probing below talks to the hardware through this connection, so it is
                // opened here if it is not already open.
                if (lab.Connection.IsConnected == false)
                {
                    lab.Connection.Connect();
                }
            }

            // For these three main modules the child bus is switched on through Systat. Two
            // signals are then set by header version: PotentialDivX output and ACSetpoint input
            // become available from 2.0 upwards and unavailable below it.
            if (mainModule == RenteriaModule.PGSTAT204
                || mainModule == RenteriaModule.RENTERIA_IMP
                || mainModule == RenteriaModule.M204)
            {
                Systat systat = new Systat(mainModule, lab.Connection.Ast.Communication.FunctionCallLayer);
                systat.SystatChildBusOnOff = OnOff.On;
                systat.Release();
                // For example, header 1.9 compares below 2.0 and takes the else branch, while 2.0
                // itself takes the first branch.
                if (header.Version >= new Version(2, 0))
                {
                    MakeOutputPropertyAvailable(mainModule, SystemSignal.PotentialDivX.ToString(), 0);
                    MakeInputPropertyAvailable(mainModule, SystemSignal.ACSetpoint.ToString(), 0);
                }
                else
                {
                    MakeOutputPropertyUnAvailable(mainModule, SystemSignal.PotentialDivX.ToString(), 0);
                    MakeInputPropertyUnAvailable(mainModule, SystemSignal.ACSetpoint.ToString(), 0);
                }
            }

            // With an M101 main module, ATS probing is skipped entirely and a warning is left
            // instead.
            if (mainModule != RenteriaModule.M101)
			{
				foreach (RenteriaModule module in ModuleDataBase.AllAtsModules)
				{
					// Only indices that have an entry in Modules are probed, so entries without
					// properties cause no hardware access.
					for (int index = 0; index < 16; ++index)
					{
						if (Modules.FindRenteriaModule(module, index) != null)
						{
							AtsSelectionData atsSelectionData = new AtsSelectionData(
								ModuleDataBase.GetATSModuleType(module),
								index,
								ATSLocalDeviceSelect.EEProm_InstrumentAdc750r5,
								lab.Connection.Ast.Communication.FunctionCallLayer);

							// DIO-bus modules are not probed in either branch, so they keep the
							// unavailable state from the reset. Only non-DIO modules are opened,
							// checked and released.
							if (atsSelectionData.BusSelect == ATSBusSelect.ATS_DIO
								&& lab.FindDio() is HDioSystat)
							{
								//is okay
							}
							else
							{
								if (atsSelectionData.BusSelect != ATSBusSelect.ATS_DIO)
								{
									IRWAts test = atsSelectionData.CreateAts();
									if (test.IsAvailable)
									{
										MakeAvailable(module, index);
									}
									// Released after the check, whether or not the module was
									// found.
									test.Release();
								}
							}
						}
					}
				}
			}
			else
			{
                Message = "Automatic module configuration with M101 is not possible. Please check your Multi Renteria Cabinet and configure your modules manually.";
                Icon = MessageBoxIcon.Warning;
            }
            // Undoes only the registration made above, after probing is finished.
            if (instrument != null)
            {
                lab.UnregisterInstrument(instrument);
            }

            // Non-ATS modules listed in the EEPROM are enabled after probing, with F20 also
            // enabling I20.
            EEPromMainNonAtsModuleList nonAtsModules = instr.NonAtsModules;
			if (nonAtsModules != null)
			{
				foreach (EEPromMainNonAtsRevision revision in nonAtsModules)
				{
					if (revision.Available == true)
					{
						MakeAvailable(revision.Module(), 0);
						if (revision.Module() == RenteriaModule.F20)
						{
							MakeAvailable(RenteriaModule.I20, 0);
						}
						// For FRA2, except under µRenteria_III, the offset DAC range depends on
						// the revision: 8.1 or later gives ±10 and anything older gives ±5. For
						// example, revision 8.0 gives ±5 and 9.0 gives ±10. Both limits are marked
						// overridden.
						if (revision.Module() == RenteriaModule.FRA2 && mainModule != RenteriaModule.µRenteria_III)
						{
							FraModuleProperties fraProp = Modules.FindRenteriaModule(RenteriaModule.FRA2, 0) as FraModuleProperties;
							if (fraProp != null)
							{
								if (revision.Major > 8 || (revision.Major == 8 && revision.Minor >= 1))
								{
									fraProp.OffsetDacMaxValue.DblValue = 10;
									fraProp.OffsetDacMinValue.DblValue = -10;
								}
								else
								{
									fraProp.OffsetDacMaxValue.DblValue = 5;
									fraProp.OffsetDacMinValue.DblValue = -5;
								}
								fraProp.OffsetDacMaxValue.Override = true;
								fraProp.OffsetDacMinValue.Override = true;
							}
						}
					}
				}
			}

            // Makes sure the main module has a LineFrequency entry, defaulting to 50Hz, and leaves
            // an existing entry as it is. The main module must have properties at index 0, because
            // the result is used directly.
            RenteriaModuleProperties AmplifierModule = Modules.FindRenteriaModule(mainModule, 0);
            KeyValuePairXml<string> LineFrequency = AmplifierModule.GetKeyValuePairXml<string>("LineFrequency");
            if (LineFrequency == null)
            {
                LineFrequency = new KeyValuePairXml<string>("LineFrequency", LanvaVan.Renteria.LineFrequency._50Hz.ToString());
                AmplifierModule.SetKeyValuePairXml(LineFrequency);
            }


            // When the EEPROM carries C1/C2 constants, C2 is copied to the main module, or 0 if
            // absent. C1 is copied into each current range up to the highest C1 range for this
            // main module, and every copied value is marked overridden.
            if (instr.HasC1C2ConstantsSupport)
		    {
		        SignalModuleProperties mod = Modules.FindRenteriaModule(mainModule, 0) as SignalModuleProperties;
		        mod.CurrentFollowerC2.DblValue = instr.C1C2Constants.C2 ?? 0;
		        mod.CurrentFollowerC2.Override = true;
		        foreach (var crp in mod.CurrentRangeProperties.Where(crp => crp.CurrentRange <= ModuleDataBase.HighestC1CurrentRange(mainModule)))
		        {
		            crp.CurrentFollowerC1.DblValue = instr.C1C2Constants[crp.CurrentRange];
		            crp.CurrentFollowerC1.Override = true;
		        }
		    }
        }

        /// <summary>
        /// Enables one module at one index and marks it overridden. An index with no entry is
        /// ignored.
        /// </summary>
        private void MakeAvailable(RenteriaModule mod, int index)
        {
			RenteriaModuleProperties prop = Modules.FindRenteriaModule(mod, index);
			if (prop != null)
			{
				prop.Available.BoolValue = true;
				prop.Available.Override = true;
			}
        }


        /// <summary>
        /// Clears availability and the override flag at all indices 0 to 15 of one module type.
        /// </summary>
        private void MakeUnavailable(RenteriaModule mod)
        {
            for (int index = 0; index < 16; ++index)
            {
                RenteriaModuleProperties prop = Modules.FindRenteriaModule(mod, index);
                if (prop != null)
                {
                    prop.Available.BoolValue = false;
                    prop.Available.Override = false;
                }
            }
        }

        /// <summary>
        /// Enables the first output whose role matches. Override is set only when the output was
        /// off, so an output that is already available keeps its existing Override flag.
        /// </summary>
        private void MakeOutputPropertyAvailable(RenteriaModule main, string role, int index)
        {
            RenteriaModuleProperties properties = Modules.FindRenteriaModule(main, index);
            if (properties != null)
            {
                foreach(OutputProperties p in properties.OutputProperties)
                {
                    if(p.ItemRole == role)
                    {
                        if(p.Available.BoolValue == false)
                        {
                            p.Available.BoolValue = true;
                            p.Available.Override = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the first matching output found in OutputsAvailable and clears its override.
        /// With no match nothing changes.
        /// </summary>
        private void MakeOutputPropertyUnAvailable(RenteriaModule main, string role, int index)
        {
            RenteriaModuleProperties properties = Modules.FindRenteriaModule(main, index);
            if (properties != null)
            {
                foreach(OutputProperties p in properties.OutputsAvailable)
                {
                    if(p.ItemRole == role)
                    {
                        p.Available.BoolValue = false;
                        p.Available.Override = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as for outputs: enables the first input whose role matches, and sets Override
        /// only when the input was off.
        /// </summary>
        private void MakeInputPropertyAvailable(RenteriaModule main, string role, int index)
        {
            RenteriaModuleProperties properties = Modules.FindRenteriaModule(main, index);
            if (properties != null)
            {
                foreach(InputProperties p in properties.InputProperties)
                {
                    if (p.ItemRole == role)
                    {
                        if(p.Available.BoolValue == false)
                        {
                            p.Available.BoolValue = true;
                            p.Available.Override = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the first matching input found in InputsAvailable and clears its override.
        /// With no match nothing changes.
        /// </summary>
        private void MakeInputPropertyUnAvailable(RenteriaModule main, string role, int index)
        {
            RenteriaModuleProperties properties = Modules.FindRenteriaModule(main, index);
            if (properties != null)
            {
                foreach(InputProperties p in properties.InputsAvailable)
                {
                    if(p.ItemRole == role)
                    {
                        p.Available.BoolValue = false;
                        p.Available.Override = false;
                        break;
                    }
                }
            }
        }
    }
}
