/*
 * Validates and simulates electrochemical commands against a simulated instrument before they run,
 * and reports problems as ResultInfo entries on the shared SimulatedData result list. The simulate
 * hooks replay a command's pre-condition, option and post-condition get/set values on the
 * InstrumentSimulator stored under "Instrument", in that order around the base simulation.
 * Validate checks the connection, pre/post values, the integrator and automatic current ranging,
 * option values, cutoff signals and sampler signals, then calls the base. Protected helpers return
 * lists of ResultInfo that derived simulators merge for module, current range, bandwidth, filter,
 * ECN, buffer, booster and sample-time checks. PostValidate and GetMemoryFootPrint cover recorded
 * buffer values and memory use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.AutolabHardware;
using SimulatorBase = LanvaVan.Utils.Sequencer.Simulation.SimulatorBase;

namespace LanvaVan.Renteria.Simulation {
	/// <summary>
	/// Base simulator for function-handler commands; ExecCommand is probed through interfaces such
	/// as IOptionSupport, IPrePostConditions and sampler support, so each check runs only for
	/// commands that implement the matching interface.
	/// </summary>
	public class SimFHSimulatorBase : SimulatorBase {
		/// <summary>
		/// Key looked up in the command's GeneralSettingsTable by CheckEcnCellOnOff; when that
		/// setting is true, the cell and manual cell switch checks are skipped.
		/// </summary>
		public const string SkipCellCheck = "SkipCellCheck";
		public const string AppliedDcValue = "AppliedDCValue";
		
		#region Constructor
		public SimFHSimulatorBase(IExecCommand execCommand) : base(execCommand) {
		}
		#endregion

		#region override Pre, Simulate, Post
		/// <summary>
		/// Simulates the pre-condition get/set values before the base simulation, so base steps see
		/// the instrument state they set up.
		/// </summary>
		protected override void OnPreSimulate(SimulatedData simulatorData) {
			var pre = ExecCommand as IPrePostConditions;
			if ((pre != null) && (pre.PreGetSetValues != null)) {
				// Drops "FutureSetpointContribution" entries whose target is a surrogate
				// HEIObjectBase before simulating. RemoveAll edits the command's own
				// PreGetSetValues list, so the entries stay removed after this call.
				pre.PreGetSetValues.RemoveAll(v => (v.Name == "FutureSetpointContribution" && v.Target is HEIObjectBase && ((HEIObjectBase)v.Target).IsSurrogate));
				SimulateGetSetValues(GetInstrumentSimulator(simulatorData), pre.PreGetSetValues);
			}
			base.OnPreSimulate(simulatorData);
		}

		/// <summary>
		/// Replays the get/set values of every HOptionGetSetValues option in option order, then
		/// runs the base simulation.
		/// </summary>
		protected override void OnSimulate(SimulatedData simulatorData) {
			foreach (var opt in FindOptions<HOptionGetSetValues>()) {
				SimulateGetSetValues(GetInstrumentSimulator(simulatorData), opt.GetSetValues);
			}
			base.OnSimulate(simulatorData);
		}

		/// <summary>
		/// Post-condition values are simulated after the base step, the reverse order of
		/// OnPreSimulate, so they act on the state the command leaves behind.
		/// </summary>
		protected override void OnPostSimulate(SimulatedData simulatorData) {
			base.OnPostSimulate(simulatorData);
			var post = ExecCommand as IPrePostConditions;
			if ((post != null) && (post.PostGetSetValues != null)) {
				SimulateGetSetValues(GetInstrumentSimulator(simulatorData), post.PostGetSetValues);
			}
		}
		#endregion

		#region virtual Validate

		/// <summary>
		/// Validates both the pre and post get/set value lists of an IPrePostConditions command
		/// against Resource.Properties; fix is passed on to SimGetSetValues.Validate unchanged.
		/// </summary>
		private void ValidatePrePostConditions(SimulatedData simulatorData, bool fix) {
			var pre = ExecCommand as IPrePostConditions;
			if (pre==null) {return;}

			if (pre.PreGetSetValues != null)
				SimGetSetValues.Validate(
					pre.PreGetSetValues,
					Resource.Properties,
					simulatorData,
					ExecCommand,
					fix);

			if (pre.PostGetSetValues!=null) {
				SimGetSetValues.Validate(
					pre.PostGetSetValues,
					Resource.Properties,
					simulatorData,
					ExecCommand,
					fix);
			}
		}
		
		/// <summary>
		/// Top-level validation; adds every finding to simulatorData.ResultInfoList and calls the
		/// base Validate last.
		/// </summary>
		public override void Validate(SimulatedData simulatorData, bool fix) {
			var simulator = simulatorData["Instrument"] as InstrumentSimulator;
			// When a simulator is present but the electrochemical interface is not connected, an
			// error is raised unless the command is an FHHold that neither always needs its
			// embedded object nor runs in a sequence. Commands of any other type always get the
			// error in this state.
			if (simulator != null && !simulator.Instrument.ElectrochemicalInterface.IsConnected) {
				var holdCommand = ExecCommand as FHHold;
				if (holdCommand == null || holdCommand.AlwaysNeedsEmbeddedObject || holdCommand.RunsInSequence) {
					simulatorData.ResultInfoList.Add(new ResultInfo(
						ResultInfo.ResultLevel.Error,
						Resource.ValidationStringGeneral_NoRenteriaConnection,
						CommandModel.FindRootOfCommandModel(ExecCommand)));
				}
			}

			ValidatePrePostConditions(simulatorData, fix);
			ValidateIntegratorAndCurrentRange(simulatorData, fix);

			// Option get/set values are validated against Resource.Options, not
			// Resource.Properties as the pre/post lists are.
			foreach (HOptionGetSetValues opt in FindOptions<HOptionGetSetValues>()) {
				SimGetSetValues.Validate(opt.GetSetValues, Resource.Options, simulatorData, ExecCommand, fix);
			}

			ValidateCutoffSignals(simulatorData, fix);

			// Only a local sampler is checked for missing signals; the global sampler is used by
			// ValidateIntegratorAndCurrentRange.
			var localSamplerSupport = ExecCommand as ILocalSamplerSupport;
			if(localSamplerSupport!=null) {
				HEISampler sampler = localSamplerSupport.Sampler;
				if(sampler!=null) {
					simulatorData.ResultInfoList.AddRange(CheckSignalsInSamplerAvailability(sampler, ExecCommand));
				}
			}
			base.Validate(simulatorData, fix);
		}

		/// <summary>
		/// Applies only when the command has a global sampler. An "Integrator" sample segment item
		/// together with automatic current ranging is an error. With an integrator, the drift reset
		/// recorded on the simulator must exist, be no older than 60 minutes, and match the current
		/// range now set on the interface; each failure is a warning.
		/// </summary>
		private void ValidateIntegratorAndCurrentRange(SimulatedData simulatorData, bool fix) {
			var globalSamplerSupport = ExecCommand as IGlobalSamplerSupport;
			if(globalSamplerSupport!=null && globalSamplerSupport.Sampler!=null) {
				var integratorSet = null != globalSamplerSupport.Sampler.SampleSegments.FindSampleSegmentItem(
					"Integrator");
				var optionSupport = ExecCommand as IOptionSupport;
				if (optionSupport != null) {
					var options = new List<HOptionAutomaticCurrentRanging>();
					if (optionSupport.Options != null) {
						options = optionSupport.Options.Find<HOptionAutomaticCurrentRanging>();
					}
					// The non-short-circuit & evaluates both sides; the error is added only when
					// at least one automatic current ranging option exists and the integrator is
					// sampled.
					if (options.Count > 0 & integratorSet) {
						var result = new ResultInfo(
							ResultInfo.ResultLevel.Error, 
							Resource.Check_AutomaticCurrentrangingSpecified, 
							ExecCommand);
						simulatorData.ResultInfoList.Add(result);
					}
				}

				if (integratorSet) {
					var simulator = GetInstrumentSimulator(simulatorData);
					if(!simulator.ResetIntegratorDriftTime.HasValue || !simulator.ResetIntegratorDriftCurrentRange.HasValue) {
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringIntegrator_NoReset, ExecCommand));
					} else {
						// Compares against the wall clock, so the same command can pass now and
						// warn later: a reset recorded 61 minutes earlier gives an interval above
						// 60 minutes and the "reset long ago" warning.
						var interval = DateTime.Now - simulator.ResetIntegratorDriftTime.Value;
						if (interval>TimeSpan.FromMinutes(60)) {
							simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringIntegrator_ResetLongAgo, ExecCommand));
						}
						// The current range read from the simulated interface must equal the range
						// stored at the last drift reset, otherwise the reset is treated as done
						// for a different range.
						var cr = simulator.GetSetValue_Get<CurrentRange>(simulator.Instrument.ElectrochemicalInterface, "CurrentRange");
						if(cr.ValueT!=simulator.ResetIntegratorDriftCurrentRange.Value) {
							simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringIntegrator_ResetWrongCR, ExecCommand));
						}
					}
				} 
			}
		}

		/// <summary>
		/// Returns script command options of type T
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		protected List<T> FindOptions<T>() where T : HOption {
			// Returns an empty list rather than null when the command has no option support or no
			// options, so callers can iterate the result directly.
			var r = new List<T>();
			var optionSupport = ExecCommand as IOptionSupport;
			if (optionSupport == null) {
				return r;
			}
			if (optionSupport.Options == null) {
				return r;
			}
			r.AddRange(optionSupport.Options.Find<T>());
			return r;
		}
		
		/// <summary>
		/// Returns the InstrumentSimulator stored in the SimulatedData variable
		/// </summary>
		/// <param name="simulatorData"></param>
		/// <returns></returns>
		protected static InstrumentSimulator GetInstrumentSimulator(SimulatedData simulatorData) {
			// Returns null when "Instrument" holds no InstrumentSimulator. Otherwise it points the
			// simulator's ResultInfoList at this data's list, so messages raised during simulation
			// land in the same collection as the validation results.
			var inst = simulatorData["Instrument"] as InstrumentSimulator;
			if (inst != null) {
				inst.ResultInfoList = simulatorData.ResultInfoList;
			}
			return inst;
		}
		
		/// <summary>
		/// Simulates each get/set value in list order; a later entry for the same target can change
		/// what an earlier one set.
		/// </summary>
		protected static void SimulateGetSetValues(InstrumentSimulator instr,
		                                           IList<GetSetValue> gsValues) {
			foreach (var gsValue in gsValues) {
				instr.SimulateGetSetValue(gsValue);
			}
		}
		
		/// <summary>
		/// Checks if there is a AutomaticCurrentrange in the Options
		/// </summary>
		protected bool CheckIfAutomaticCurrentrangingInOptions() {
			// Gives the same answer as FindOptions<HOptionAutomaticCurrentRanging>().Count > 0,
			// which already yields an empty list in both early-return cases.
			var optionSupport = ExecCommand as IOptionSupport;
			if (optionSupport == null) return false;
			if (optionSupport.Options == null) return false;
			
			List<HOptionAutomaticCurrentRanging> optACR =
				FindOptions<HOptionAutomaticCurrentRanging>();
			if (optACR.Count == 0) return false;
			
			return true;
		}
		
		/// <summary>
		/// Checks if the currentrange matches the one for the current
		/// </summary>
		/// <param name="ei">The EI to check the current ranges against</param>
		/// <param name="bestCr">The best current range for the amount of current</param>
		/// <param name="usedCr">The current range actually used</param>
		/// <param name="error">The resource for error</param>
		/// <param name="wrn">The resource for wrn</param>
		/// <returns>A list of ResultInfo objects representing the warnings and errors</returns>
		protected List<ResultInfo> CheckGalvanostaticCurrentRange(
			HEI ei,
			CurrentRange bestCr,
			CurrentRange usedCr,
			string error = "Check_CurrentRangeTooSmallToApplyCurrent",
			string wrn = "Check_CurrentRangeNotOptimal") {

			// Nothing is reported when the used and best ranges are equal or when either range has
			// no properties on the interface. A used range whose maximum current is below the best
			// range's maximum is an error; any other difference is a warning.
			var r = new List<ResultInfo>();
			if (usedCr == bestCr) return r;
			
			var bestCrStr = EcoConvert.ConvertToString(bestCr);
			
			var crBest = ei.FindSignalModuleCurrentRangeProperties(bestCr);
			var crUsed = ei.FindSignalModuleCurrentRangeProperties(usedCr);
			if(crBest==null || crUsed==null) return r;
			
			if (crUsed.GetMaxCurrent() < crBest.GetMaxCurrent()) {
				//Error
				var fmt = Resource.ResourceManager.GetString(error) ?? "{0}{1}";
				r.Add(new ResultInfo(
				      	ResultInfo.ResultLevel.Error,
				      	string.Format(fmt, bestCrStr),
				      	ExecCommand));
			} else {
				//Wrn
				var fmt = Resource.ResourceManager.GetString(wrn) ?? "{0}{1}";
				r.Add(new ResultInfo(
				      	ResultInfo.ResultLevel.Warning,
				      	string.Format(fmt, ExecCommand.Text, bestCrStr),
				      	ExecCommand));
			}
			return r;
		}

		[Obsolete("// mdv 27-08-2010  2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcdOrF20FilterTime(SimulatedData simulatorData, HEI hei, double intervalTime, IExecCommand command) {
			var instr = GetInstrumentSimulator(simulatorData);
			return CheckEcdOrF20FilterTime(instr, hei, intervalTime, command);
		}

		/// <summary>
		/// Checks if the filter time of the ECD or FI20 is too slow for the interval time
		/// </summary>
		protected List<ResultInfo> CheckEcdOrF20FilterTime(InstrumentSimulator instr, HEI hei, double intervalTime, IExecCommand command) {
			// Returns nothing for a null HEI. ECD is treated as on when OperationMode is anything
			// other than Mode_Normal, FI20 when FI20Mode is anything other than ModeFI20_Off; each
			// check needs the value to be supported on the HEI.
			var r = new List<ResultInfo>();
			if (hei == null) {
				return r;
			}
			bool ecdOn = false;
			bool fi20On = false;
			if (instr.GetSetValue_Supported<OperationMode>(hei, "OperationMode")) {
				ecdOn = !instr.GetSetValue_Check(hei, "OperationMode", OperationMode.Mode_Normal);
			}
			if (instr.GetSetValue_Supported<FI20Mode>(hei, "FI20Mode")) {
				fi20On = !instr.GetSetValue_Check(hei, "FI20Mode", FI20Mode.ModeFI20_Off);
			}
			if (ecdOn | fi20On) {
				HECD ecd = null;
				HF20 f20 = null;
				// Takes the last HECD and the last HF20 found among the additional modules, so
				// with two of a kind the later one is checked.
				foreach (HRenteriaModuleBase module in hei.AdditionalRenteriaModules) {
					if (module is HECD) {
						ecd = module as HECD;
					}
					if (module is HF20) {
						f20 = module as HF20;
					}
				}
				if (ecd != null & ecdOn && instr.GetSetValue_Supported<ECD.ECD_FILTER>(ecd, "FilterTime")) {
					double filterTime = 0;
					// Each filter setting is given a minimum interval time; settings not listed in
					// the switch keep 0 and never warn.
					switch (instr.GetSetValue_Get<ECD.ECD_FILTER>(ecd, "FilterTime").ValueT) {
						case ECD.ECD_FILTER.FILTER_Off:
							filterTime = 0;
							break;
						case ECD.ECD_FILTER.FILTER_11ms:
							filterTime = 0.1;
							break;
						case ECD.ECD_FILTER.FILTER_102ms:
							filterTime = 1;
							break;
						case ECD.ECD_FILTER.FILTER_620ms:
							filterTime = 5;
							break;
					}
					if (intervalTime < filterTime) {
						// Suggests the largest of 5, 1, 0.1 and 0 that fits the interval. Example:
						// FILTER_620ms gives 5; an interval of 0.5 is below it, and the first
						// value not above 0.5 is 0.1, so the warning suggests 0.1. A negative
						// interval matches nothing and FirstOrDefault yields 0.
						var suggestedTime = new double[] {5, 1, 0.1, 0}.Where(time => time <= intervalTime).FirstOrDefault();
						var msg = string.Format(Resource.ValidationString_FilterTooSlow, "ECD", suggestedTime, filterTime);
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, msg, command));
					}
				}
				// Same rule as the ECD branch, applied to the FI20 RC filter time.
				if (f20 != null & fi20On && instr.GetSetValue_Supported<F20.RCTime>(f20, "FilterRCTime")) {
					double filterTime = 0;
					switch (instr.GetSetValue_Get<F20.RCTime>(f20, "FilterRCTime").ValueT) {
						case F20.RCTime.NoFilter:
							filterTime = 0;
							break;
						case F20.RCTime.RC10ms:
							filterTime = 0.1;
							break;
						case F20.RCTime.RC100ms:
							filterTime = 1;
							break;
						case F20.RCTime.RC500ms:
							filterTime = 5;
							break;
					}
					if (intervalTime < filterTime) {
						var suggestedTime = new double[] {5, 1, 0.1, 0}.Where(time => time <= intervalTime).FirstOrDefault();
						var msg = string.Format(Resource.ValidationString_FilterTooSlow, "FI20", suggestedTime, filterTime);
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, msg, command));
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Checks that the automatic current ranging is not combined with iR compensation
		/// </summary>
		protected List<ResultInfo> CheckAcrNoIRCompensation(SimulatedData simulatorData, HOptionAutomaticCurrentRanging acr, HEI hei) {
			var instr = GetInstrumentSimulator(simulatorData);
			var r = new List<ResultInfo>();
			// Reports an error only when the ACR's module has an "IrCompensation" value and that
			// value is not Off; a module without the value passes. simulatorData and hei are not
			// used in the check itself.
			if (instr.GetSetValues_Contains(acr.RenteriaModule, "IrCompensation") && !instr.GetSetValue_Check(acr.RenteriaModule, "IrCompensation", OnOff.Off)) {
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_AcrNotAllowedWithIRCompensation, ExecCommand));
			}
			return r;
		}

		[Obsolete("2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcdOrFI20Acr(SimulatedData simulatorData, HEI hei) {
			var instr = GetInstrumentSimulator(simulatorData);
			return CheckEcdOrFI20Acr(instr, hei);
		}

		/// <summary>
		/// With ECD or FI20 active on the HEI, any filter other than the off setting on the
		/// matching module is an error under automatic current ranging. Called from
		/// CheckModuleSettings only when an ACR option targets the HEI.
		/// </summary>
		private List<ResultInfo> CheckEcdOrFI20Acr(InstrumentSimulator instr, HEI hei) {
			var r = new List<ResultInfo>();
			bool ecdOn = false;
			bool fi20On = false;
			HRenteriaModuleBase ecd = null;
			HRenteriaModuleBase f20 = null;
			if (instr.GetSetValue_Supported<OperationMode>(hei, "OperationMode")) {
				ecdOn = !instr.GetSetValue_Check(hei, "OperationMode", OperationMode.Mode_Normal);
			}
			if (instr.GetSetValue_Supported<FI20Mode>(hei, "FI20Mode")) {
				fi20On = !instr.GetSetValue_Check(hei, "FI20Mode", FI20Mode.ModeFI20_Off);
			}
			if (ecdOn | fi20On) {
				foreach (HRenteriaModuleBase module in hei.AdditionalRenteriaModules) {
					if (module is HECD) {
						ecd = module as HECD;
					}
					if (module is HF20) {
						f20 = module as HF20;
					}
				}
				if (ecdOn && ecd != null && instr.GetSetValue_Supported<ECD.ECD_FILTER>(ecd, "FilterTime")
				    && instr.GetSetValue_Get<ECD.ECD_FILTER>(ecd, "FilterTime").ValueT != ECD.ECD_FILTER.FILTER_Off) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
					                     string.Format(Resource.Check_CurrentRangeNotUsableWhithFilter, "ECD"),
					                     ExecCommand));
				}
				if (fi20On && f20 != null && instr.GetSetValue_Supported<F20.RCTime>(f20, "FilterRCTime")
				    && instr.GetSetValue_Get<F20.RCTime>(f20, "FilterRCTime").ValueT != F20.RCTime.NoFilter) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
					                     string.Format(Resource.Check_CurrentRangeNotUsableWhithFilter, "FI20"),
					                     ExecCommand));
				}
			}
			return r;
		}

		[Obsolete("// mdv 27-08-2010  2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcdAndFI20Simultanious(SimulatedData simulatorData, HEI hei) {
			var instr = GetInstrumentSimulator(simulatorData);
			return CheckEcdAndFI20Simultanious(instr, hei);
		}

		/// <summary>
		/// ECD and FI20 both active at once is a single error; either one alone passes.
		/// </summary>
		private List<ResultInfo> CheckEcdAndFI20Simultanious(InstrumentSimulator instr, HEI hei) {
			var r = new List<ResultInfo>();
			bool ecdOn = false;
			bool fi20On = false;
			if (instr.GetSetValue_Supported<OperationMode>(hei, "OperationMode")) {
				ecdOn = !instr.GetSetValue_Check(hei, "OperationMode", OperationMode.Mode_Normal);
			}
			if (instr.GetSetValue_Supported<FI20Mode>(hei, "FI20Mode")) {
				fi20On = !instr.GetSetValue_Check(hei, "FI20Mode", FI20Mode.ModeFI20_Off);
			}
			if (ecdOn & fi20On) {
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_ConflictingFilters, ExecCommand));
			}
			return r;
		}

		[Obsolete("// mdv 27-08-2010  2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcdAcrCurrentRanges(SimulatedData simulatorData, HOptionAutomaticCurrentRanging acr, HEI hei) {
			var instr = GetInstrumentSimulator(simulatorData);
			var r = new List<ResultInfo>();
			// Compares the ACR span against the ECD when ECD mode is on, otherwise against the
			// main module's lowest current range.
			CurrentRange lowest = acr.LowestCurrentRange;
			CurrentRange highest = acr.HighestCurrentRange;
			bool ecdOn = false;
			if (instr.GetSetValue_Supported<OperationMode>(acr.RenteriaModule, "OperationMode")) {
				ecdOn = !instr.GetSetValue_Check(acr.RenteriaModule, "OperationMode", OperationMode.Mode_Normal);
			}
			if (ecdOn) {
				var ecdProps = instr.Instrument.RenteriaModules.FindRenteriaModule(RenteriaModule.ECD, 0) as SignalModuleProperties;
				if (ecdProps == null) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
					                     string.Format(Resource.Validation_HardwareNotAvailable, Resource.ECD),
					                     ExecCommand));
				} else if (lowest > ecdProps.Currentrange_Highest.CurrentRange) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringCR_OutOfEcdRange, ExecCommand));
				} else if (highest > ecdProps.Currentrange_Highest.CurrentRange) {
					var crStr = EcoConvert.ConvertToString(ecdProps.Currentrange_Highest.CurrentRange);
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
					                     string.Format(Resource.ValidationStringCR_OutOfEcdRangePartly, crStr),
					                     ExecCommand));
				}
			} else {
				// Without ECD, a span whose highest range is below the main module's lowest needs
				// the ECD entirely (error); a span that only starts below it is a warning naming
				// that lowest range.
				CurrentRange lowestMain = hei.MainModule.CurrentRanges.Min();
				if (highest < lowestMain) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringCR_OnlyEcd, ExecCommand));
				} else if (lowest < lowestMain) {
					var crStr = EcoConvert.ConvertToString(lowestMain);
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
					                     string.Format(Resource.ValidationStringCR_OnlyEcdPartly, crStr),
					                     ExecCommand));
				}
			}
			return r;
		}

		/// <summary>
		/// Checks if the DSG output of the FRA is off
		/// </summary>
		protected List<ResultInfo> ValidateFraOff(InstrumentSimulator instr, HFra2 module) {
			var r = new List<ResultInfo>();
			// Any Dsg value other than Off gives a warning naming the FRA module.
			if(!instr.GetSetValue_Check(module, "Dsg", OnOff.Off)) {
				var msg = string.Format(Resource.Check_DsgOutIsOn, module.GetRenteriaModuleProperties().GetDisplayName());
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, msg, ExecCommand));
			}
			return r;
		}

		/// <summary>
		/// Gathers modules from every option found under the given option plus every target of type
		/// T in HOptionGetSetValues options. The list can contain the same module more than once.
		/// </summary>
		protected static List<T> CollectInvolvedModule<T>(HOption option) where T : HRenteriaModuleBase {
			var r = new List<T>();
			if (option == null) {
				return r;
			}
			HOption.Find<HOption>(option).ForEach(opt => {
				if(opt.RenteriaModule != null)
					r.Add(opt.RenteriaModule as T);
			});
			HOption.Find<HOptionGetSetValues>(option).ForEach(opt => {
				foreach (GetSetValue gsv in opt.GetSetValues) {
					if(gsv.Target is T) {
						r.Add((gsv.Target as T));
					}
				}
			});
			return r;
		}

		/// <summary>
		/// Collects each distinct property provider of type T from all sampler segment items, in
		/// first-seen order; a null sampler gives an empty list.
		/// </summary>
		protected static List<T> CollectInvolvedModule<T>(HEISampler sampler) where T : HEIObjectBase {
			var r = new List<T>();
			if(sampler==null) {
				return r;
			}
			foreach (ISampleSegment seg in sampler.SampleSegments) {
				foreach (ISampleSegmentItem item in seg.Items) {
					if(item.Property.PropertyProvider is T) {
						if(!r.Contains((T)item.Property.PropertyProvider)) {
							r.Add((T)item.Property.PropertyProvider);
						}
					}
				}
			}
			return r;
		}
		
		
		/// <summary>
		/// Checks if a BaModule is switched Cell On
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <returns></returns>
		[Obsolete("Use ValidateBaModuleEcn instead")]
		protected List<ResultInfo> ValidateBaModuleOn(InstrumentSimulator instr, HBAModule module) {
			var r = new List<ResultInfo>();
			// Warns when the Cell value of the module is not On.
			if(!instr.GetSetValue_Check(module, "Cell", OnOff.On)) {
				r.Add(new ResultInfo(
				      	ResultInfo.ResultLevel.Warning,
				      	Resource.CheckBaModuleOff,
				      	ExecCommand));
			}
			return r;
		}
		
		/// <summary>
		/// Checks if a BaModule is Cell <on - off - either case> in accordance with the <level> parameter,
		/// e.g. ResultInfo.ResultLevel.Information
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <param name="on"></param>
		/// <param name="level"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		[Obsolete("Use ValidateBaModuleEcn instead")]
		protected List<ResultInfo> ValidateBaModule(InstrumentSimulator instr, HBAModule module,
		                                            OnOff on, ResultInfo.ResultLevel level, string message) {
			var r = new List<ResultInfo>();
			// Generic form of the cell check: the given level and message are reported whenever
			// Cell differs from the requested value.
			if(!instr.GetSetValue_Check(module, "Cell", on)) {
				r.Add(new ResultInfo(level, message, ExecCommand));
			}
			return r;
		}

		/// <summary>
		/// Warning, if ECN is not sampled and the applied module (BaModule, BipotArray) has the cell off or
		/// if ECN is sampled and the applied module has the cell on
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <param name="sampler"></param>
		/// <returns>List of modules with wrong setting</returns>
		protected List<ResultInfo> ValidateBaModuleEcn(InstrumentSimulator instr, HBAModule module, HEISampler sampler) {
			var r = new List<ResultInfo>();
			// A module whose BAEnabled is Enable passes without any cell check.
			if(instr.GetSetValue_Check(module, "BAEnabled", BAEnable.Enable)) return r;

			// When ECN is sampled the module's cell must be Off; when it is not sampled the cell
			// must be On. Each mismatch is one warning.
			if(IsEcnSampled(sampler)) {
				if(!instr.GetSetValue_Check(module, "Cell", OnOff.Off)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringEcn_BaOff,
					                     ExecCommand));
				}
			} else {
				if(!instr.GetSetValue_Check(module, "Cell", OnOff.On)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.CheckBaModuleOff,
					                     ExecCommand));
				}

			}
			return r;
		}

		/// <summary>
		/// Warning, if ECN is not sampled and the applied module (BaModule, BipotArray) has the cell off or
		/// if ECN is sampled and the applied module has the cell on
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <param name="sampler"></param>
		/// <returns>List of modules with wrong setting</returns>
		protected List<ResultInfo> ValidateBipotModuleEcn(InstrumentSimulator instr, HBipotArray module, HEISampler sampler) {
			var r = new List<ResultInfo>();
			// Same rule as ValidateBaModuleEcn, with the bipot-specific message when the cell
			// should be on but is not.
			if(instr.GetSetValue_Check(module, "BAEnabled", BAEnable.Enable)) return r;

			if(IsEcnSampled(sampler)) {
				if(!instr.GetSetValue_Check(module, "Cell", OnOff.Off)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringEcn_BaOff,
					                     ExecCommand));
				}
			} else {
				if(!instr.GetSetValue_Check(module, "Cell", OnOff.On)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.CheckBipotModuleOff,
					                     ExecCommand));
				}

			}
			return r;
		}
		
		/// <summary>
		/// Check if the EQCM is On
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <returns></returns>
		protected List<ResultInfo> ValidateEqcmModuleOn(InstrumentSimulator instr, HEqcm module) {
			var r = new List<ResultInfo>();
			// Warns when the EQCM Active value is not On.
			if(!instr.GetSetValue_Check(module, "Active", OnOff.On)) {
				r.Add(new ResultInfo(
				      	ResultInfo.ResultLevel.Warning,
				      	Resource.CheckEqcmNotActive,
				      	ExecCommand));
			}
			return r;
		}
		
		/// <summary>
		/// Checks if Ecd is On
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="module"></param>
		/// <returns></returns>
		protected List<ResultInfo> ValidateEcdOn(InstrumentSimulator instr, HEI module) {
			var r = new List<ResultInfo>();
			// Only Mode_ECD passes; any other operation mode warns with a fixed text rather than a
			// resource string.
			if(!instr.GetSetValue_Check(module, "OperationMode", OperationMode.Mode_ECD)) {
				r.Add(new ResultInfo(
				      	ResultInfo.ResultLevel.Warning,
				      	"ECD is not on",
				      	ExecCommand));
			}
			return r;
		}

		/// <summary>
		/// Check if the number of points within a scan doesn't exceed memory limit
		/// </summary>
		/// <param name="estimatedNrOfPointsToMeasure">Estimated number of points to measure, 0 if cannot be calculated</param>
		/// <param name="sampler"></param>
		/// <param name="localSignals">Signals excluding those, contained in the sampler</param>
		/// <returns></returns>
		protected static bool CheckNumberOfPoints(int estimatedNrOfPointsToMeasure, HEISampler sampler,
		                             int localSignals) {
			// Widening entry point; Convert.ToUInt64 throws OverflowException for a negative
			// estimate.
			return CheckNumberOfPoints(Convert.ToUInt64(estimatedNrOfPointsToMeasure), sampler, localSignals);
		}
		
		protected static bool CheckNumberOfPoints(ulong estimatedNrOfPointsToMeasure, HEISampler sampler,
		                             int localSignals) {
			// Applies the warning limit WarningNrOfTotalDataPoints.
			return CheckNumberOfPoints(estimatedNrOfPointsToMeasure, sampler, localSignals, WarningNrOfTotalDataPoints);
		}

		protected static bool CheckNumberOfPoints(ulong estimatedNrOfPointsToMeasure, HEISampler sampler,
												 int localSignals, ulong warningNrOfTotalDataPoints) {
			// Passes when signals times points stays within the limit. Example: a sampler with a
			// time property (2) and 3 items plus 1 local signal gives 6 signals; 6 x 20000 =
			// 120000 exceeds 100000, so the result is false. An estimate of 0 always passes.
			int signals = localSignals;
			signals += NrOfSignalInSampler(sampler);
			return Convert.ToUInt64(signals) * estimatedNrOfPointsToMeasure <= warningNrOfTotalDataPoints;
		}
		
		/// <summary>
		/// Check if the maximum number of points within a scan doesn't exceed memory limit.
		/// This is different from CheckNumberOfPoints since it takes into account only the actual sampled signals. 
		/// Thus, based on the actual signals, maxNrOfPoints indicates the maximum number of data values that can be sampled for them.
		/// </summary>
		/// <param name="estimatedNrOfPointsToMeasure">Estimated number of points to measure, 0 if cannot be calculated</param>
		/// <param name="sampler"></param>
		/// <param name="localSignals">Signals excluding those, contained in the sampler</param>
		/// <param name="maxNrOfPoints">The maximum number of data values that can be sampled for the actual signals</param>
		/// <returns></returns>
		protected static bool CheckMaxNumberOfPoints(int estimatedNrOfPointsToMeasure, HEISampler sampler,
		                                        int localSignals, out int maxNrOfPoints) {
			// Widening entry point; a negative estimate makes Convert.ToUInt64 throw
			// OverflowException.
			return CheckMaxNumberOfPoints(Convert.ToUInt64(estimatedNrOfPointsToMeasure), sampler, localSignals, out maxNrOfPoints);
		}
		
		protected static bool CheckMaxNumberOfPoints(ulong estimatedNrOfPointsToMeasure, HEISampler sampler,
		                                        int localSignals, out int maxNrOfPoints) {
			// Applies the hard limit MaxNrOfTotalDataPoints.
			return CheckMaxNumberOfPoints(estimatedNrOfPointsToMeasure, sampler, localSignals, MaxNrOfTotalDataPoints, out maxNrOfPoints);
		}
		
		protected static bool CheckMaxNumberOfPoints(ulong estimatedNrOfPointsToMeasure, HEISampler sampler,
		                                        int localSignals, ulong maxNrOfTotalDataPoints, out int maxNrOfPoints) {
			int sampledSignals = localSignals;
			sampledSignals += NrOfSignalInSampler(sampler);
			// maxNrOfPoints uses integer division of the limit by the signal count: 400000 over 6
			// signals gives 66666. The boolean result uses the same product test as
			// CheckNumberOfPoints.
			maxNrOfPoints = Convert.ToInt32(maxNrOfTotalDataPoints) / sampledSignals;
			return Convert.ToUInt64(sampledSignals) * estimatedNrOfPointsToMeasure <= maxNrOfTotalDataPoints;
		}

		/// <summary>
		/// Counts sampled signals: 2 when the sampler has a time property plus one per item in
		/// every segment; a null sampler counts 0.
		/// </summary>
		private static int NrOfSignalInSampler(HEISampler sampler) {
			if (sampler ==null) return 0;
			int n = 0;
			if (sampler.HTimeProperty != null) n += 2;
			foreach (SampleSegmentBase ss in sampler.SampleSegments) {
				n += ss.Items.Count;
			}
			return n;
		}

		/// <summary>
		/// Maximum number of data that can be acquired/buffered at one time (e.g. in a scan).
		/// Represents a "hard" limit. Operation is not possible when this number is exceeded.
		/// These values depend on the processor and thus the instrument type. Note that the
		/// hard limit here is corresponding to 300000 for the IF030 and can thus be exceeded for
		/// the IF032 and IF042.
		/// </summary>
		protected static ulong MaxNrOfTotalDataPoints {
			// Hard limit used by CheckMaxNumberOfPoints; shared across all instances because it is
			// static.
			get { return _maxNrOfTotalDataPoints; }
			private set { _maxNrOfTotalDataPoints = value; }
		}
		private static ulong _maxNrOfTotalDataPoints = 400000;
		
		/// <summary>
		/// Number of data that may cause the instrument to block. Warning will be displayed about it
		/// </summary>
		protected static ulong WarningNrOfTotalDataPoints {
			// Lower, warning-only limit used by CheckNumberOfPoints.
			get { return _warningNrOfTotalDataPoints; }
			private set { _warningNrOfTotalDataPoints = value; }
		}
		private static ulong _warningNrOfTotalDataPoints= 100000;

		/// <summary>
		/// Checks the bandwidth of a given list of CurrentRanges for their error message and returns them in a List
		/// </summary>
		/// <param name="crpList">listed CurrentRanges tobe cheked</param>
		/// <param name="sampler"></param>
		/// <param name="intervalTime">(Estimated) interval time</param>
		/// <param name="message">error massage for checking</param>
		/// <returns>a list of critical currentRanges (resultInfoes)</returns>
		protected List<ResultInfo> CheckBandwidthOfCurrentRanges(List<CurrentRangeProperties> crpList, HEISampler sampler, double intervalTime, string message) {
			// Idle time is computed once from the sampler and every current range is tested
			// against it. The message must take the range text as {0}; each failing range adds its
			// own warning.
			List<ResultInfo> r = new List<ResultInfo>();
			double idleTime = GetIdleTime(sampler, intervalTime);

			foreach(var crp in crpList) {
				if (!CheckCurrentRangeBandwidth(crp, idleTime)) {
					var crStr = EcoConvert.ConvertToString(crp.CurrentRange);
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, 
					                     string.Format(message, crStr),
					                     ExecCommand));
				}
			}
			return r;
		}

		protected double GetIdleTime(HEISampler sampler, double intervalTime) {
			// Idle time is the interval minus the sampler duration scaled by 1e-6 into the
			// interval's unit. Example: interval 0.01 and duration 2000 give 0.008. It can be
			// negative when sampling takes longer than the interval.
			return intervalTime - ((double)sampler.Duration)*1e-6;
		}

		/// <summary>
		/// Checks the bandwidth of the current range against the idle time
		/// </summary>
		/// <param name="crp"></param>
		/// <param name="idleTime"></param>
		/// <returns>true if current range bandwidth is fine --> no warning</returns>
		protected bool CheckCurrentRangeBandwidth(CurrentRangeProperties crp, double idleTime) {
			// A range needs an idle time of five divided by its bandwidth value: bandwidth 1000
			// needs 0.005, so an idle time of 0.004 fails and 0.005 passes.
			double neededTime = 5 / crp.BandWidth.DblValue;
			if (idleTime<neededTime) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ECN counts as sampled when any property collected from the sampler is provided by an
		/// HEcn; a null sampler counts as not sampled.
		/// </summary>
		private bool IsEcnSampled(HEISampler sampler) {
			if(sampler != null) {
				foreach(var prop in sampler.CollectProperties()) {
					if(prop.PropertyProvider is HEcn) {
						return true;
					}
				}
			}
			return false;
		}

		protected List<ResultInfo> CheckEcnCellOnOff(InstrumentSimulator simulator, HEI hei, HEISampler sampler) {
			var r = new List<ResultInfo>();
			// Nothing is checked when the command's general settings hold SkipCellCheck as true.
			if(ExecCommand.GeneralSettingsTable != null && (bool)ExecCommand.GeneralSettingsTable.GetValue(SkipCellCheck, false)) {
				return r;
			}
			// With ECN sampled, a warning is given only when Cell and ManualCellswitch are both
			// On. Without ECN, each of the two that is not On gives its own warning, so up to two
			// warnings can result.
			if(IsEcnSampled(sampler)) {
				OnOff manualCell = simulator.GetSetValue_Get<OnOff>(hei, "Cell").ValueT;
				OnOff manualMode = simulator.GetSetValue_Get<OnOff>(hei, "ManualCellswitch").ValueT;
				if(manualCell == OnOff.On && manualMode == OnOff.On) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringEcn_CellOff, ExecCommand));
				}
			} else {
				if(!simulator.GetSetValue_Check<OnOff>(hei, "Cell" , OnOff.On)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_CellIsOff, ExecCommand));
				}
				if(!simulator.GetSetValue_Check<OnOff>(hei, "ManualCellswitch", OnOff.On)) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_ManualCellswitchIsOff, ExecCommand));
				}
			}
			return r;
		}

		/// <summary>
		/// Checks if the CurrentRange of the HEI allows ECN sampling
		/// </summary>
		/// <param name="simulator"></param>
		/// <param name="hei"></param>
		/// <returns></returns>
		[Obsolete("// mdv 27-08-2010  2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcnCurrentRange(InstrumentSimulator simulator, HEI hei, HEISampler sampler) {
			List<ResultInfo> r = new List<ResultInfo>();
			// With ECN sampled, a current range above CR09_10mA on the HEI is an error.
			if(IsEcnSampled(sampler)) {
				var cr = simulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;
				if(cr > CurrentRange.CR09_10mA) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEcn_CrTooHigh,
					                     ExecCommand));
				}
			}
			return r;
		}

		/// <summary>
		/// Checks if the HighestCurrentranging of the AutomativCurrentranging option allows ECN sampling
		/// </summary>
		/// <param name="acr"></param>
		/// <param name="sampler"></param>
		/// <returns></returns>
		[Obsolete("// mdv 27-08-2010  2546 Re implementation of validation currentranges per module", true)]
		protected List<ResultInfo> CheckEcnAcr(HOptionAutomaticCurrentRanging acr, HEISampler sampler) {
			List<ResultInfo> r = new List<ResultInfo>();
			// With ECN sampled, an ACR span whose highest range is above CR09_10mA is an error.
			if(IsEcnSampled(sampler)) {
				if(acr.HighestCurrentRange > CurrentRange.CR09_10mA) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEcn_AcrTooHigh,
					                     ExecCommand));
				}
			}
			return r;
		}
		#endregion virtual Validate
		#region virtual PostValidate, Evaluate
		public override void PostValidate(SimulatedData simulatorData) {
			// Commands already marked Invalid get no post-validation, not even the base one.
			if(ExecCommand.CommandState == CommandState.Invalid) {
				return;
			}
			if(ExecCommand is IOptionSupport) {
				var opt = ExecCommand as IOptionSupport;
				if (opt.Options!=null) {
					// Each cutoff option that fired at least once during simulation
					// (OnActionCounter > 0) adds an information entry naming the calculated
					// signal.
					foreach (var cutoffOption in opt.Options.Find<HOptionCutoffOnCalculatedProperty>()) {
						if (cutoffOption.OnActionCounter>0) {
							var sigName = ResourceText.GetDisplayName(cutoffOption.CalculatedProperty as HEIObjectBase);
							var msg = string.Format(Resource.ValidationStringGeneral_CutoffOccurred, sigName);
							simulatorData.ResultInfoList.Add(new ResultInfo(
							                   ResultInfo.ResultLevel.Information,
							                   msg,
							                   ExecCommand));
						}
					}
				}
			}
			if(ExecCommand is IPropertyBufferSupport) {
				foreach (var buffercontainer in (ExecCommand as IPropertyBufferSupport).PropertyBufferContainers) {
					foreach (var property in buffercontainer.PropertyCommandParameterDictionary.Keys) {
						// Only parameter values that are an IList are checked; recorded buffer
						// values are passed element by element to processResults.
						IList values = buffercontainer.PropertyCommandParameterDictionary[property].Value as IList;
						if (values!=null) {
							simulatorData.ResultInfoList.AddRange(
								processResults(ExecCommand, property, values));
						}
					}
				}
			}
			base.PostValidate(simulatorData);
		}
		
		private List<ResultInfo> processResults(IExecCommand command,
		                                   HProperty property,
		                                   IList values) {
			// Keys by the check code from CheckValue, so each distinct positive code yields one
			// warning, built from the first value that produced it. Example: codes 0, 2, 2 and 3
			// give two warnings, for codes 2 and 3; a code of 0 or below is not reported.
			var dict = new Dictionary<int, ResultInfo>();
			for (int i=0; i<values.Count; i++) {
				var result = property.CheckValue(values[i]);
				if (result>0) {
					if(!dict.ContainsKey(result)) {
						dict.Add(result, new ResultInfo(
							       ResultInfo.ResultLevel.Warning,
							       property.CheckValueMessage(result, values[i]),
							       command));
					}
				}
			}
			return new List<ResultInfo>(dict.Values);
		}
		
		#endregion
		#region private Helpers

		/// <summary>
		/// Runs only when the command has a local sampler. A cutoff on a surrogate signal is an
		/// error; a cutoff on a signal the sampler does not calculate is a warning.
		/// </summary>
		private void ValidateCutoffSignals(SimulatedData data, bool fix) {
			List<HOptionCutoffOnCalculatedProperty> cutoffOptions = FindOptions<HOptionCutoffOnCalculatedProperty>();
			var sampSup = ExecCommand as ILocalSamplerSupport;
            if(sampSup?.Sampler != null) {
				var calcProps = sampSup.Sampler.CollectCalcProperties();
				foreach(var opt in cutoffOptions) {
					if(opt.CalculatedProperty.IsSurrogate) {
						var msg = string.Format(Resource.ValidationString_CutoffSignalNotAvailable,
						                        opt.CalculatedProperty.GetDisplayName());
						data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, ExecCommand));
					} else if(!calcProps.Contains(opt.CalculatedProperty)) {
						var msg = string.Format(Resource.ValidationString_CutoffSignalNotSampled,
						                        opt.CalculatedProperty.GetDisplayName());
						data.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, msg, ExecCommand));
					}
				}
			}
		}

		/// <summary>
		/// This method checks ECM module settings as they are given by ACR and Sampler. If new checks 
		/// need to be implemented, they should be either made generic or if it is not possible only for
		/// specific functionhandler, they should be adressed in the SimFHSimulatorBase class in their respective
		/// Validate method!!
		/// The call to ValidateModuleInteroperability (for module interoperability check - external/internal/...) has been
		/// placed into this method - as it should be clear for any existing SimFH classes, to have it!!
		/// </summary>
		/// <param name="instr"></param>
		/// <param name="sampler"></param>
		/// <param name="options"></param>
		/// <param name="intervalTime"></param>
		/// <param name="idleTime"></param>
		/// <returns></returns>
		protected List<ResultInfo> CheckModuleSettings(
			InstrumentSimulator instr, HEISampler sampler, HOption options,
			double intervalTime, double idleTime) {
			// Maps each involved module to the current ranges it may use; the ACR options seed it
			// with their whole span, and manually set ranges are added later.
			var r = new List<ResultInfo>();
			var dictionaryOfInvolvedModulesAndCRs = new Dictionary<HRenteriaModuleBase, List<CurrentRange>>();
			//Test the acr options - these are the starting points and define the current ranges to check
			HOption.Find<HOptionAutomaticCurrentRanging>(options).ForEach(acr => {
				// The span from highest down to lowest range is built by
				// CurrentRangeConverter.CreateRange; Dictionary_Add keeps each range once per
				// module.
				var range = CurrentRangeConverter.CreateRange(acr.HighestCurrentRange, acr.LowestCurrentRange);
				Dictionary_Add(dictionaryOfInvolvedModulesAndCRs, acr.RenteriaModule, range);
			});
			
			//The acr must run in potentiostatic mode
			HEI hei = instr.Instrument.ElectrochemicalInterface;
			if (hei != null) {
				// The interface-specific ACR checks (no iR compensation, potentiostatic mode only,
				// no ECD or FI20 filter) run only when an ACR option targets the HEI itself.
				if (dictionaryOfInvolvedModulesAndCRs.ContainsKey(hei)) {
					if (instr.GetSetValues_Contains(hei, "IrCompensation") && !instr.GetSetValue_Check(hei, "IrCompensation", OnOff.Off)) {
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_AcrNotAllowedWithIRCompensation, ExecCommand));
					}
					if(instr.GetSetValue_Get<Mode>(hei, "Mode").ValueT!=Mode.Potentiostatic) {
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_AcrOnlyAllowedInPotentiostaticMode,
			                     ExecCommand));
					}
					r.AddRange(CheckEcdOrFI20Acr(instr, hei));
				}
			}
			
			//Test settings of all modules
			List<HRenteriaModuleBase> modulesInvolved = CollectInvolvedModule<HRenteriaModuleBase>(sampler);
			// Virtual hook called before the modules are used, so a derived simulator can add or
			// remove modules from this list.
			OnCollectInvolvedModules(modulesInvolved);
			modulesInvolved.ForEach(module => {
				//Adding one more CurrentRange if the CR is set manually
				if(instr.GetSetValue_Supported<CurrentRange>(module, "CurrentRange")) {
					CurrentRange usedCR = instr.GetSetValue_Get<CurrentRange>(module, "CurrentRange").ValueT;
					Dictionary_Add(dictionaryOfInvolvedModulesAndCRs, module, usedCR);
				}
				
				//Check for interoperability of modules
				r.AddRange(ValidateModuleInteroperability(hei, module));
			});
			
			//Test Ecd settings
			bool testECDFilter = false;
			if (hei != null) {
				if (dictionaryOfInvolvedModulesAndCRs.ContainsKey(hei)) {
				 	if (instr.GetSetValue_Supported<OperationMode>(hei, "OperationMode")) {
						testECDFilter = !instr.GetSetValue_Check(hei, "OperationMode", OperationMode.Mode_Normal);
					}
					GetSetValue<CurrentRange> cr = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange");
					// The CR06_10A range with any bandwidth other than High_Stability gives a
					// warning.
					if (cr.ValueT == CurrentRange.CR06_10A && !instr.GetSetValue_Check(hei, "Bandwidth",
			     	                                                                   Bandwidth.High_Stability)) {
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, 
						              Resource.Check_NotHStabInBoosterMode, 
						              ExecCommand));
					}
					r.AddRange(CheckEcdAndFI20Simultanious(instr, hei));
				}
			}
			
			// Test CurrentRange and Bandwidth
			foreach(var module in dictionaryOfInvolvedModulesAndCRs.Keys) {
				r.AddRange(CheckCurrentRangeAndBandwidth(module, dictionaryOfInvolvedModulesAndCRs[module],
				                               testECDFilter, sampler, intervalTime, idleTime));
			}
			
			//Test Ecn settings
			if(hei != null) {
				List<CurrentRange> heiCRs;
				// The HEI's ranges come from the map when present, otherwise only its current
				// range is used for the ECN check.
				if (dictionaryOfInvolvedModulesAndCRs.ContainsKey(hei)) {
					heiCRs = dictionaryOfInvolvedModulesAndCRs[hei];
				} else {
					GetSetValue<CurrentRange> cr = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange");					
					heiCRs = new List<CurrentRange>() {cr.ValueT};
				}
				// The ECN range check is repeated once per HEcn module found, so two ECN modules
				// add each over-range error twice.
				modulesInvolved.FindAll(m => m is HEcn).ForEach(module => {
					r.AddRange(CheckEcnCurrentRange(heiCRs));
				});
				r.AddRange(CheckEcdOrF20FilterTime(instr, hei, intervalTime, ExecCommand));
			}
			
			//Test Eqcm settings
			modulesInvolved.FindAll(m => m is HEqcm).ForEach(module => {
				r.AddRange(ValidateEqcmModuleOn(instr, (HEqcm)module));
	        });
			return r;
		}
		
		protected IEnumerable<ResultInfo> ValidateModuleInteroperability(
			HEI hei, HRenteriaModuleBase module) {
			//check for discrepancy in any module - internal, external, ...
			if((hei==null) || (module==null) || ReferenceEquals(hei,module)) {yield break;}
			// Adds one error when the HEI's main module reports it does not support the given
			// module; a null HEI or module, or the HEI itself, yields nothing.
			if(!hei.MainModule.Supports(module)) {
				var msg = string.Format(Resource.ValidationString_IncompatibleModules, module.GetRenteriaModuleProperties().GetDisplayName(), 
				                        hei.MainModule.GetRenteriaModuleProperties().GetDisplayName());
				yield return new ResultInfo(ResultInfo.ResultLevel.Error, msg, ExecCommand);
			}
		}
		
		/// <summary>
		/// Empty by default; overrides can edit the involved-module list in place.
		/// </summary>
		protected virtual void OnCollectInvolvedModules(List<HRenteriaModuleBase> modules) {}
		
		/// <summary>
		/// Errors once for every listed range above CR09_10mA, the highest range that allows ECN
		/// sampling here.
		/// </summary>
		private List<ResultInfo> CheckEcnCurrentRange(List<CurrentRange> list) {
			List<ResultInfo> r = new List<ResultInfo>();
			foreach (var cr in list) {
				if(cr > CurrentRange.CR09_10mA) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEcn_CrTooHigh,
					                     ExecCommand));
				}
			}
			return r;
		}
		

		protected SignalModuleProperties GetSignalModuleProperties(HRenteriaModuleBase module, bool ecdOn) {
			SignalModuleProperties smProps = null;
			// When the module is the HEI and ECD mode is on, the ECD module's properties are used
			// instead of the HEI's own.
			if(module is HEI & ecdOn) {
				// First check the ECD in the HEI
				smProps = (module as HEI).AdditionalRenteriaModules.FindModule<HECD>().GetRenteriaModuleProperties() as SignalModuleProperties;
			} else {
				smProps = module.GetRenteriaModuleProperties() as SignalModuleProperties;
			}
			return smProps;
		}

		protected List<ResultInfo> CheckAcrWithBoosterRange(InstrumentSimulator instr, HEI hei, HOption options) {
			List<ResultInfo> r = new List<ResultInfo>();
			GetSetValue<CurrentRange> crValue = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange");
			HOption.Find<HOptionAutomaticCurrentRanging>(options).ForEach(acr => {
				// An ACR option on the HEI while the interface's range is above CR06_10A is an
				// error; one error is added per such option.
				if (acr.RenteriaModule.Equals(hei) && crValue.ValueT > CurrentRange.CR06_10A) {
					r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.SimulationString_BoosterOnWhileAutoCR,
			                     ExecCommand));
				}
			});
			return r;
		}
		
		private List<ResultInfo> CheckCurrentRangeAndBandwidth(HRenteriaModuleBase module, List<CurrentRange> crs,
		                             						   bool ecdOn, HEISampler sampler, double intervalTime, double idleTime) {
			List<ResultInfo> r = new List<ResultInfo>();
			// Ranges are looked up first in the module's signal properties, then in the booster's
			// properties when the module is an HEI with a booster.
			SignalModuleProperties sm = GetSignalModuleProperties(module, ecdOn);
			SignalModuleProperties boosterProperties = null;
			if(module is HEI) {
				if((module as HEI).HBooster != null) {
					boosterProperties = GetSignalModuleProperties((module as HEI).HBooster, ecdOn);
				}
			}
			List<CurrentRangeProperties> errorBandwidth = new List<CurrentRangeProperties>();
			List<CurrentRange> errorNotSupported = new List<CurrentRange>();
			
			crs.ForEach(cr => {
				var crp = sm.FindCurrentRangeProperties(cr);
				if(crp == null && boosterProperties!=null) {
					crp = boosterProperties.FindCurrentRangeProperties(cr);
				}
				if (crp == null) {
					errorNotSupported.Add(cr);
				} else {
					// The bandwidth test is skipped when the idle time is 0 or negative, so only
					// unsupported ranges are reported in that case.
					if(idleTime > 0 && !CheckCurrentRangeBandwidth(crp, idleTime)) {
						errorBandwidth.Add(crp);
					}
				}
			});
			
			//Generate Error/Warning if the CR is not supported
			if(errorNotSupported.Count > 0) {
				// Unsupported ranges become one error; the name is "the ECD" when ECD mode is on,
				// regardless of the module.
				var moduleName = ecdOn? "the ECD": module.GetDisplayName();
				var msg = MakeMessage(
					Resource.ValidationStringCR_CurrentRangeNotAvailable1,
					Resource.ValidationStringCR_CurrentRangeNotAvailableMultiple,
					errorNotSupported, moduleName);
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, ExecCommand));
			}
			
			//Generate Warning is IdleTime is too small
			if (errorBandwidth.Count > 0) {
				//Find minimum interval time per scan
				IEnumerable<CurrentRangeProperties> signalmoduleProperties = sm.CurrentRangeProperties;
				if(boosterProperties!=null) {
					signalmoduleProperties = signalmoduleProperties.Concat(boosterProperties.CurrentRangeProperties);
				}
				// Suggests the lowest range, across module and booster properties, whose bandwidth
				// fits the idle time; when none fits, CR06_10A is named.
				var suitableCR = signalmoduleProperties
					.Where((crp) => {
						return (CheckCurrentRangeBandwidth(crp, idleTime));
					}).OrderBy((crp) => {
						return crp.CurrentRange;
					}).FirstOrDefault();
				
				CurrentRange lowestCR = suitableCR != null ? suitableCR.CurrentRange : CurrentRange.CR06_10A;
				// Suggested interval starts at the current interval and grows to cover the slowest
				// failing range. Example: interval 0.01, bandwidth 100 gives a needed idle time of
				// 0.05; with duration 2000 the suggestion is 0.05 + 0.002 = 0.052.
				var minIntervalTime = intervalTime;
				foreach (var err in errorBandwidth) {
					var neededIdleTime = 5/err.BandWidth.DblValue;
					// An override of DetermineMinIntervalTime replaces the idle-plus-duration
					// calculation whenever it returns a value.
					var intervTime = DetermineMinIntervalTime(neededIdleTime);
					var calcIntervTime = intervTime ?? (neededIdleTime + ((double)sampler.Duration) * 1e-6);
					minIntervalTime = Math.Max(minIntervalTime, calcIntervTime);
				}
				
				var moduleName = ecdOn? "ECD": module.GetDisplayName();
				var msg = GenerateBandwidthWarning(moduleName, errorBandwidth, lowestCR, minIntervalTime);
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, msg, ExecCommand));	
			}
			return r;
		}

		/// <summary>
		/// Returning null keeps the default calculation in CheckCurrentRangeAndBandwidth.
		/// </summary>
		protected virtual double? DetermineMinIntervalTime(double neededIdleTime) { return null; }
		
		protected virtual string GenerateBandwidthWarning(string moduleName, List<CurrentRangeProperties> errorBandwidth,
		                                                  CurrentRange lowestCR, double minIntervalTime) {
			// Formats {0} as the failing ranges, {1} as the module name, {2} as the suggested
			// lowest range and {3} as the minimum interval time.
			return MakeMessage(
					Resource.ValidationStringCR_CurrentRangeBandwidthTooSmall1,
					Resource.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
					errorBandwidth, moduleName, lowestCR, minIntervalTime);
		}
		
		/// <summary>
		/// Joins range texts with ", " and picks the single-range format only when exactly one
		/// range is listed.
		/// </summary>
		private string MakeMessage(string formatSingle, string formatMultiple, List<CurrentRange> crs, string moduleName) {
			string msg = string.Join(", ", crs.Select(cr => {return EcoConvert.ConvertToString(cr);}));
			if (crs.Count == 1) {
				return string.Format( formatSingle, msg, moduleName);
			} else {
				return string.Format( formatMultiple, msg, moduleName);
			}
		}
		
		/// <summary>
		/// The range list fills {0} and the module name {1}, followed by the suggested range {2}
		/// and the interval {3}.
		/// </summary>
		protected string MakeMessage(string formatSingle, string formatMultiple, List<CurrentRangeProperties> crs,
		                             string moduleName, CurrentRange lowestCR, double minIntervalTime) {
			string msg = string.Join(", ", crs.Select(cr => {return EcoConvert.ConvertToString(cr.CurrentRange);}));
			if (crs.Count == 1) {
				return string.Format(formatSingle, msg, moduleName, EcoConvert.ConvertToString(lowestCR), minIntervalTime);
			} else {
				return string.Format(formatMultiple, msg, moduleName, EcoConvert.ConvertToString(lowestCR), minIntervalTime);				}
		}
		
		/// <summary>
		/// Collects all modules in the dictionary of a given type
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="dic"></param>
		/// <returns></returns>
		private List<T> Dictionary_CollectModules<T>(Dictionary<HRenteriaModuleBase, List<CurrentRange>> dic) where T : HRenteriaModuleBase {
			// Returns the keys of type T in the dictionary's enumeration order.
			var r = new List<T>();
			foreach (var module in dic.Keys) {
				if (module is T) {
					r.Add(module as T);
				}
			}
			return r;
		}
		
		private static void Dictionary_Add(Dictionary<HRenteriaModuleBase, List<CurrentRange>> dic, HRenteriaModuleBase module, CurrentRange cr) {
			// Creates the list on first use and ignores repeats, so each range appears at most
			// once per module in insertion order.
			if (!dic.ContainsKey(module)) {
				dic.Add(module, new List<CurrentRange>());
			}
			if (!dic[module].Contains(cr)) {
				dic[module].Add(cr);
			}
		}

		private static void Dictionary_Add(Dictionary<HRenteriaModuleBase, List<CurrentRange>> dic, HRenteriaModuleBase module, List<CurrentRange> crs) {
			// Adds each range through the single-range overload, so duplicates inside crs are also
			// dropped.
			crs.ForEach(cr => Dictionary_Add(dic, module, cr));
		}

		/// <summary>
		/// Determines the object associated with the name of the signal
		/// </summary>
		/// <param name="item"></param>
		/// <returns>RawChannel etc. - object with ResourceID</returns>
		private static HEIObjectBase DetermineSignalnameObject(ISampleSegmentItem item) {
			if (item.Property == null) {
				return null;
			} 
			// A raw property linked to a calculated property is named after that calculated
			// property; otherwise the property itself is used.
			if (item.Property is HRawProperty && ((HRawProperty)item.Property).CalcProperty != null) {
				return ((HRawProperty)item.Property).CalcProperty;	
			}
			return item.Property;
		}

		/// <summary>
		/// Determines the name of the signal at this point
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private static string DetermineSignalname(ISampleSegmentItem item) {
			var signalnameObject = DetermineSignalnameObject(item);
			// A null property gives the fixed text "No signal specified".
			if (signalnameObject == null) return "No signal specified";			
			return ResourceText.GetDisplayName(signalnameObject);
		}

		/// <summary>
		/// Check whether a signal is known/produceable at this point
		/// </summary>
		/// <param name="item"></param>
		/// <returns>true if the signal is available, false otherwise</returns>
		private static bool IsSignalPresent(ISampleSegmentItem item) {
			// A signal is present when its property exists and is not a surrogate, and is either
			// calculated or a raw property linked to a non-surrogate calculated property.
			if (item.Property == null) return false;
			if (item.Property.IsSurrogate) return false;
			if (item.Property is HCalcProperty) return true;
			if (((HRawProperty)item.Property).CalcProperty == null) return false;
			if (((HRawProperty)item.Property).CalcProperty.IsSurrogate) return false;
			return true;
		}

		/// <summary>
		/// Check whether all Signals in sampler are known at the command
		/// </summary>
		/// <param name="sampler">the sampler that should be checked</param>
		/// <param name="source">name to display in the case of an error</param>
		/// <returns></returns>
		protected static List<ResultInfo> CheckSignalsInSamplerAvailability(HEISampler sampler, IExecCommand source) {
			List<ResultInfo> r = new List<ResultInfo>();
			
			// Every item with a missing signal adds one error naming it; the errors are attributed
			// to the given source command.
			foreach (ISampleSegment seg in sampler.SampleSegments) {
				foreach (ISampleSegmentItem item in seg.Items) {
					if (!IsSignalPresent(item)) {
						var signalName = DetermineSignalname(item);
						var msg = string.Format(Resource.ModuleNotFoundForSignal, signalName);

						r.Add(new ResultInfo (ResultInfo.ResultLevel.Error,  msg, source));
					}
				}
			}

			return r;
		}

		protected List<ResultInfo> ValidateBufferParameter(HBufferParameterBase bufferParameter,
							   int requiredSize, int nrOfElements) {
			List<ResultInfo> r = new List<ResultInfo>();
			// A null buffer parameter is an error and nothing else is checked.
			if (bufferParameter == null) {
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, 
						     Resource.ValidationStringGeneral_NoSignalBuffer, 
						     ExecCommand));
				return r;
			}
			// An unconnected buffer is sized to the smaller of the required size and the element
			// count, and SetRequiredSize is set, so this call changes the parameter. Example:
			// required 500 with 300 elements sets 300, which then falls below 500.
			if (!bufferParameter.IsConnected) {
				bufferParameter.SizeRequired = Math.Min(requiredSize, nrOfElements);
				bufferParameter.SetRequiredSize = true;
			}
			// A buffer smaller than required gives information when circular (it wraps) and a
			// warning otherwise; a buffer larger than the element count is an error.
			if (bufferParameter.SizeRequired < requiredSize) {
				var level = (bufferParameter.IsCircular ? 
					ResultInfo.ResultLevel.Information : ResultInfo.ResultLevel.Warning);
				r.Add(new ResultInfo(
						     level,
						     string.Format(Resource.ValidationStringGeneral_SignalBufferCircularBehaviour, 
								   bufferParameter.SizeRequired,
								   requiredSize),
						     ExecCommand));
			}
			else if (bufferParameter.SizeRequired > nrOfElements) {
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, 
						     string.Format(Resource.ValidationStringGeneral_SignalBufferTooLarge, 
								   bufferParameter.SizeRequired,
								   nrOfElements),
						     ExecCommand));
			}
			return r;
		}
		
		protected List<ResultInfo> ValidateNoBoosterWhenAutoCR() {
			List<ResultInfo> r = new List<ResultInfo>();
			if(ExecCommand is IOptionSupport) {
				IOptionSupport optSupport = ExecCommand as IOptionSupport;
				foreach(HOptionAutomaticCurrentRanging opt in HOption.Find<HOptionAutomaticCurrentRanging>(optSupport.Options)) {
					// Each ACR option whose highest range is above CR06_10A is one error.
					if(opt.HighestCurrentRange > CurrentRange.CR06_10A) {
						r.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
						                     Resource.ValidationStringGeneral_NoAutoCRWhenBoosterActive, 
						                     ExecCommand));
					}
				}
			}
			return r;
		}
		
		protected List<ResultInfo> ValidateBoosterActiveWhenAutoCR(Instrument instrument) {
			List<ResultInfo> r = new List<ResultInfo>();
			if(ExecCommand is IOptionSupport) {
				IOptionSupport optSupport = ExecCommand as IOptionSupport;
				foreach(HOptionAutomaticCurrentRanging opt in HOption.Find<HOptionAutomaticCurrentRanging>(optSupport.Options)) {
					// Applies to ACR options reaching above CR06_10A, and only when an instrument
					// is given and it has a module in the Booster role.
					if(opt.HighestCurrentRange > CurrentRange.CR06_10A && instrument!= null) {
						var module = instrument.FindModuleWithRole(ModuleRole.Booster);
						if(module != null) {
							var b10a = module as HBooster10a;
							var stack = module as HStackBooster;
							var ppstat = module as HPowerPStat;
							// Availability stays true unless a connected booster of a known type
							// reports it is offline; an unknown type or an unconnected module
							// never yields the error.
							var boosterAvail = true;
							if(b10a!=null) {
								if(b10a.IsConnected) {boosterAvail = b10a.Booster10a.IsBoosterConnected;}
							} else if(stack!=null) {
								if(stack.IsConnected) {boosterAvail = stack.EStackBooster.CheckConnection();}
							} else if(ppstat!=null && ppstat.IsConnected) {
							   boosterAvail = ppstat.EPowerPStat.PowerPStatOnLine;
							}
							if(!boosterAvail) {
								var fmt = Resource.ValidationStringGeneral_NoBoosterConnectedWhenBoosterCR;
								var cr = EcoConvert.ConvertToString(opt.HighestCurrentRange);
								r.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
								                     string.Format(fmt, cr), 
								                     ExecCommand));
							}
						}
					}
				}
			}
			return r;
		}
		
		protected List<ResultInfo> ValidateSampleTime(double intervalTime, double requiredTimeToFunction,
		                                              string errorMessage) {
			var r = new List<ResultInfo>();
			var duration = new DurationCalculator(ExecCommand, requiredTimeToFunction);
			// Two totals are taken from the same DurationCalculator: one with the first flag true
			// (minimum sample time) and one with it false (minimum idle time); both go into the
			// message.
			double minSampleTime = duration.CalculateTotalDuration(true, true, true);
			double minIdleTime = duration.CalculateTotalDuration(false, true, true);
			// The 1e-16 margin keeps floating-point noise from raising the error when the minimum
			// sample time equals the interval.
			if (minSampleTime - intervalTime > 1e-16) {
				var txt = string.Format(errorMessage, intervalTime, minSampleTime, minIdleTime);
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, txt, ExecCommand));
			}
			return r;
		}
		
		protected List<ResultInfo> ValidateSampleTimeWithScanRate(double intervalTime, double requiredTimeToFunction,
		                                           				  double scanRate, double step, string stepUnit) {
			var r = new List<ResultInfo>();
			var duration = new DurationCalculator(ExecCommand, requiredTimeToFunction);
			double minSampleTime = duration.CalculateTotalDuration(true, true, true);
			double minIdleTime = duration.CalculateTotalDuration(false, true, true);
			// When the interval is too short, two alternatives are offered: a lower scan rate,
			// step divided by minimum sample time, or a larger step, minimum sample time times
			// scan rate. Example: step 0.002, scan rate 0.1 and minimum sample time 0.05 give 0.04
			// per second or a step of 0.005.
			if (minSampleTime > intervalTime) {
				var newScanrate = step/minSampleTime;
				var newStep = minSampleTime*scanRate;
				
				// Values are formatted to five significant digits with the caller's unit.
				var scanrateText = string.Format("{0:G5} {1}/s", scanRate, stepUnit);
				var newScanrateText = string.Format("{0:G5} {1}/s" , newScanrate, stepUnit);
				var newStepText = string.Format("{0:G5} {1}", newStep, stepUnit);
				var txt = string.Format(Resource.ValidationString_SampleTime,
				                        intervalTime, minSampleTime, minIdleTime, scanrateText, newStepText, newScanrateText);
				r.Add(new ResultInfo(ResultInfo.ResultLevel.Error, txt, ExecCommand));
			}
			return r;
		}

		protected List<ResultInfo> ValidateBoosterManualCellswitch(HRenteriaModuleBase booster) {
			var result = new List<ResultInfo>();
			// Only HBooster10a and HStackBooster are checked; any other module, or a missing
			// device object, gives no result.
			if (booster is HBooster10a) {
				var b10a = booster as HBooster10a;
				if (b10a.Booster10a != null) {
					if (!b10a.Booster10a.IsManualCellOn) {
						result.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_ManualCellswitchBoosterIsOff, ExecCommand));
					}
				}
			} else if (booster is HStackBooster) {
				var stack = booster as HStackBooster;
				if (stack.EStackBooster != null) {
					if (!stack.EStackBooster.IsManualCellOn) {
						result.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_ManualCellswitchBoosterIsOff, ExecCommand));
					}
				}
			}
			return result;
		}

		#endregion Helpers
		#region Check for memory consumption
		/// <summary>
		/// Returns memory allocation through the instrument processor for the command
		/// </summary>
		/// <param name="processor"></param>
		/// <returns></returns>
		public virtual int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030) {
			// Default of 0; derived simulators override it to report their command's memory use.
			return 0;
		}
		
		/// <summary>
		/// Returns the maximum number of datapoints allowed by a given interface
		/// </summary>
		/// <param name="processor"></param>
		/// <returns></returns>
		public virtual int GetMaxDatapoints(ProcessorType processor = ProcessorType.USB_IF030) {
			// Default limit returned for every processor type unless overridden.
			return 300000;
		}
		
		/// <summary>
		/// Adds buffer memory on top of the base footprint: GlobalBufferSize times element size for
		/// each buffered property, and 8 per buffer element for every other recorded property.
		/// Example: size 1000 and element size 4 add 4000, and each unbuffered property adds 8000.
		/// </summary>
		protected override ulong GetMemoryFootPrint() {
			var result = base.GetMemoryFootPrint();
			if (ExecCommand is IPropertyBufferSupport) {
				var buffered = new List<HProperty>();
				foreach (var buffercontainer in (ExecCommand as IPropertyBufferSupport).PropertyBufferContainers) {
					// Only buffers with both a property and a buffer parameter count; their
					// properties are remembered so the second loop does not count them again.
					foreach (HPropertyBuffer prbuffer in
						(from HPropertyBuffer b in buffercontainer.HPropertyBufferCollection
						 where b.HProperty != null && b.BufferParameter != null
						 select b)) {
						result += (ulong)buffercontainer.GlobalBufferSize * (ulong)prbuffer.BufferParameter.SizeOfElement;
						buffered.Add(prbuffer.HProperty);
					}
					foreach (var property in from p in buffercontainer.PropertyCommandParameterDictionary.Keys
					         where !buffered.Contains(p)
					         select p) {
						result += 8 * (ulong)buffercontainer.GlobalBufferSize;
					}
				}
			}
			return result;
		}
		#endregion Check for memory consumption
		#region Setpoint maximum restriction
		/// <summary>
		/// Returns the SetpointParameter with the given name. If no SetpointParameter is contained
		/// in the command with the given name, or the parameter is not a SetpointParameter, null is returned
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		protected HSetpointParameter GetSetpointParameter(string name) {
			// Returns null when the name is absent, when the parameter is not a CommandHParameter,
			// or when its HParameter is not an HSetpointParameter.
			if(!ExecCommand.CommandParameters13.Contains(name)) {
				return null;
			}
			var commandParameter = ExecCommand.CommandParameters13[name] as CommandHParameter;
			if(commandParameter==null) {
				return null;
			}
			return commandParameter.HParameter as HSetpointParameter;
		}
		#endregion
	}
}
