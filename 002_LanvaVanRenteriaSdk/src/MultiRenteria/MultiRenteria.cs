/*
 * Connects to several instruments and runs procedures on them through one MeasurementEngine2.
 * ConnectToInstruments detects every instrument, keeps those whose serial appears in the
 * connection data and connects them in parallel. MeasureAsync prepares each procedure file on its
 * instrument, runs all of them in the engine, then maps each engine instrument back to the
 * caller's IInstrument. The serial number is the key throughout, so every instrument needs a real
 * serial rather than the "-" placeholder, and serials must be distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaVan.Shared;
using System.Collections.Concurrent;

namespace LanvaVan.Renteria.Sdk.MultiRenteria
{
    public static class MultiRenteria
    {
        public static List<IInstrument> ConnectToInstruments(IEnumerable<RenteriaConnectionData> connectionData, string embExeApp, string embFolder = "")
        {
            //Detect all instruments       
            var readSerialNr = true;
            // With readSerialNr true, detection also reads and caches each EEPROM and turns
            // automatic firmware upload on; the serial matching below depends on serials being
            // known.
            var allDetectedRenteriaInstruments = new Instrument().DetectInstruments(embExeApp, embFolder, readSerialNr);

            Console.WriteLine("All instruments detected: ");
            allDetectedRenteriaInstruments.ForEach(x => Console.WriteLine("\t - " + x.GetSerialNumber()));

            // The query is deferred, so the printout, the parallel connect and the returned list
            // each evaluate it again. Detected instruments not named in connectionData are
            // dropped, and entries with no detected instrument are ignored without error.
            var selectedRenteriaInstruments = allDetectedRenteriaInstruments.Where(instrument => connectionData.Select(cd => cd.SerialNr).Contains(instrument.GetSerialNumber()));

            Console.WriteLine("Selected instruments: ");
            selectedRenteriaInstruments.ToList().ForEach(x => Console.WriteLine("\t - " + x.GetSerialNumber()));

            //Parallel connection
            selectedRenteriaInstruments.AsParallel().ForAll((instrument) =>
            {
                // Single throws if connectionData lists this serial twice; inside ForAll such an
                // exception reaches the caller wrapped in an AggregateException.
                var instrumentData = connectionData.Single(cd => cd.SerialNr == instrument.GetSerialNumber());
                instrument.HardwareSetupFile = instrumentData.HardwareSetupFile;
                instrument.RenteriaConnection.RenteriaConnection_sdk.Connect();
                instrument.RenteriaConnection.RenteriaConnection_sdk.Ast.PushPollTime((short) 5);
                ((Instrument)instrument).Register(false);
            });

            return selectedRenteriaInstruments.ToList();
        }



        private static MeasurementEngine2.MeasurementEngineInstrument CreateMeasurementEngineInstrument(IInstrument instrument, string procFilename)
        {
            var measurementEngineInstrument = new MeasurementEngine2.MeasurementEngineInstrument();

            var serial = instrument.GetSerialNumber();

            // "-" is what GetSerialNumber returns when the connection, its info or its instrument
            // id is null.
            if (serial.Equals("-"))
                throw new InvalidOperationException("Cannot clone procedure on instrument with no serialnumber attached.");

            var proc = (Renteria.Sdk.Procedure)instrument.PrepareProcedure(procFilename);

            RenteriaDebugExtensions.CheckProcedure(proc.ProcedureDescription.ExecCommand, TheRenteria.GetInstance(serial));           

            measurementEngineInstrument.ProcedureDescriptions.Add(proc.ProcedureDescription);
            measurementEngineInstrument.Instrument = GetInstance(instrument);

            return measurementEngineInstrument;
        }


        private static Renteria.Instrument GetInstance(IInstrument instrument)
        {
            var serial = instrument.GetSerialNumber();

            if (serial.Equals("-"))
                throw new InvalidOperationException("Cannot clone procedure on instrument with no serialnumber attached.");

            return TheRenteria.GetInstance(serial).GetInstrument();
        }


        public static Dictionary<IInstrument, IProcedure> Measure(IDictionary<IInstrument, string> instruments)
        {
            // Blocks on the task, so failures surface wrapped in an AggregateException; the await
            // inside uses ConfigureAwait(false), so its continuation does not need the caller's
            // context.
            return MeasureAsync(instruments).Result;
        }

        public static async Task<Dictionary<IInstrument, IProcedure>> MeasureAsync(IDictionary<IInstrument, string> instruments)
        {
            var measurementEngine = new MeasurementEngine2();

            foreach (var instrumentWithProc in instruments)
            {
                measurementEngine.Instruments.Add(CreateMeasurementEngineInstrument(instrumentWithProc.Key, instrumentWithProc.Value));
            }

            // Engine exceptions are only written to the console here, not collected or rethrown.
            measurementEngine.ExceptionOccured += (s, e) => { Console.WriteLine(string.Format("Measurement exception: {0}", e.Value)); };

            await measurementEngine.Start(true).ConfigureAwait(false);
            var result = new Dictionary<IInstrument, IProcedure>();

            foreach (var engineInstrument in measurementEngine.Instruments)
            {
                // Maps back through SerialUsedInUI, the field GetSerialNumber reads; Single throws
                // if no key or several keys carry that serial.
                var serial = TheRenteria.FindInstance(engineInstrument.Instrument).GetSerial().SerialUsedInUI;

                var instrument = instruments.Keys.Single(s => s.GetSerialNumber().Equals(serial));
                // Each engine instrument was given exactly one description, so index 0 is it; the
                // new Procedure has no connection.
                var proc = new Renteria.Sdk.Procedure(engineInstrument.ProcedureDescriptions[0], null);

                result.Add(instrument, proc);
            }


            return result;
        }

        public async static Task<Tuple<IInstrument, IProcedure>> MeasureAsync(IInstrument instrument, string procedureFileName)
        {
            var dictionary = new Dictionary<IInstrument, string>
            {
                { instrument, procedureFileName }
            };

            var result = await MeasureAsync(dictionary).ConfigureAwait(false);
           
            return Tuple.Create(result.First().Key, result.First().Value);

        }
    }
}
