/*
 * Drives one instrument from the console from start to finish. It lists the WinUSB devices and
 * opens one through two nested connection wrappers. It switches the electrochemical interface on
 * in potentiostatic mode, samples it directly and then through a sampler built from signal names,
 * and switches the cell off again. Next it loads a procedure file, writing the standard cyclic
 * voltammetry procedure to it first when no argument is given, narrows the scan, measures, prints
 * potential and current per command and disconnects. It returns 1 when no device is listed and 0
 * after a completed run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Sdk;
using LanvaVan.Shared;
using MadWizard.WinUSBNet;

namespace SdkExample
{
    /// <summary>
    /// Connects to the first WinUSB instrument, switches the cell on at a setpoint, reads and
    /// samples potential and current, runs a cyclic voltammetry procedure file and prints its
    /// points. Argument: the procedure file; without it the standard cyclic voltammetry procedure
    /// is written to CyclicVoltammetry.nox first.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Only the count of this list is used; the connection below is opened with Address 0,
            // not from an entry of the list.
            USBDeviceInfo[] devices = USBDevice.GetDevices(Winusb.DeviceGuid);
            Console.WriteLine("WinUSB instruments: {0}", devices.Length);
            if (devices.Length == 0)
            {
                Console.WriteLine("No instrument attached (set RENTERIA_STANDIN=1 for the stand-in).");
                return 1;
            }

            // info stays in a local because its InstrumentId is read after Connect to print the
            // serial.
            var info = new RenteriaConnectionInfo { Driver = UsbDriverType.WINUSB, Address = 0 };
            // Both imported namespaces define RenteriaConnection, so each is named in full: the
            // Apk connection is wrapped by the Sdk connection, which the Instrument wraps.
            var instrument = new LanvaVan.Renteria.Sdk.Instrument(new LanvaVan.Renteria.Sdk.RenteriaConnection(new LanvaVan.Renteria.Apk.RenteriaConnection(info)));
            {
                instrument.Connect();
                Console.WriteLine("Connected to {0}", info.InstrumentId.SerialUsedInUI);

                EI ei = instrument.Ei;
                // Mode, current range and setpoint are all set before CellOnOff, so the cell is
                // switched on with them already in place.
                ei.Mode = EI.EIMode.Potentiostatic;
                ei.CurrentRange = EI.EICurrentRange.CR10_1mA;
                ei.Setpoint = 0.5;
                ei.CellOnOff = EI.EICellOnOff.On;
                // One sample is taken with the interface's own sampler before Potential and
                // Current are printed.
                ei.Sampler.Sample();
                Console.WriteLine("Cell {0}, setpoint {1} V: E = {2:F4} V, I = {3:E4} A", ei.Cell ? "on" : "off", ei.Setpoint, ei.Potential, ei.Current);

                string[] signals = instrument.GetSignals;
                Console.WriteLine("Signals: {0}", string.Join(", ", signals));
                // EndsWith is case-sensitive here, so a name ending in "Potential" or "Current"
                // with a capital letter is left out of the readings.
                string[] readings = signals.Where(s => s.EndsWith("potential") || s.EndsWith("current")).ToArray();
                // Each Sample call on this sampler fills the values that GetSignal returns for the
                // chosen names.
                Sampler sampler = instrument.CreateSampler(readings, 0.02, false);
                for (int n = 0; n < 3; n++)
                {
                    // For n = 0, 1, 2 the setpoint becomes 0.1, 0.2 and 0.3 V, and each value is
                    // sampled after it is set.
                    ei.Setpoint = 0.1 * (n + 1);
                    sampler.Sample();
                    Console.WriteLine("Sample {0}: {1}", n + 1, string.Join(", ", readings.Select(s => string.Format("{0} = {1:G5}", s, sampler.GetSignal(s).Value))));
                }
                // The cell is switched off before the procedure is loaded and run.
                ei.CellOnOff = EI.EICellOnOff.Off;

                // The same name is used to write the default procedure and to load it, so the two
                // steps must agree.
                string procedureFile = args.Length > 0 ? args[0] : "CyclicVoltammetry.nox";
                if (args.Length == 0)
                {
                    // The command texts of the standard procedures come with the SDK's view data.
                    ViewDataLoader viewData = ViewDataLoader.Instance;
                    // The standard description is saved under procedureFile so that LoadProcedure
                    // below can read it back.
                    ProcedureDescription.UnsafeLoader.Save(DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry), procedureFile);
                }
                var procedure = (Procedure)instrument.LoadProcedure(procedureFile);
                Console.WriteLine("Procedure {0}: {1}", procedureFile, string.Join(", ", procedure.Commands.Names));
                // A short scan: vertices at +/-0.5 V in steps of 50 mV.
                Command cv = procedure.Commands["FH cyclic voltammetry 2"];
                // Only the loaded procedure in memory changes, not the file; the 1 V span between
                // the vertices is 20 steps of 0.05 V.
                cv.CommandParameters["Upper vertex"].Value = 0.5;
                cv.CommandParameters["Lower vertex"].Value = -0.5;
                cv.CommandParameters["Step"].Value = 0.05;
                // Wait blocks the main thread until the measurement ends, and a failure inside the
                // task comes out wrapped in an AggregateException.
                procedure.MeasureAsync().Wait();
                foreach (string name in procedure.Commands.Names)
                {
                    Command command = procedure.Commands[name];
                    // Commands without the calculated potential signal are skipped, so only
                    // measuring commands are printed.
                    if (!command.Signals.IdNames.Contains("EI_0.CalcPotential"))
                        continue;
                    // The current list is indexed with the potential count, so both lists are
                    // taken to have the same length.
                    var potentials = (IList<double>)command.Signals["EI_0.CalcPotential"].Value;
                    var currents = (IList<double>)command.Signals["EI_0.CalcCurrent"].Value;
                    Console.WriteLine("{0}: {1} points", name, potentials.Count);
                    for (int i = 0; i < potentials.Count; i++)
                        Console.WriteLine("  {0,4}  E = {1,8:F4} V  I = {2,12:E4} A", i, potentials[i], currents[i]);
                }
                // Disconnect is reached only when nothing above throws.
                instrument.Disconnect();
                Console.WriteLine("Disconnected");
            }
            return 0;
        }
    }
}
