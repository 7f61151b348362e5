/*
 * Checks a list of get/set values against the simulated instrument and appends warnings and errors
 * to the simulator's ResultInfoList. Validate makes fixed passes over the same list: per-value
 * support, hardware and limit checks, then DIO conflicts with the booster, booster and mode
 * checks, and the mux channel range. It then checks current ranges against the operation mode, and
 * finally the resulting Mode, CurrentRange, IR compensation and dummy cell. Values not in the list
 * are read from the instrument simulator's current state, so most checks combine the listed values
 * with the simulator's own. Only limit fixing, when fix is true, writes back into the input.
 */
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using System.Windows;


namespace LanvaVan.Renteria.Simulation {
  /// <summary>
  /// Holds only the static Validate routine and the booster threshold, and keeps no state between
  /// calls.
  /// </summary>
  class SimGetSetValues {

    /// <summary>
    /// The booster check compares current ranges to this one with &gt; on the enum, so any range
    /// whose enum value lies above CR07_1A counts as needing a booster.
    /// </summary>
    private const CurrentRange _highestWithoutBooster = CurrentRange.CR07_1A;

    /// <summary>
    /// Takes the InstrumentSimulator from the "Instrument" entry of simulatorData. Every result
    /// carries source, and dialogDisplayText appears only in the unsupported-signal warning.
    /// Results are only appended, so anything already in ResultInfoList stays.
    /// </summary>
    public static void Validate(IList<GetSetValue> getSetValues, string dialogDisplayText, SimulatedData simulatorData, object source, bool fix) {
      InstrumentSimulator instrumentSimulator = simulatorData["Instrument"] as InstrumentSimulator;

      TheRenteria theRenteria = TheRenteria.FindInstance(instrumentSimulator.Instrument);
      // Every check below needs the instrument's Renteria object, so a missing one is treated as a
      // setup fault, not a validation result.
      if (theRenteria == null) {
        throw new InvalidOperationException("Could't find TheRenteria object for Instrument of simulator");
      }

      #region Get Set Values: loop through all getsetvalues
      foreach (GetSetValue getSetValue in getSetValues) {
        // An unsupported value only adds a warning, and the loop still runs the hardware and limit
        // checks on the same entry.
        if (!getSetValue.IsSupportedByTarget()) {
          simulatorData.ResultInfoList.Add(
            new ResultInfo(
              ResultInfo.ResultLevel.Warning, string.Format(Properties.Resource.Check_SignalDoesNotExist,
              dialogDisplayText.ToLower(System.Globalization.CultureInfo.CurrentCulture), theRenteria.GetSerial().SerialUsedInUI), source));
        }

        HEIObjectBase heiObjectBase = getSetValue.Target as HEIObjectBase;
        // A surrogate target gives an error that names the target by its display name.
        if (heiObjectBase != null && heiObjectBase.IsSurrogate) {
          String signalText = heiObjectBase.GetDisplayName();
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, String.Format(Properties.Resource.Validation_HardwareNotAvailable, signalText), source));
        }

        IValueLimitsSupport valueLimitsSupport = getSetValue as IValueLimitsSupport;
        if (valueLimitsSupport != null) {
          // Check value limits
          ValueLimits valueLimits = valueLimitsSupport.GetValueLimits();

          // With fix set, only setpoint limits can repair a value. The fixed value goes back into
          // the get/set value and also replaces valueToCheck, so the SupportsValue test below sees
          // the repaired value. Other limit types are checked only.
          Object valueToCheck = GetSetValue.GetValue(getSetValue);
          if (fix && valueLimits is HEISetpointGetSetFutureValue.HEISetpointLimits) {
            getSetValue.Value = valueToCheck = ((HEISetpointGetSetFutureValue.HEISetpointLimits)valueLimits).FixValue((double)valueToCheck, 3);
          }
          if (!valueLimits.SupportsValue(valueToCheck)) {
            // The offending value is turned into message text through the TypeConverter of its
            // runtime type.
            string valueToCheckStr = (TypeDescriptor.GetConverter(valueToCheck).ConvertToString(valueToCheck));
            string messageText = string.Format(Properties.Resource.ValidationStringGeneral_ValueNotSupported, getSetValue.DisplayText(), valueToCheckStr);
            simulatorData.ResultInfoList.Add(
              new ResultInfo(
                ResultInfo.ResultLevel.Error, messageText, source));
          }
        }
      }
      #endregion

      #region Check DIOs

      // The main interface serves all later sections: booster properties, supported current ranges
      // and the simulator's lookups by name.
      HEI hei = theRenteria.GetMainElectrochemicalInterface();
      SignalModuleProperties boosterSignalModuleProperties = hei.GetBoosterModuleProperties();
      if (boosterSignalModuleProperties != null) {
        DioGroup dioGroup = DioGroup.P1; // Default when not found in xml

        // When present, the "DioGroup" key in the booster's module properties replaces the default
        // through Enum.TryParse by enum name.
        KeyValuePairXml<string> keyValuePair = boosterSignalModuleProperties.GetKeyValuePairXml<string>("DioGroup");
        if (keyValuePair != null) {
          Enum.TryParse(keyValuePair.Value, out dioGroup);
        }

        // DIO value entries and DIO port direction entries on the booster's connector group get
        // the same in-use warning, one per matching entry.
        foreach (GetSetValue getSetValue in getSetValues) {
          if (getSetValue is GetSetValueDio<byte> && ((GetSetValueDio<byte>)getSetValue).ConnectorName == dioGroup) {
            simulatorData.ResultInfoList.Add(
              new ResultInfo(
                ResultInfo.ResultLevel.Warning, String.Format(Properties.Resource.Check_DioInUse, getSetValue.Name), source));
          }

          if (getSetValue is GetSetValueDioPortDirection && ((GetSetValueDioPortDirection)getSetValue).ConnectorName == dioGroup) {
            simulatorData.ResultInfoList.Add(
              new ResultInfo(
                ResultInfo.ResultLevel.Warning, String.Format(Properties.Resource.Check_DioInUse, getSetValue.Name), source));
          }
        }
      }
      #endregion

      #region Check Booster
      foreach (GetSetValue getSetValue in getSetValues) {
        if (getSetValue is GetSetValueCurrentRange) {
          GetSetValueCurrentRange getSetValueCurrentRange = (getSetValue as GetSetValueCurrentRange);
          // Enum comparison: with a range declared above CR07_1A, the booster module is looked up
          // and its connection checked.
          if (getSetValueCurrentRange.ValueT > _highestWithoutBooster) {
            // Only the module found by the Booster role is examined, and when none is found no
            // error is raised for the range.
            HRenteriaModuleBase hRenteriaModuleBase = instrumentSimulator.Instrument.FindModuleWithRole(ModuleRole.Booster);
            if (hRenteriaModuleBase != null) {
              HBooster10a hBooster10a = hRenteriaModuleBase as HBooster10a;
              HStackBooster hStackBooster = hRenteriaModuleBase as HStackBooster;
              HPowerPStat hPowerPStat = hRenteriaModuleBase as HPowerPStat;

              // Starts as true, so an error appears only when a recognised booster type reports
              // IsConnected and its own connection test then fails. A module of another type, or
              // one whose IsConnected is false, raises nothing. For example, an HStackBooster with
              // IsConnected true and CheckConnection() false gives the error.
              Boolean isConnected = true;

              if (hBooster10a != null) {
                if ((hBooster10a).IsConnected) {
                  isConnected = hBooster10a.Booster10a.IsBoosterConnected;
                }
              } else
                if (hStackBooster != null) {
                  if ((hStackBooster).IsConnected) {
                    isConnected = hStackBooster.EStackBooster.CheckConnection();
                  }
                } else
                  if (hPowerPStat != null) {
                    if (hPowerPStat.IsConnected) {
                      isConnected = hPowerPStat.EPowerPStat.PowerPStatOnLine;
                    }
                  }
              if (!isConnected) {
                string messageText = string.Format(Properties.Resource.ValidationStringGeneral_NoBoosterConnectedWhenBoosterCR, EcoConvert.ConvertToString(getSetValueCurrentRange.ValueT));
                simulatorData.ResultInfoList.Add(
                  new ResultInfo(
                    ResultInfo.ResultLevel.Error, messageText, source));
              }
            }
          }
        }

        if (getSetValue is GetSetValueMode) {
          var getSetValueMode = (GetSetValueMode)getSetValue;
          if (getSetValueMode.ValueT == Mode.Constant_Power || getSetValueMode.ValueT == Mode.Constant_Resistance) {
            // Constant power and constant resistance need the interface's booster to be an
            // HPowerPStat that is connected and online. Any one of these failing gives one error
            // per such Mode entry.
            var bpbooster = hei.HBooster as HPowerPStat;
            if ((bpbooster == null) || (!bpbooster.IsConnected || !bpbooster.EPowerPStat.PowerPStatOnLine)) {
              simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringPPSTAT_NotConnectedMode, source));
            }
          }
        }
      }
      #endregion

      #region Check Mux

      HMux mux = instrumentSimulator.Instrument.FindModuleWithRole(ModuleRole.Mux) as HMux;
      if (mux != null) {
        foreach (GetSetValue getSetValue in getSetValues) {
          // Only entries that target this mux, are GetSetValue<int> and are named "Channel" are
          // range-checked.
          if (getSetValue.Target == mux) { // ==> mux is used
            GetSetValue<int> getSetValueMuxChannel = getSetValue as GetSetValue<int>;
            if (getSetValueMuxChannel != null) { // is it the mux channel
              if (getSetValueMuxChannel.Name == "Channel") {

                // Accepted channels run from 0 up to and including MaxNrOfChannels, so with a
                // maximum of 8 the value 8 passes and 9 fails.
                if (getSetValueMuxChannel.ValueT < 0 || getSetValueMuxChannel.ValueT > mux.MaxNrOfChannels) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error, Properties.Resource.ValidationString_MuxChannelNotSupported, source));
                }
              }
            }
          }
        }
      }
      #endregion

      #region Check CurrentRanges by OperationMode

      // The whole current-range section runs only when the instrument has ECD module 0 with signal
      // module properties.
      SignalModuleProperties ecdSignalModuleProperties = instrumentSimulator.Instrument.RenteriaModules.FindRenteriaModule(RenteriaModule.ECD, 0) as SignalModuleProperties;
      if (ecdSignalModuleProperties != null) {
        IEnumerable<CurrentRange> ecdCurrentRangeSups = ecdSignalModuleProperties.CurrentRangeProperties.Select(crp => crp.CurrentRange);
        // The potentiostat side supports the main module's ranges, plus the booster's when the
        // interface has one. ecdCurrentRangeSups holds the ECD module's ranges.
        IEnumerable<CurrentRange> potentiostatCurrentRangeSups = hei.MainModule.CurrentRanges;
        if (hei.HBooster != null) { // handle booster which is connected
          potentiostatCurrentRangeSups = hei.HBooster.CurrentRanges.Union(potentiostatCurrentRangeSups);
        }

        foreach (GetSetValue getSetValue in getSetValues) {
          HEIGetSetValueOperationMode heiGetSetValueOperationMode = getSetValue as HEIGetSetValueOperationMode;
          if (heiGetSetValueOperationMode != null) {
            // Uses the first current-range entry in the list, or the simulator's current
            // CurrentRange when the list has none.
            GetSetValueCurrentRange getSetValueCurrentRange = null;
            foreach (GetSetValue gsv in getSetValues) {
              getSetValueCurrentRange = gsv as GetSetValueCurrentRange;
              if (getSetValueCurrentRange != null) {
                break;
              }
            }

            CurrentRange currentRange;
            if (getSetValueCurrentRange != null) {
              currentRange = getSetValueCurrentRange.ValueT;
            } else {
              currentRange = instrumentSimulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;
            }
            string currentRangeString = EcoConvert.ConvertToString(currentRange);

            // Normal mode rejects a range only the ECD supports, and ECD mode rejects a range only
            // the potentiostat side supports. A range in neither set or in both gives no error
            // here.
            if (heiGetSetValueOperationMode.ValueT == OperationMode.Mode_Normal) {
              if (!potentiostatCurrentRangeSups.Contains(currentRange) && ecdCurrentRangeSups.Contains(currentRange)) {
                simulatorData.ResultInfoList.Add(
                  new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                      string.Format(Properties.Resource.ValidationStringEcd_CurrentRangeOnlyEcd, currentRangeString), source));
              }
            } else if (heiGetSetValueOperationMode.ValueT == OperationMode.Mode_ECD) {
              if (!ecdCurrentRangeSups.Contains(currentRange) && potentiostatCurrentRangeSups.Contains(currentRange)) {
                simulatorData.ResultInfoList.Add(
                  new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    string.Format(Properties.Resource.ValidationStringEcd_CurrentRangeInvalid, currentRangeString), source));
              }

              // In ECD mode the first Mode entry in the list must be Potentiostatic. Without a
              // Mode entry, the simulator's Mode is checked instead.
              GetSetValueMode getSetValueMode = null;
              foreach (GetSetValue gsv in getSetValues) {
                getSetValueMode = gsv as GetSetValueMode;
                if (getSetValueMode != null) {
                  break;
                }
              }

              if (getSetValueMode != null) {
                if (getSetValueMode.ValueT != Mode.Potentiostatic) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_Galvanostatic, source));
                }

              } else {
                // OperationMode_ECD needs Mode Potentiostatic when load values
                if (!instrumentSimulator.GetSetValue_Check<Mode>(hei, "Mode", Mode.Potentiostatic)) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_Galvanostatic, source));
                }
              }

              GetSetValueOnOff getSetValueOnOff = null;
              foreach (GetSetValue gsv in getSetValues) {
                getSetValueOnOff = gsv as GetSetValueOnOff;
                if (getSetValueOnOff != null && getSetValueOnOff.Name == "E_Dsg") {
                  break;
                }
                // Resetting to null after a mismatch matters. Without it, an OnOff entry with
                // another name would survive the loop when no "E_Dsg" entry exists, and its value
                // would be checked as E_Dsg.
                getSetValueOnOff = null;
              }

              if (getSetValueOnOff != null) {
                if (getSetValueOnOff.ValueT != OnOff.Off) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_FraInput, source));
                }
              } else {
                // OperationMode_ECD needs OEDsg Off when load values
                if (!instrumentSimulator.GetSetValue_Check<OnOff>(hei, "E_Dsg", OnOff.Off)) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_FraInput, source));
                }
              }


              // Same search as for E_Dsg, here for the "IrCompensation" entry, which must be Off
              // in ECD mode.
              GetSetValueOnOff getSetValueOnOffIrCompensation = null;
              foreach (GetSetValue gsv in getSetValues) {
                getSetValueOnOffIrCompensation = gsv as GetSetValueOnOff;
                if (getSetValueOnOffIrCompensation != null && getSetValueOnOffIrCompensation.Name == "IrCompensation") {
                  break;
                }
                getSetValueOnOffIrCompensation = null;
              }

              if (getSetValueOnOffIrCompensation != null) {
                if (getSetValueOnOffIrCompensation.ValueT != OnOff.Off) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_IRCompensation, source));
                }
              } else {
                // OperationMode_ECD needs IrCompensation Off when load values
                if (!instrumentSimulator.GetSetValue_Check<OnOff>(hei, "IrCompensation", OnOff.Off)) {
                  simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                      ResultInfo.ResultLevel.Error,
                      Properties.Resource.ValidationStringEcd_IRCompensation, source));
                }
              }
            }
          }
        }

        // Second pass from the current-range side. Each current-range entry is checked against the
        // first operation mode in the list, or the simulator's operation mode when the list has
        // none.
        foreach (GetSetValue getSetValue in getSetValues) {
          GetSetValueCurrentRange getSetValueCurrentRange = getSetValue as GetSetValueCurrentRange;
          if (getSetValueCurrentRange != null) {
            HEIGetSetValueOperationMode heiGetSetValueOperationMode = null;
            foreach (GetSetValue gsv in getSetValues) {
              heiGetSetValueOperationMode = gsv as HEIGetSetValueOperationMode;
              if (heiGetSetValueOperationMode != null) {
                break;
              }
            }

            OperationMode operationMode;
            if (heiGetSetValueOperationMode != null) {
              operationMode = heiGetSetValueOperationMode.ValueT;
            } else {
              operationMode = instrumentSimulator.GetSetValue_Get<OperationMode>(hei, "OperationMode").ValueT;
            }

            CurrentRange targetCurrentRange = getSetValueCurrentRange.ValueT;
            string targetCurrentRangeString = EcoConvert.ConvertToString(targetCurrentRange);

            // Normal mode applies the same ECD-only test as the loop above, whether or not the
            // mode came from the list.
            if (operationMode == OperationMode.Mode_Normal) {
              if (!potentiostatCurrentRangeSups.Contains(targetCurrentRange) && ecdCurrentRangeSups.Contains(targetCurrentRange)) {
                simulatorData.ResultInfoList.Add(
                  new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                      string.Format(Properties.Resource.ValidationStringEcd_CurrentRangeOnlyEcd, targetCurrentRangeString), source));
              }
            } else {
              // Outside normal mode, the error is raised only when the operation mode comes from
              // the simulator. When the list sets one, the loop above has already checked the
              // first current range against it.
              if (!ecdCurrentRangeSups.Contains(targetCurrentRange) && potentiostatCurrentRangeSups.Contains(targetCurrentRange) && heiGetSetValueOperationMode == null) {
                simulatorData.ResultInfoList.Add(
                  new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    string.Format(Properties.Resource.ValidationStringEcd_CurrentRangeInvalid, targetCurrentRangeString), source));
              }
            }
          }
        }
      }

      #endregion

      // Check Ir Compensation
      Mode modeToUse = instrumentSimulator.GetSetValue_Get<Mode>(hei, "Mode").ValueT;
      // These start as the simulator's current values for the main interface and are replaced
      // below by list entries.
      CurrentRange currentRangeToUse = instrumentSimulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;
      OnOff irCompensationOnOffToUse = instrumentSimulator.GetSetValue_Get<OnOff>(hei, "IrCompensation").ValueT;
      double irCompensationValueToUse = instrumentSimulator.GetSetValue_Get<double>(hei, "IrCompensationValue").ValueT;
      OnOff internalDummyCellToUse = instrumentSimulator.GetSetValue_Get<OnOff>(hei, "InternalDummyCell").ValueT;

      // Only entries targeting the main interface override the values above. If a name occurs
      // twice, the later entry wins, since each match reassigns.
      foreach (GetSetValue getSetValue in getSetValues) {
        if (hei.Equals(getSetValue.Target)) {
          if (getSetValue.Name == "Mode") {
            modeToUse = (Mode)getSetValue.Value;
          } else if (getSetValue.Name == "CurrentRange") {
            currentRangeToUse = (CurrentRange)getSetValue.Value;
          } else if (getSetValue.Name == "IrCompensation" && getSetValue.Target == hei) {
            irCompensationOnOffToUse = (OnOff)getSetValue.Value;
          } else if (getSetValue.Name == "IrCompensationValue" && getSetValue.Target == hei) {
            irCompensationValueToUse = (double)getSetValue.Value;
          } else if (getSetValue.Name == "InternalDummyCell") {
            internalDummyCellToUse = (OnOff)getSetValue.Value;
          }
        }
      }
      #region Check CurrentRange and Mode
      // Constant power and constant resistance accept only CR03_50A, CR06A_5A and CR07A_500mA. Any
      // other resulting range gives an error naming the mode.
      if (modeToUse == Mode.Constant_Power || modeToUse == Mode.Constant_Resistance) {
        if (currentRangeToUse != CurrentRange.CR03_50A &&
            currentRangeToUse != CurrentRange.CR06A_5A &&
            currentRangeToUse != CurrentRange.CR07A_500mA) {
          string msg = string.Format(Properties.Resource.ValidationStringPPSTAT_ModeCurrentRangeCombination, EcoConvert.ConvertToString(modeToUse));
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, source));
        }
      }
      #endregion

      #region Check Ir Compensation
      // Switched-on IR compensation needs potentiostatic mode. The value range check below is a
      // separate result, so both errors can appear together.
      if (irCompensationOnOffToUse == OnOff.On && modeToUse != Mode.Potentiostatic) {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationString_NoPotentiostaticAndIrCompensation, source));
      }


      if (irCompensationOnOffToUse == OnOff.On) {
        // The upper limit is 2 divided by the range's multiplier. For example, a multiplier of
        // 0.001 gives 2 / 0.001 = 2000 ohm, so values from 0 to 2000 pass.
        double maxIrCVal = 2 / CurrentRangeConverter.ConvertToMultiplier(currentRangeToUse);
        if (irCompensationValueToUse < 0 || irCompensationValueToUse > maxIrCVal) {
          string msg = string.Format(Properties.Resource.ValidationStringIrC_ValueOutOfRange, SI.GetSIString(maxIrCVal, Symbols.Ohm, 1, SI.SIFormat.Value));
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, source));
        }
      }
      #endregion

      #region Check Internal dummy cell
      // An internal dummy cell that is switched on gives a warning only, never an error.
      if (internalDummyCellToUse == OnOff.On) {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                  Properties.Resource.ValidationStringPG101_InternalDummycell, source));
      }
      #endregion

      #region Check PG101
      // These checks run only when the interface's booster is an HPowerPStat. They start from that
      // booster's own simulator values and take overrides from list entries that target it, while
      // Mode is still the interface's resulting mode.
      var pgps = hei.HBooster as HPowerPStat;
      if (pgps != null) {
        OnOff preparedIRcOnOff = instrumentSimulator.GetSetValue_Get<OnOff>(pgps, "IrCompensation").ValueT;
        double preparedIRcVal = instrumentSimulator.GetSetValue_Get<double>(pgps, "IrCompensationValue").ValueT;
        OnOff preparedPsuInLoop = instrumentSimulator.GetSetValue_Get<OnOff>(pgps, "PsuInLoop").ValueT;
        foreach (var gsv in getSetValues) {
          if (gsv.Target == pgps) {
            switch (gsv.Name) {
              case "IrCompensation":
                preparedIRcOnOff = (OnOff)gsv.Value;
                break;
              case "IrCompensationValue":
                preparedIRcVal = (double)gsv.Value;
                break;
              case "PsuInLoop":
                preparedPsuInLoop = (OnOff)gsv.Value;
                break;
            }
          }
        }
        if (preparedIRcOnOff == OnOff.On && modeToUse != Mode.Potentiostatic) {
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationString_NoPotentiostaticAndIrCompensation, source));
        }

        if (preparedIRcOnOff == OnOff.On) {
          // The booster's limit is 0.1 divided by the range's multiplier, so a multiplier of 10
          // allows values from 0 to 0.01 ohm.
          double maxValue = 0.1 / CurrentRangeConverter.ConvertToMultiplier(currentRangeToUse);
          if (preparedIRcVal < 0 || preparedIRcVal > maxValue) {
            string msg = string.Format(Properties.Resource.ValidationStringIrC_ValueOutOfRange, SI.GetSIString(maxValue, Symbols.Ohm, 1, SI.SIFormat.Value));
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, source));
          }
        }
        // PsuInLoop switched on together with constant resistance gives a warning, not an error.
        if (modeToUse == Mode.Constant_Resistance && preparedPsuInLoop == OnOff.On) {
          simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.ValidationStringPPSTAT_PSUConstantResistance, source));
        }
      }
      #endregion
    }
  }
}
