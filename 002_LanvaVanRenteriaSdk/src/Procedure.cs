using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaVan.Shared;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// A procedure stored on the Renteria.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class Procedure : EcoObjectBase<ProcedureDescription>, IProcedure
    {

        /// <summary>
        /// Constructor of the procedure, based on a ProcedureDescription.
        /// </summary>
        /// <param name="p">The procedure desctiption</param>
        /// <param name="connection">The connection with the instrument, can be null. </param>
        public Procedure(ProcedureDescription p, RenteriaConnection connection)
            : base(p)
        {

            // Referencing the singleton forces its static constructor to run, which points the
            // view data helper at this assembly's resources before view data is applied to the
            // command tree.
            if (ViewDataLoader.Instance != null)
            {
                ViewDataElementHelper.ApplyViewData(this.ProcedureDescription.ExecCommand);
            }
            this._connection = connection;
        }


        /// <summary>
        /// Null until the first measurement; each MeasureAsync call replaces it with a fresh
        /// engine.
        /// </summary>
        private MeasurementEngine2 MeasurementEngine { get; set; }


        /// <summary>
        /// True only while the engine is in Validating or Busy; false before the first measurement and
        /// after Finished.
        /// </summary>
        public bool IsMeasuring
        {
            get { return this.MeasurementEngine != null &&
                        (this.MeasurementEngine.State == MeasurementEngine2.MeasurementEngineState.Validating ||
                         this.MeasurementEngine.State == MeasurementEngine2.MeasurementEngineState.Busy);}
        }

        /// <summary>
        /// Runs the measurement and returns when it has ended; exceptions raised by the engine
        /// are thrown to the caller here, as MeasureAsync throws them.
        /// </summary>
        public void Measure()
        {
            this.MeasureAsync().GetAwaiter().GetResult();
        }

        public async Task MeasureAsync()
        {
            // This dereferences the connection before the null check below, so a procedure built
            // with a null connection fails here with a NullReferenceException rather than with the
            // "No connection" message.
            var renteria = TheRenteria.FindInstance(this._connection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer);

            RenteriaDebugExtensions.CheckProcedure(this.ProcedureDescription.ExecCommand, renteria);

            // A new run is allowed only when no engine exists or the previous one is Finished or
            // Idle.
            if (this.MeasurementEngine != null &&
                 (this.MeasurementEngine.State != MeasurementEngine2.MeasurementEngineState.Finished &&
                  this.MeasurementEngine.State != MeasurementEngine2.MeasurementEngineState.Idle))
            {
                throw new ApplicationException("Cannot start procedure multiple times");
            }
            if (this._connection == null || !this._connection.IsConnected)
            {
                throw new ApplicationException("No connection with device");
            }
            // The engine holds exactly one instrument running exactly this procedure description.
            this.MeasurementEngine = new MeasurementEngine2();
            this.MeasurementEngine.Instruments.Add(new MeasurementEngine2.MeasurementEngineInstrument());
            this.MeasurementEngine.Instruments[0].ProcedureDescriptions.Add(this.ProcedureDescription);
            this.MeasurementEngine.Instruments[0].Instrument = TheRenteria.FindInstance(this._connection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer).GetInstrument();
            // Engine errors are collected rather than thrown so that the run can finish before
            // they are reported.
            this.MeasurementEngine.ExceptionOccured += this.MeasurementEngine_ExceptionOccured;
            // Errors from an earlier run are cleared so that only this run's errors are reported.
            this.exceptions.Clear();
            // ConfigureAwait(false) keeps the continuation off the caller's context, so the
            // blocking Measure does not deadlock on a UI thread.
            await this.MeasurementEngine.Start(true).ConfigureAwait(false);

            // All errors collected during the run are thrown together, after the engine has
            // completed.
            if (this.exceptions.Any())
            {
                // A copy is passed so that the AggregateException does not share the list that the
                // next run clears.
                throw new AggregateException(new List<Exception>(this.exceptions));
            }
        }

        /// <summary>
        /// Aborts the running measurement; does nothing before the first measurement.
        /// </summary>
        public void Abort()
        {
            if (this.MeasurementEngine != null)
                this.MeasurementEngine.Abort();
        }

        /// <summary>
        /// Pauses the procedure; Continue resumes it.
        /// </summary>
        public void Hold()
        {
            this.ProcedureDescription.ExecCommand.Hold();
        }

        public void Continue()
        {
            this.ProcedureDescription.ExecCommand.Continue();
        }

        /// <summary>
        /// Stops the innermost running command, so the procedure goes on with the next one.
        /// </summary>
        public void Skip()
        {
            IExecCommand running = CommandModel.BuildFlatExecuteList(this.ProcedureDescription.ExecCommand)
                .LastOrDefault(c => c.CommandState == CommandState.Running);
            if (running != null)
                running.Stop();
        }

        private readonly List<Exception> exceptions = new List<Exception>();
        void MeasurementEngine_ExceptionOccured(object sender, LanvaVan.Utils.ValueEventArgs<Exception> e)
        {
            this.exceptions.Add(e.Value);
        }


        /// <summary>
        /// Returns the procedure.
        /// </summary>
        public ProcedureDescription ProcedureDescription
        {
            get { return this.EcoObject; }
        }


        /// <summary>
        /// Creates a deep clone of the procedure.
        /// </summary>
        /// <returns>The new procedure.</returns>
        public IProcedure Clone()
        {
            // The clone gets a deep copy of the description but shares the same connection.
            return new Procedure(SerializeHelper.Clone(this.ProcedureDescription, default(StreamingContextStates), null), _connection);
        }

        /// <summary>
        /// Loads the file and returns the Procedure
        /// </summary>
        /// <param name="fileName">the full filname of the procedure to load</param>
        /// <returns>the new procedure</returns>
        public IProcedure Load(string fileName)
        {
            // Procedure files that need conversion are rejected with an exception instead of being
            // converted.
            return new Procedure(ProcedureDescription.Load(fileName, true, delegate(object o) { throw new ApplicationException("No converter available"); }, null), _connection);
        }

        /// <summary>
        /// The filename of the procedure.
        /// </summary>
        public string FileName
        {
            get { return EcoObject.FileName; }
            set { EcoObject.FileName = value; }
        }

        /// <summary>
        /// Save the procedure to a new file.
        /// </summary>
        /// <param name="fileName">Filename</param>
        public void SaveAs(string fileName)
        {
            // Sync is called before saving so that pending edits are written to the file.
            EcoObject.Sync();
            ProcedureDescription.UnsafeLoader.Save(this.EcoObject, fileName);
        }

        /// <summary>
        /// Save the procedure by replacing the current file.
        /// </summary>
        public void Save()
        {
            EcoObject.Sync();
            ProcedureDescription.UnsafeLoader.Save(this.EcoObject, this.FileName);
        }

        private ProcedureCommandList _commands;

        /// <summary>
        /// Created on first access and then reused; it reads the live description, so later edits
        /// are visible.
        /// </summary>
        public ProcedureCommandList Commands
        {
            get
            {
                if (this._commands == null)
                    this._commands = new ProcedureCommandList(this.EcoObject);
                return this._commands;
            }
        }


        private FraCommandList _fraCommands;

        /// <summary>
        /// Created lazily and cached, in the same way as Commands.
        /// </summary>
        public FraCommandList FraCommands
        {
            get
            {
                if (this._fraCommands == null)
                    this._fraCommands = new FraCommandList(this.EcoObject);
                return this._fraCommands;
            }
        }

        private RenteriaConnection _connection;

        /// <summary>
        /// Opens a modal editor that works directly on this description; nothing is saved unless
        /// Save is called.
        /// </summary>
        public void Edit()
        {
            if (this.ProcedureDescription != null)
            {
                var editor = new ProcedureQuickEditForm(this.ProcedureDescription.FileName, this.ProcedureDescription);
                editor.ShowDialog();
            }
        }
    }


}
