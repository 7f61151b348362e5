/*
 * Tests the host module model by building its objects directly, with no instrument attached, and
 * checking what they return or throw. The covered objects include setup files and the factory,
 * named values, calculated signals, error codes, encrypted tables, options, editors, level
 * containers, a digipot, boot items and the abort retry path. Each test makes its own objects:
 * Module builds module properties for setups, RecordingAts and TimingOutLayer stand in for the
 * hardware paths and count what reaches them, and SelectSavedAfterTheDefault drives one dialog
 * property. Temporary files and folders get unique names and are removed in finally blocks, so a
 * failing assert leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;
using Xunit;

namespace Tests.Renteria
{
    /// <summary>The instrument's host module model: factory, named values, calculated signals, error returns, registration tables.</summary>
    public class ModuleModelTests
    {
        /// <summary>
        /// Sets the module's type string and role, then sets the flag on the Available object the
        /// properties already hold rather than replacing that object.
        /// </summary>
        private static RenteriaModuleProperties Module(string type, ModuleRole role, bool available)
        {
            var module = new RenteriaModuleProperties { RenteriaModuleString = type, ItemRoleAsModuleRole = role };
            module.Available.BoolValue = available;
            return module;
        }

        [Fact]
        public void TheFactoryBuildsTheAvailableModulesOfASetupFile()
        {
            var setup = new RenteriaModules();
            // Four modules: two available, DIO48 present but unavailable, and one whose type
            // string the model does not know.
            setup.AddModule(Module("DAC164", ModuleRole.Dac, true));
            setup.AddModule(Module("ADC164", ModuleRole.Adc, true));
            setup.AddModule(Module("DIO48", ModuleRole.Dio, false));
            setup.AddModule(Module("NoSuchModule", ModuleRole.Unknown, true));
            // A Guid name keeps concurrent runs from sharing the file.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // Saving and loading again checks the file round trip, not just the setup in
                // memory.
                setup.Save(fileName);
                RenteriaModules loaded = RenteriaModules.Load(fileName);
                LanvaVan.Renteria.Instrument instrument = RenteriaFactory.CreateInstrument(loaded);

                // After loading only three modules remain, so the unknown type string is dropped
                // while the unavailable DIO48 is kept.
                Assert.Equal(new[] { "DAC164", "ADC164", "DIO48" }, loaded.Modules.Select(m => m.RenteriaModuleString));
                // Only available modules get a hardware object of their own type; DIO48 keeps a
                // null one.
                Assert.IsType<HDac164>(loaded.FindRenteriaModule(RenteriaModule.DAC164, 0).HRenteriaModule);
                Assert.IsType<HAdc164>(loaded.FindRenteriaModule(RenteriaModule.ADC164, 0).HRenteriaModule);
                Assert.Null(loaded.FindRenteriaModule(RenteriaModule.DIO48, 0).HRenteriaModule);
                // The instrument holds the loaded setup instance itself, not a copy.
                Assert.Same(loaded, instrument.RenteriaModules);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void AModuleFindsItsValuesByNameAndRefusesAnUnknownOne()
        {
            var dac = (HDac164)RenteriaFactory.CreateHRenteriaModule(RenteriaModule.DAC164, 0);
            GetSetValueDescriptor descriptor = dac.GetGetSetValueDescriptor();
            GetSetValues values = descriptor.GetSetValues();

            // The values indexer looks a value up by its name and returns the base type, so it is
            // cast to the DAC value.
            var setVoltage = (GetSetValueDac)values["SetVoltage"];
            setVoltage.ValueT = 5.0;
            Assert.Same(dac, setVoltage.Target);
            Assert.Equal(1, descriptor.GetValueID("SetVoltage"));
            // The test fixes the two 32-bit words that the value 5.0 becomes in its embedded form.
            Assert.Equal(16384, setVoltage.EmbValue.HighInt32Value);
            Assert.Equal(3, setVoltage.EmbValue.LowInt32Value);
            Assert.True(descriptor.SupportsValue(setVoltage));

            // An unknown name gives null, false or -1 through every lookup path instead of
            // throwing.
            Assert.Null(values["NoSuchValue"]);
            Assert.False(values.Contains("NoSuchValue"));
            Assert.Equal(-1, descriptor.GetValueID("NoSuchValue"));
            Assert.False(descriptor.SupportsValue("NoSuchValue"));
            Assert.Null(GetSetValueDescriptor.CreateGetSetValue<double>(dac, "NoSuchValue"));
            var otherDac = (HDac164)RenteriaFactory.CreateHRenteriaModule(RenteriaModule.DAC164, 1);
            // A value is tied to the module it was made for, so an identical DAC at another index
            // refuses it.
            Assert.False(otherDac.GetGetSetValueDescriptor().SupportsValue(setVoltage));
            // Executing a value whose module has no connection throws the not-connected exception
            // rather than failing silently.
            Assert.Throws<ApkExceptionNotConnected>(() => setVoltage.Execute_SetValue());
        }

        [Fact]
        public void AnUnknownModuleIsRefusedByTheFactory()
        {
            // The Error module type makes the factory throw, and CanCreateHRenteriaModule gives
            // the same answer without throwing.
            Assert.Throws<ApkException>(() => RenteriaFactory.CreateHRenteriaModule(RenteriaModule.Error, 0));
            Assert.False(RenteriaFactory.CanCreateHRenteriaModule(RenteriaModule.Error));
            Assert.True(RenteriaFactory.CanCreateHRenteriaModule(RenteriaModule.ADC164));
        }

        [Fact]
        public void PowerAndResistanceAreCalculatedFromTheirSources()
        {
            // The third and fourth arguments act as a factor and an offset;
            // IsUpdateByRealtimeBuffer lets GetValues2 update the property's current value.
            var potential = new HCalcProperty(null, null, 2.0f, 0.0f, "Potential", "V") { IsUpdateByRealtimeBuffer = true };
            var current = new HCalcProperty(null, null, 1.0f, 0.5f, "Current", "A") { IsUpdateByRealtimeBuffer = true };
            var power = new HCalcPowerProperty(null, potential, current);
            var resistance = new HCalcResistanceProperty(null, potential, current);

            // The realtime buffer updates each source: potential 2 * 1.5 = 3 V, current 1.5 + 0.5 = 2 A.
            Assert.Equal(new List<double> { 2.0, 3.0 }, potential.GetValues2(new List<IList<double>> { new[] { 1.0, 1.5 } }));
            // Only the current's update matters here; its returned list is not checked.
            current.GetValues2(new List<IList<double>> { new[] { 1.5 } });

            // Power is the product of the two updated sources, 3 V x 2 A = 6 W, and resistance is
            // their quotient, 3 / 2 = 1.5.
            Assert.Equal(6.0, power.Value, 9);
            Assert.Equal(1.5, resistance.Value, 9);
            Assert.Equal("W", power.Unit);
            // Given lists, power multiplies them pair by pair as they are: 1 x 2 = 2 and 3 x 4 =
            // 12. The 5 has no partner and gives no result.
            Assert.Equal(new List<double> { 2.0, 12.0 },
                power.GetValues2(new List<IList<double>> { new[] { 1.0, 3.0 }, new[] { 2.0, 4.0, 5.0 } }));
        }

        [Fact]
        public void AnErrorReturnBecomesTheExceptionOfItsCode()
        {
            // CreateException picks the exception class from the code; codes without a class of
            // their own get the base ApkException.
            ApkException plain = ApkException.CreateException("invalid", EmbRetVal.E_INVALIDARG);
            ApkException flush = ApkException.CreateException("flush", EmbRetVal.E_FLUSH_FUNCTIONBLOCK);
            ApkException denied = ApkException.CreateException("denied", EmbRetVal.E_STATUS_DENIES_ACCESS);
            ApkException timeout = ApkException.CreateException("timeout", EmbRetVal.E_TIMEOUT);

            Assert.Equal(typeof(ApkException), plain.GetType());
            Assert.Equal(EmbRetVal.E_INVALIDARG, plain.EmbRetVal);
            // The code also becomes the exception's HResult.
            Assert.Equal(unchecked((int)0x8004F003), plain.HResult);
            Assert.Equal("invalid", plain.Message);
            Assert.IsType<FlushFunctionBlockException>(flush);
            Assert.Equal(EmbRetVal.E_FLUSH_FUNCTIONBLOCK, flush.EmbRetVal);
            Assert.IsType<ModuleStatusDeniesAccessException>(denied);
            Assert.IsType<EmbeddedTimeoutException>(timeout);
            // The not-connected exception carries a fixed code of its own when made without
            // arguments.
            Assert.Equal(EmbRetVal.E_DEFAULT_INIT, new ApkExceptionNotConnected().EmbRetVal);
        }

        [Fact]
        public void ARegistrationTableCannotBeReadOrWrittenWithoutTheKeyTable()
        {
            // A fresh folder per run, deleted with its contents at the end.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string readyFile = Path.Combine(folder, "ready.dat");
            string registeredFile = Path.Combine(folder, "registered.dat");
            Directory.CreateDirectory(folder);
            try
            {
                // The ready file exists but was not written by the table's own encryption, so
                // loading it must fail in decryption.
                File.WriteAllBytes(readyFile, new byte[64]);

                Assert.Throws<CryptographicException>(() => NovaReadyDataTable.Load(readyFile));
                // The registered file does not exist, yet its load fails with a
                // CryptographicException too.
                Assert.Throws<CryptographicException>(() => NovaRegisteredDataTable.Load(registeredFile));
                // The failed load does not create the missing file.
                Assert.False(File.Exists(registeredFile));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheDioTakesThePulseOptionsPortWritesWhateverTheirName()
        {
            // The shutter control's writes (named "WriteByte", not "P1.A:Write") were left out of
            // the values the option sends to the instrument, so only its wait reached it.
            var shutter = new LanvaVan.Renteria.Options.HOptionShutterControl(new HDio()) { ShutterOpen = true };

            // Keeps only the option's values that their target accepts, which are the values sent
            // to the instrument.
            var sent = GetSetValue.GetSetValuesSupportedByTarget(shutter.GetSetValues).ToList();

            // Three values: the two byte writes and the wait.
            Assert.Equal(3, sent.Count);
            // With ShutterOpen set, both byte writes carry the value 2.
            Assert.Equal(new byte[] { 2, 2 }, sent.OfType<GetSetValueDioByte>().Select(v => v.ValueT));
        }

        [Fact]
        public void TheHighSpeedAdcEditorKeepsTheGainOfTheSettingsItLoads()
        {
            // Gain 2.5 on the internal input first, then gain 10 on the external one: switching
            // the input unchecks the 2.5 button, which the external input does not allow.
            using (var editor = new HighSpeedAdcSettingsEditor())
            {
                // The first settings put the editor on the internal input with gain 10, so the
                // second load switches input with a gain already chosen.
                editor.HighSpeedAdcSettings = new HAdc750Settings { Adc750ChannelAdc1 = Adc750.ADC750Channel1.E_GainQuarter, Adc750GainAdc1 = Adc750.ADC750Gain.Gain_10 };
                editor.HighSpeedAdcSettings = new HAdc750Settings { Adc750ChannelAdc1 = Adc750.ADC750Channel1.V_Ext1, Adc750GainAdc1 = Adc750.ADC750Gain.Gain_10 };

                // After the switch the selector must show the loaded external input and gain 10,
                // not a gain the switch reset.
                Assert.Equal(GainChannelSelector.Channel1SelectUser.External, editor.GainChannel1Selector.UserChannel);
                Assert.Equal(GainChannelSelector.GainSelectUser.Gain10, editor.GainChannel1Selector.UserGain);
            }
        }

        [Fact]
        public void AnInstrumentOfASetupWithoutMainModuleIsDisposedWithoutError()
        {
            var setup = new RenteriaModules();
            setup.AddModule(Module("DAC164", ModuleRole.Dac, true));
            // The setup has a DAC but no main module, so the instrument gets no electrochemical
            // interface.
            LanvaVan.Renteria.Instrument instrument = RenteriaFactory.CreateInstrument(setup);

            Assert.Null(instrument.ElectrochemicalInterface);
            // Dispose must cope with the null interface; any exception fails the test.
            instrument.Dispose();
        }

        [Fact]
        public void TheTotalNumberOfLevelsMultipliesTheRepeatsOfEveryOuterContainer()
        {
            // Only the innermost container holds a level; each outer container repeats everything
            // inside it.
            var inner = new LanvaVan.Renteria.Levels.LevelsContainer { Repeats = 4 };
            inner.Commands.Add(new LanvaVan.Renteria.Levels.LevelShort());
            var middle = new LanvaVan.Renteria.Levels.LevelsContainer { Repeats = 3 };
            middle.Commands.Add(inner);
            var root = new LanvaVan.Renteria.Levels.LevelsContainer { Repeats = 2 };
            root.Commands.Add(middle);

            // The one level runs 2 x 3 x 4 times.
            Assert.Equal(24, root.GetTotalNrOfLevels());
        }

        /// <summary>An ATS path that keeps the serial words written to it and its reference count.</summary>
        private sealed class RecordingAts : IRWAts
        {
            /// <summary>
            /// The low data of each WriteSerialBits1 call, in order.
            /// </summary>
            public readonly List<int> Words = new List<int>();
            /// <summary>
            /// Starts at 1, as for a fresh object, so balanced AddRef and Release calls bring it
            /// back to 1.
            /// </summary>
            public int References = 1;
            /// <summary>
            /// High data and bit count are not recorded; the digipot test checks only the low word.
            /// </summary>
            public void WriteSerialBits1(int lowData, int highData, int BitCount) { Words.Add(lowData); }
            public int Release() { return --References; }
            public int AddRef() { return ++References; }
            /// <summary>
            /// Members the digipot must not use throw, so an unexpected call fails the test.
            /// </summary>
            public bool SelectModule() { throw new NotSupportedException(); }
            public bool SelectLocalDevice() { throw new NotSupportedException(); }
            public void Seek(ushort offset) { throw new NotSupportedException(); }
            public byte ReadSerial() { throw new NotSupportedException(); }
            public byte[] ReadSerialBlock(int count, ATS_MEMORY_ID memtype) { throw new NotSupportedException(); }
            public void WriteSerial(uint Data) { throw new NotSupportedException(); }
            public void WriteSerialBlock(byte[] data, ATS_MEMORY_ID memtype, bool unlockEEprom) { throw new NotSupportedException(); }
            public byte ReadParallel() { throw new NotSupportedException(); }
            public void WriteParallel(byte Data) { throw new NotSupportedException(); }
            public void DeSelectModule() { throw new NotSupportedException(); }
            public void DeSelectLocalDevice() { throw new NotSupportedException(); }
            public bool IsAvailable { get { return true; } }
            public bool IsSelected { get { return false; } }
            public short ModuleIndex { get; set; }
            public ATSModuleType ModuleType { get; set; }
            public int ModuleTypeAsInt { get; set; }
            public short LocalDeviceIndex { get; set; }
            public int Handle { get { return 1; } }
            public void EepromWriteEnable() { throw new NotSupportedException(); }
            public void EepromWriteDisable() { throw new NotSupportedException(); }
            public void WriteSerialBits(int Data, int BitCount) { throw new NotSupportedException(); }
            public void WriteSerialBits2(int lowData, int highData, int BitCount) { throw new NotSupportedException(); }
            public byte ReadSerialBits() { throw new NotSupportedException(); }
            public void Select() { throw new NotSupportedException(); }
            public void Deselect() { throw new NotSupportedException(); }
        }

        [Fact]
        public void ADacSystatDigipotWithoutSelectionWritesThroughTheAtsItIsGiven()
        {
            var ats = new RecordingAts();
            // A null selection means the digipot writes straight through the ATS it is given.
            var digipot = new DigipotDacSystat2(ats, null, 1, DigipotDacSystat2.GainRegister);

            digipot.Value = 0x80;

            // Exactly one serial word, with the 0x80 written in its low byte.
            Assert.Equal(new[] { 0x210080 }, ats.Words);
            // Disposing must leave the count where it started: every reference taken has been
            // released.
            digipot.Dispose();
            Assert.Equal(1, ats.References);
        }

        [Fact]
        public void ABootItemWithoutAnAddressTakesTheDefaultOfTheProcessorTypeItIsGiven()
        {
            var item = new LanvaVan.Renteria.Boot.BootItem();

            // The item has no address of its own, so setting the processor type supplies that
            // type's default.
            item.ProcessorType = ProcessorType.ISA_IF020;

            // BaseAddres is the property's own spelling.
            Assert.Equal(0x280, item.BaseAddres);
        }

        /// <summary>Selects a second path, then the dialog's default again (no longer at the top), then a saved path not yet in the list; gives the selection.</summary>
        private static string SelectSavedAfterTheDefault(Func<string> get, Action<string> set)
        {
            // The dialog's initial selection is read first so it can be chosen again after another
            // path.
            string defaultFile = get();
            set("older");
            set(defaultFile);
            set("saved");
            // Reading back after the last set shows whether a path missing from the list was added
            // and selected.
            return get();
        }

        [Fact]
        public void TheBootDialogSelectsASavedFirmwareFileNotYetInItsList()
        {
            using (var dialog = new LanvaVan.Renteria.Boot.BootItemDialog())
            {
                // The same sequence runs on each of the four firmware selections, and every one
                // must end on "saved".
                Assert.All(new[]
                {
                    SelectSavedAfterTheDefault(() => dialog.SelectedFileName030, v => dialog.SelectedFileName030 = v),
                    SelectSavedAfterTheDefault(() => dialog.SelectedFileName040, v => dialog.SelectedFileName040 = v),
                    SelectSavedAfterTheDefault(() => dialog.SelectedFileName041, v => dialog.SelectedFileName041 = v),
                    SelectSavedAfterTheDefault(() => dialog.SelectedFileName050, v => dialog.SelectedFileName050 = v),
                }, selected => Assert.Equal("saved", selected));
            }
        }

        /// <summary>A call layer whose every call times out until the given time.</summary>
        private class TimingOutLayer : LanvaVan.Renteria.Apk.FunctionCallLayer
        {
            /// <summary>
            /// Counts every call, including those that time out.
            /// </summary>
            public int Calls;
            public DateTime Until;

            public override void CallEmbeddedFunction(short groupID, short functionID, ref object[] poArgs)
            {
                Calls++;
                // Every call before the deadline throws the USB timeout.
                if (DateTime.Now < Until)
                    throw new USBTimeoutException("Timeout retrieving data from device.");
                // After the deadline the call succeeds and puts 0 in the last argument slot.
                poArgs[poArgs.Length - 1] = 0;
            }
        }

        [Fact]
        public void AnAbortRetriesAnInstrumentThatTimesOutWithoutSpinning()
        {
            // The interrupt was sent again at once after each timeout, tens of thousands of times
            // in the 0.3 s the instrument was busy.
            var layer = new TimingOutLayer();
            // The handler's constructor is not public, so reflection builds it from the index 0
            // and the layer.
            var embedded = (EFunctionHandler)Activator.CreateInstance(typeof(EFunctionHandler),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { 0, layer }, null);
            var wait = new LanvaVan.Renteria.FunctionHandlers.FHWait();
            wait.ConnectWithEmbObject(embedded);
            // The 300 ms window starts after the connection is made.
            layer.Until = DateTime.Now.AddMilliseconds(300);

            // Abort must keep trying until the layer stops timing out.
            wait.Abort();

            // Two calls mean one timeout and one retry after the window closed, so Abort waited
            // between tries instead of resending at once.
            Assert.Equal(2, layer.Calls);
            // The wait's connection is released before the handler it uses.
            wait.ReleaseConnection();
            embedded.Release();
        }

        [Fact]
        public void DefaultScangenSettingsHoldTheirVerticesAsLimitWords()
        {
            // The vertices of 1 V and -1 V were stored as doubles, whose word view reads 0 (-5 V).
            var settings = new HScangenSettings();

            // Converting the limit words back to volts gives the default vertices of 1 V and -1 V
            // to three decimals.
            Assert.Equal(1.0, ScangenSettingsConv.CalcVoltageFromLimit(settings.UpperLimit), 3);
            Assert.Equal(-1.0, ScangenSettingsConv.CalcVoltageFromLimit(settings.LowerLimit), 3);
        }

        [Fact]
        public void APulseMeasurementOfOlderDataTurnsItsStepWhenItsLinkedStartValuePassesTheStopValue()
        {
            // Older data held the start value as a plain parameter, which loading replaces; the
            // direction dependancy was bound to the parameter taken out, so once the new one was
            // linked to another value its changes no longer set the sign of the step.
            var instrument = RenteriaFactory.CreateInstrument(RenteriaModules.LoadFromEmbeddedResource());
            // A second measurement only supplies the stop value that the first one's start value
            // is linked to.
            var dpv = new LanvaVan.Renteria.PulseMeasurement.DifferentialPulse(instrument.ElectrochemicalInterface);
            var source = new LanvaVan.Renteria.PulseMeasurement.DifferentialPulse(instrument.ElectrochemicalInterface);
            var parameters = dpv.CommandParameters13;
            // The plain parameter goes back in at the old index, and its Parent is set to the
            // measurement, as loading older data leaves it.
            int index = parameters.IndexOf(parameters["Start value"]);
            parameters.Remove(parameters["Start value"]);
            parameters.Insert(index, new LanvaVan.Utils.Sequencer.CommandParameter("Start value", "StartValue", new LanvaVan.Utils.Sequencer.ParameterObject(0.0), "V") { Parent = dpv });
            // OnDeserialization must bind the step's direction to the parameter now in the list.
            dpv.OnDeserialization(null);

            // Setting the source's stop value to 2.0 moves the linked start value to 2 V, above
            // the stop value, so the step has to turn negative.
            parameters["Start value"].LinkTo(source.CommandParameters13["Stop value"]);
            source.CommandParameters13["Stop value"].Value = 2.0;

            // From 2 V down to the stop value, 0.05 V.
            Assert.Equal(-0.005, parameters["Step"].ValueAsDouble, 9);
        }
    }
}
