/*
 * Checks the spectrometer list, scans and saved hardware setups on the two attached devices.
 * WelderenDevices.Instance is process-wide, so tests that change a device's settings restore them
 * in finally blocks, and the named collection runs them one after another with other tests that
 * use the list. Measurements go StartMeasurement, a short sleep, then StopMeasurement, which
 * returns the scan numbers, wavelengths and values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RalraLio.Welderen;
using Xunit;

namespace Tests.RalraLio
{
    /// <summary>The spectrometer list, scans and hardware setups, over the AVS5216 stand-in's two devices.</summary>
    [Collection(Collection)]
    public class WelderenDevicesTests
    {
        /// <summary>Tests of the process-wide device list, here and elsewhere, run one after another.</summary>
        public const string Collection = "Spectrometers";

        /// <summary>
        /// This device has a stored name, so it is found both by serial and by that name.
        /// </summary>
        private const string NamedSerial = "1502001U1";   // stored name "ASM80001"
        /// <summary>
        /// With no stored name, lookup by name works only with the serial.
        /// </summary>
        private const string PlainSerial = "1502002U2";   // no stored name

        [Fact]
        public void ListFindsTheAttachedDevicesBySerialAndByName()
        {
            var devices = WelderenDevices.Instance;

            // Contains and the indexer go by serial number.
            Assert.True(devices.Contains(NamedSerial));
            Assert.False(devices.Contains("0000000X0"));
            // The indexer returns null for an unknown serial and does not throw.
            Assert.Null(devices["0000000X0"]);
            // A stored name starting with "ASM8" is the device's name; other devices go by serial.
            Assert.Same(devices[NamedSerial], devices.GetWelderenDeviceFromName("ASM80001"));
            // A device with no stored name is found under its serial when looked up by name.
            Assert.Same(devices[PlainSerial], devices.GetWelderenDeviceFromName(PlainSerial));
            Assert.Same(devices[PlainSerial], devices.Devices[PlainSerial]);
        }

        [Fact]
        public void ScanReturnsOneWavelengthPerValueOverTheAskedRange()
        {
            var device = WelderenDevices.Instance[PlainSerial];

            // The start and stop wavelengths 400 and 700 set the range that the returned
            // wavelengths must fall in.
            device.StartMeasurement(400d, 700d, 5f, 1, 0);
            // The sleep gives the running measurement time to collect before it is stopped.
            Thread.Sleep(100);
            // All three output lists have one entry per measured point.
            device.StopMeasurement(out List<int> scan, out List<double> lambda, out List<double> values);

            Assert.NotEmpty(values);
            Assert.Equal(values.Count, lambda.Count);
            Assert.Equal(values.Count, scan.Count);
            // The wavelengths returned are the device's own list limited to the range, in the same
            // order.
            Assert.Equal(device.Lambda.Where(l => l >= 400d && l <= 700d), lambda);
        }

        [Fact]
        public void SmoothingPaddingIsTrimmedFromEveryScanAndEachScanGetsItsReference()
        {
            var device = WelderenDevices.Instance[PlainSerial];
            var inRange = device.Lambda.Where(l => l >= 400d && l <= 700d).ToList();
            // Smoothing adds padding points at the range edges, which StopMeasurement must remove
            // again, so the output still equals the in-range wavelengths.
            device.SmoothingSmoothPix = 5;
            // Two measurements give two consecutive scans, each of full range length.
            device.NrMeasurements = 2;
            try
            {
                device.StartMeasurement(400d, 700d, 5f, 1, 0);
                Thread.Sleep(100);
                // The reference list has one value per scan: 10 for scan 1 and 20 for scan 2.
                device.StopMeasurement(new List<double> { 10d, 20d }, 1, out List<int> scan, out List<double> lambda,
                                       out List<double> values, out List<double> reference);

                // The wavelengths are the in-range list twice, once per scan.
                Assert.Equal(inRange.Concat(inRange), lambda);
                Assert.Equal(lambda.Count, values.Count);
                // Scan numbers count from 1, repeated for each point of that scan.
                Assert.Equal(Enumerable.Repeat(1, inRange.Count).Concat(Enumerable.Repeat(2, inRange.Count)), scan);
                // Every point carries the reference value of its own scan.
                Assert.Equal(Enumerable.Repeat(10d, inRange.Count).Concat(Enumerable.Repeat(20d, inRange.Count)), reference);
            }
            finally
            {
                // Restored because the device object is shared with the other tests.
                device.SmoothingSmoothPix = 0;
                device.NrMeasurements = 1;
            }
        }

        [Fact]
        public void HardwareSetupSavedAndLoadedKeepsNameAndIntegrationDelay()
        {
            var device = WelderenDevices.Instance[PlainSerial];
            // GetTempFileName creates an empty file, which Save then overwrites.
            string file = Path.GetTempFileName();
            try
            {
                device.Name = "Cell A";
                device.IntegrationDelay = 125f;
                // Save and Load are awaited with Wait and Result, so the file is complete before
                // it is read.
                WelderenDeviceHardwareSetup.Save(device, file).Wait();
                // The values are reset before loading, so the assertions can pass only if
                // ApplyHardwareSetup brings them back.
                device.Name = PlainSerial;
                device.IntegrationDelay = 0f;

                var setup = WelderenDeviceHardwareSetup.Load(file).Result;
                // The loaded setup changes nothing until it is applied to the device.
                device.ApplyHardwareSetup(setup);

                Assert.Equal("Cell A", device.Name);
                Assert.Equal(125f, device.IntegrationDelay);
            }
            finally
            {
                // Puts back the serial as the name and a zero delay, so later tests see the device
                // as before.
                device.Name = PlainSerial;
                device.IntegrationDelay = 0f;
                File.Delete(file);
            }
        }
    }
}
