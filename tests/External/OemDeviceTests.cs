using System;
using LanvaVan.Communication.External;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.External
{
    /// <summary>
    /// The OEM devices as the program drives them: ExternalDeviceRepository lists what the native
    /// interface (its stand-in, stubs/VelvivelOEMInterface) reports, and a procedure's
    /// ExternalDeviceCommandSpecial steps, run by the sequencer, call their specials.
    /// </summary>
    [Collection(Collection)]
    public class OemDeviceTests : IClassFixture<OemDeviceTests.AttachedDevices>
    {
        /// <summary>The tests of the process-wide device repository run one after another.</summary>
        public const string Collection = "External devices";

        /// <summary>
        /// These names must match the entries in the environment variable below; every test reaches
        /// the devices by them.
        /// </summary>
        public const string Dosino = "DU-800-1", Stirrer = "ST-801-1", DigitalIO = "IO-770-1", SampleProcessor = "SP-815-1";

        /// <summary>A 10 mL dosing unit, a stirrer, a digital IO box and a two-tower sample processor.</summary>
        public sealed class AttachedDevices : IDisposable
        {
            public AttachedDevices()
            {
                // Entries are split by ';' and fields by ':'; set before Initialize so the list is
                // in place when the repository is filled.
                Environment.SetEnvironmentVariable("VELVIVELOEM_DEVICES",
                    "800:" + Dosino + ":10;801:" + Stirrer + ";770:" + DigitalIO + ";815:" + SampleProcessor + ":12:5");
                ExternalDeviceRepository.Initialize();
            }

            /// <summary>
            /// Runs once after all the class's tests, leaving the repository for the next fixture
            /// to fill.
            /// </summary>
            public void Dispose() => ExternalDeviceRepository.Release();
        }

        /// <summary>
        /// A procedure step calling a special; values fill the Input's placeholders in order. The
        /// Response's placeholders count from {0} too, so a name in both gets the reply.
        /// </summary>
        internal static ExternalDeviceCommandSpecial Special(string device, string special, string input, string response, params object[] values)
        {
            var step = new ExternalDeviceCommandSpecial();
            step.CommandParameters13[ExternalDeviceCommandSpecial.ParameterNames.DeviceName].Value = device;
            step.CommandParameters13[ExternalDeviceCommandSpecial.ParameterNames.Special].Value = special;
            step.CommandParameters13[ExternalDeviceCommandSpecial.ParameterNames.Input].Value = input;
            step.CommandParameters13[ExternalDeviceCommandSpecial.ParameterNames.Response].Value = response;
            // Values go to {0}, {1}, ... in order: DOSE with "{0};{1}" and 2.5, 1 sets {0} = 2.5
            // and {1} = 1; with a "{0}" response, {0} then holds the reply.
            for (int i = 0; i < values.Length; i++)
                step.CommandParameters13["{" + i + "}"].Value = values[i];
            return step;
        }

        internal static void Run(params IExecCommand[] steps)
        {
            var procedure = new ExecCommandSequence("procedure");
            foreach (var step in steps) procedure.Commands.Add(step);
            Exception error = null;
            // Any exception fails the test; this keeps the last one raised, not the first.
            procedure.ExceptionOccured += (s, e) => error = e.Exception;
            procedure.Start();
            Assert.Null(error);
            Assert.Equal(CommandState.Done, procedure.CommandState);
        }

        /// <summary>
        /// Defaults to {0}, the placeholder every response template in these tests uses.
        /// </summary>
        private static string Reply(ExternalDeviceCommandSpecial step, string name = "{0}") => step.CommandParameters13[name].ValueAsString;

        [Fact]
        public void TheDosingUnitFillsDosesAndReportsItsPistonPosition()
        {
            var fill = Special(Dosino, "FILL", "", "{0}");
            var dose = Special(Dosino, "DOSE", "{0};{1}", "{0}", 2.5, 1);
            // The special is named "PISTION_GET" as spelled here; the device is looked up by that
            // exact text.
            var piston = Special(Dosino, "PISTION_GET", "", "{0}");
            var volume = Special(Dosino, "VOLUME_GET", "", "{0}");
            var port = Special(Dosino, "PORT_GET", "", "{0}");

            Run(fill, dose, piston, volume, port);

            Assert.Equal("RET_STAT_OK", Reply(fill));
            Assert.Equal("RET_STAT_OK", Reply(dose));
            // A full 10 mL fill reads 10000 (see the refused-call test), so dosing 2.5 mL leaves
            // 7.5 of 10, that is 7500.
            Assert.Equal("7500", Reply(piston));
            // The volume is compared to 2.5 formatted "F2" in the current culture, "2.50" or
            // "2,50".
            Assert.Equal(2.5.ToString("F2"), Reply(volume));
            // The port read back is the second DOSE value, 1.
            Assert.Equal("1", Reply(port));
        }

        /// <summary>The dosing and stirrer steps as the editor's Commands tree makes them name the attached devices.</summary>
        [Fact]
        public void StepsFromTheCatalogueReachTheAttachedDevices()
        {
            var fill = Tests.Commands.Catalogue.Create<ExternalDeviceCommandSpecial>("DosinoFill");
            var dose = Tests.Commands.Catalogue.Create<ExternalDeviceCommandSpecial>("DosinoDose");
            // A float is set here where the plain DOSE test used a double; the volume read below
            // is expected to be the same 2.50.
            dose.CommandParameters13["{0}"].Value = 2.5f;
            var stir = Tests.Commands.Catalogue.Create<ExternalDeviceCommandSpecial>("StirrerSpeed");
            stir.CommandParameters13["{0}"].Value = 8;
            var volume = Special(Dosino, "VOLUME_GET", "", "{0}");
            var speed = Special(Stirrer, "STIRRER_GET", "", "{0}");

            Run(fill, dose, stir, volume, speed);

            Assert.Equal(2.5.ToString("F2"), Reply(volume));
            // The catalogue steps are expected to name the attached dosing unit and stirrer, so
            // the direct reads see their effect.
            Assert.Equal("8", Reply(speed));
        }

        [Fact]
        public void TheStirrerIsSwitchedOnAndOff()
        {
            var on = Special(Stirrer, "STIRRER", "{0}", "{0}", 8);
            var speedOn = Special(Stirrer, "STIRRER_GET", "", "{0}");
            // Speed 0 switches the stirrer off; the next read must show 0 and the off call reply
            // OK.
            var off = Special(Stirrer, "STIRRER", "{0}", "{0}", 0);
            var speedOff = Special(Stirrer, "STIRRER_GET", "", "{0}");

            Run(on, speedOn, off, speedOff);

            Assert.Equal("8", Reply(speedOn));
            Assert.Equal("0", Reply(speedOff));
            Assert.Equal("RET_STAT_OK", Reply(off));
        }

        [Fact]
        public void DigitalOutputsAreSetAndTheInputsRead()
        {
            // The stand-in's inputs are wired back from outputs 1 to 8.
            var set = Special(DigitalIO, "SET", "{0}", "{0}", "10110000000001");
            // The set pattern has 14 characters and GET returns 8, "10110000", its first eight.
            var get = Special(DigitalIO, "GET", "", "{0}");

            Run(set, get);

            Assert.Equal("RET_STAT_OK", Reply(set));
            Assert.Equal("10110000", Reply(get));
        }

        [Fact]
        public void TheSampleProcessorMovesToARackPosition()
        {
            // Tower 2 goes to rack position 7; RACK_GET with tower 2 then reads 7. The rack code
            // checked below is compared as it stands.
            var move = Special(SampleProcessor, "MOVE", "{0};{1}", "{0}", 2, 7);
            var rack = Special(SampleProcessor, "RACK_GET", "{0}", "{0}", 2);

            Run(move, rack);

            Assert.Equal("RET_STAT_OK", Reply(move));
            Assert.Equal("7", Reply(rack));
            Assert.Equal("101000", ((ExternalVelvivelSampleProcessor)ExternalDeviceRepository.Find(SampleProcessor)).TheRackCode);
        }

        /// <summary>Homing takes the tower back to rack position 1, so a later move to the earlier position is made again.</summary>
        [Fact]
        public void TheSampleProcessorReturnsToARackPositionAfterHoming()
        {
            var move = Special(SampleProcessor, "MOVE", "{0};{1}", "{0}", 2, 7);
            var home = Special(SampleProcessor, "HOME", "{0}", "{0}", 2);
            var homeRack = Special(SampleProcessor, "RACK_GET", "{0}", "{0}", 2);
            // After homing reads position 1, the same move to 7 must be carried out again, not
            // taken as already done.
            var moveAgain = Special(SampleProcessor, "MOVE", "{0};{1}", "{0}", 2, 7);
            var rack = Special(SampleProcessor, "RACK_GET", "{0}", "{0}", 2);

            Run(move, home, homeRack, moveAgain, rack);

            Assert.Equal("RET_STAT_OK", Reply(home));
            Assert.Equal("1", Reply(homeRack));
            Assert.Equal("7", Reply(rack));
        }

        /// <summary>The procedure check (validation) asks the device for its specials and their input checks.</summary>
        [Fact]
        public void ValidationReportsAnUnknownSpecialAndASpeedOutOfRange()
        {
            // Checked without running: the stirrer has no DOSE special, 20 is out of its speed
            // range and 5 is in it, so exactly two errors are expected, in step order.
            var unknown = Special(Stirrer, "DOSE", "{0};{1}", "", 1, 1);
            var tooFast = Special(Stirrer, "STIRRER", "{0}", "", 20);
            var fine = Special(Stirrer, "STIRRER", "{0}", "", 5);
            var procedure = new ExecCommandSequence("procedure");
            procedure.Commands.Add(unknown);
            procedure.Commands.Add(tooFast);
            procedure.Commands.Add(fine);
            var data = new LanvaVan.Utils.Sequencer.Simulation.SimulatedData();

            new LanvaVan.Shared.Validation.ProcedureSimulator(procedure).ValidateAndSimulate(data);

            // Only Error-level results count, so warnings do not change the count.
            var errors = data.ResultInfoList.FindAll(r => r.Level == ResultInfo.ResultLevel.Error);
            Assert.Equal(2, errors.Count);
            Assert.Same(unknown, errors[0].Source);
            Assert.Contains("DOSE", errors[0].Message);
            Assert.Same(tooFast, errors[1].Source);
            Assert.Contains("out of range", errors[1].Message);
        }

        [Fact]
        public void ACallTheDeviceRefusesIsReportedInTheStepsResponse()
        {
            // A full 10 mL cylinder cannot take in another millilitre.
            var fill = Special(Dosino, "FILL", "", "{0}");
            // A negative volume asks the full cylinder to take in 1 mL; the reply is expected to
            // be RET_STAT_nvAction with the piston still at 10000, and Run still sees no
            // exception.
            var takeIn = Special(Dosino, "DOSE", "{0};{1}", "{0}", -1.0, 1);
            var piston = Special(Dosino, "PISTION_GET", "", "{0}");

            Run(fill, takeIn, piston);

            Assert.Equal("RET_STAT_nvAction", Reply(takeIn));
            Assert.Equal("10000", Reply(piston));
        }

        /// <summary>A device that has gone from the interface (unplugged): no device answers at its index.</summary>
        private static T Unplugged<T>(string name) where T : ExternalVelvivelOEM, new()
        {
            // Index 99 has no device behind it; the device goes straight into Devices, so each
            // test removes it in finally to leave the shared list as the fixture made it.
            var device = new T { Name = name, Device = 99 };
            ExternalDeviceRepository.Devices.Add(name, device);
            return device;
        }

        [Fact]
        public void AStirrerSpeedTheDeviceDoesNotTakeIsNotReadBackAsItsSpeed()
        {
            Unplugged<ExternalVelvivelStirrer>("ST-unplugged");
            try
            {
                var on = Special("ST-unplugged", "STIRRER", "{0}", "{0}", 8);
                var speed = Special("ST-unplugged", "STIRRER_GET", "", "{0}");

                Run(on, speed);

                Assert.Equal("RET_STAT_nvDevice", Reply(on));
                // The speed read back stays 0, not the 8 asked for, since the device never took
                // it.
                Assert.Equal("0", Reply(speed));
            }
            finally { ExternalDeviceRepository.Devices.Remove("ST-unplugged"); }
        }

        /// <summary>The box's inputs cannot be read, so a wait for all inputs low runs to its time limit.</summary>
        [Fact]
        public void AWaitForRemoteInputsDoesNotTakeAFailedReadForInputsLow()
        {
            Unplugged<ExternalVelvivelDigitalIO>("IO-unplugged");
            try
            {
                // The all-zero mask waits for every input low, for at most 1 s; a failed read must
                // not count as a match.
                var wait = new WaitForRemoteInputs { DeviceName = "IO-unplugged", Mask = "00000000", TimeOut = true, TimeLimit = 1 };
                var patterns = new System.Collections.Generic.List<string>();
                wait.BitPatternChanged += (s, e) => patterns.Add(e.Value);
                var watch = System.Diagnostics.Stopwatch.StartNew();

                Run(wait);

                // No pattern is ever read, so BitPatternChanged never fires and the wait lasts its
                // full limit; 0.9 s allows timer slack.
                Assert.Empty(patterns);
                Assert.True(watch.Elapsed.TotalSeconds >= 0.9, watch.Elapsed.ToString());
            }
            finally { ExternalDeviceRepository.Devices.Remove("IO-unplugged"); }
        }
    }
}
