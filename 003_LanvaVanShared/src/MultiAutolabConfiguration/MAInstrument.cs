/*
 * Holds one instrument's settings in a multi-instrument setup: which connected instrument to use,
 * a procedure file or the active procedure, an output file or database storage, and plot settings.
 * Only these settings are binary-serialized; the measuring state and the running procedure are
 * runtime-only and are not kept across serialization. Setting State raises StateChanged when the
 * value changes. Validate reports problems as error entries in a SimulatedData result instead of
 * throwing, so a caller sees several problems at once.
 */
using System;
using System.IO;
using LanvaVan.Renteria;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.MultiAutolabConfiguration {
	/// <summary>
	/// A single instrument in a Multi-instrument setup
	/// </summary>
	[Serializable]
	public class MAInstrument {
		private string _name;
		private string _description;
		private string _selectedInstrument;
		private string _procedure;
		private bool _useActiveProcedure;
		private string _output;
		private bool _storeInDb;
		private bool _selected;

		/// <summary>
		/// Newly constructed instances start with their own table, but the setter accepts any
		/// value, including null.
		/// </summary>
		private GeneralSettingsTable _plotSettings =
			new GeneralSettingsTable();

		[NonSerialized] private MAMeasuringState _state;
		[NonSerialized] private ProcedureDescription _runProcedure;

		/// <summary>
		/// The field: target applies NonSerialized to the compiler-generated delegate field, so
		/// subscribers are not serialized along with the instrument.
		/// </summary>
		[field: NonSerialized]
		public event ValueChangeEventHandler<MAMeasuringState> StateChanged;

		protected void OnStateChanged(MAMeasuringState oldState,
		                              MAMeasuringState newState) {
			// With no subscribers the event is null, so it is raised only when someone listens.
			if (StateChanged != null) {
				StateChanged(this, new ValueChangeEventArgs<MAMeasuringState>
					(oldState, newState));
			}
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public string Description {
			get { return _description; }
			set { _description = value; }
		}

		public string SelectedInstrument {
			get { return _selectedInstrument; }
			set { _selectedInstrument = value; }
		}

		public string Procedure {
			get { return _procedure; }
			set { _procedure = value; }
		}

		public bool UseActiveProcedure {
			get { return _useActiveProcedure; }
			set { _useActiveProcedure = value; }
		}

		public string Output {
			get { return _output; }
			set { _output = value; }
		}

		public bool StoreInDatabase {
			get { return _storeInDb; }
			set { _storeInDb = value; }
		}

		public bool Selected {
			get { return _selected; }
			set { _selected = value; }
		}

		public GeneralSettingsTable PlotSettings {
			get { return _plotSettings; }
			set { _plotSettings = value; }
		}

		/// <summary>
		/// Gets or sets the measuring state.
		/// </summary>
		public MAMeasuringState State {
			get { return _state; }
			set {
				// Assigning the current state again raises no event. The old value is captured
				// before the overwrite so handlers get both values.
				if (value != _state) {
					MAMeasuringState oldState = _state;
					_state = value;
					OnStateChanged(oldState, _state);
				}
			}
		}

		/// <summary>
		/// The procedure that is executed on the instruments, <c>null</c> when
		/// it is not executing a procedure.
		/// </summary>
		public ProcedureDescription RunProcedure {
			get { return _runProcedure; }
			set { _runProcedure = value; }
		}

		/// <summary>
		/// Validate if this instrument is available to perform a measurement.
		/// </summary>
		public SimulatedData Validate() {
			// Errors accumulate in this result. An empty ResultInfoList means the instrument
			// passed every check.
			SimulatedData data = new SimulatedData();
			TheRenteria instrument = null;
			// A missing instrument name is reported, but validation goes on to check the procedure
			// and the output.
			if (String.IsNullOrEmpty(_selectedInstrument)) {
				data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
				                                       	Error,
				                                       Resources.
				                                       	MAValidation_NoInstrumentSelected,
				                                       this));
			}
			else {
				// The null check below covers a name with no instance as well as one that is not
				// connected.
				instrument = TheRenteria.GetInstance(_selectedInstrument);
				if (instrument == null || !instrument.Connection.IsConnected) {
					data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
					                                       	Error,
					                                       Resources.
					                                       	MAValidation_NoConnection,
					                                       this));
				}
				else if (instrument.IsMeasuring) {
					data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
					                                       	Error,
					                                       string.Format
					                                       	(Resources.
					                                       	 	MAValidation_AlreadyMeasuring,
					                                       	 _selectedInstrument),
					                                       this));
				}
				else {
					// A non-null result means the instrument type check failed.
					ResultInfo result = instrument.CheckInstrumentType();
					if (result != null) {
						data.ResultInfoList.Add(result);
						// This is the only early exit, so a type error hides any procedure or
						// output errors.
						return data;
					}
				}
			}
			// The procedure path is checked only when a procedure file is used. File.Exists
			// returns false for a null or empty path, so an unset procedure is reported here.
			if (!_useActiveProcedure && !File.Exists(_procedure)) {
				data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
				                                       	Error,
				                                       Resources.
				                                       	MAValidation_NonExProcedure,
				                                       this));
			}
			// When results go to the database, the output path is not checked at all.
			if (!_storeInDb) {
				// Only the output's directory must exist; the file itself may be new.
				if (String.IsNullOrEmpty(_output)) {
					data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
					                                       	Error,
					                                       Resources.
					                                       	MAValidation_NoOutputFile,
					                                       this));
				}
				else if (!Directory.Exists(Path.GetDirectoryName(_output))) {
					data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.
					                                       	Error,
					                                       Resources.
					                                       	MAValidation_InvalidOutputDir,
					                                       this));
				}
			}
			return data;
		}

		public override string ToString() {
			// Returns the configured name for display, which may be null if no name was set.
			return _name;
		}
	}
}
