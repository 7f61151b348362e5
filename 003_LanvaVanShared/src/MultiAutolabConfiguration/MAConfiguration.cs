/*
 * Holds a named configuration with remarks and a list of instruments, and checks it. Validate puts
 * each finding as a ResultInfo into a new SimulatedData and returns it. A missing name is an
 * error, and having no instrument that is both selected and idle is a warning. Among selected,
 * idle instruments, several sharing one selected instrument give a warning, and several sharing
 * one output give an error.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
  [Serializable]
  public class MAConfiguration
  {
    private string _name;
    public string Name {
      get { return _name; }
      set { _name = value; }
    }

    private string _remarks;
    public string Remarks {
      get { return _remarks; }
      set { _remarks = value; }
    }

    /// <summary>
    /// The list is readonly and is handed out directly, so callers add and remove instruments in
    /// place rather than replacing it.
    /// </summary>
    private readonly List<MAInstrument> _instruments = new List<MAInstrument>();
    public List<MAInstrument> Instruments {
      get { return _instruments; }
    }

    /// <summary>
    /// Validates the configuration.
    /// </summary>
    /// <returns>Simulated data holding the validation results.</returns>
    public SimulatedData Validate() {
      SimulatedData simulatedData = new SimulatedData();
      if (String.IsNullOrEmpty(_name)) {
        simulatedData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Shared.Properties.Resources.MAValidation_NoConfigurationName, this));
      }
      // Only instruments that are selected and in the Idle state take part; every later check
      // looks at this filtered list alone.
      List<MAInstrument> instruments = new List<MAInstrument>();
      foreach (MAInstrument instrument in Instruments) {
        if (instrument.Selected && instrument.State == MAMeasuringState.Idle) {
          instruments.Add(instrument);
        }
      }
      if (instruments.Count == 0) {
        simulatedData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Shared.Properties.Resources.MAValidation_NoInstrumentsSelected, this));
      }
      else {
        // Maps each selected instrument name to the names of the entries using it; entries whose
        // name is null or empty are skipped, so they never count as duplicates.
        Dictionary<string, List<string>> instrumentsList = new Dictionary<string, List<string>>();
        foreach (MAInstrument instrument in instruments) {
          string instrumentname = instrument.SelectedInstrument;
          if (!String.IsNullOrEmpty(instrumentname)) {
            if (!instrumentsList.ContainsKey(instrumentname)) {
              instrumentsList.Add(instrumentname, new List<string>());
            }
            instrumentsList[instrumentname].Add(instrument.Name);
          }
        }
        foreach (string key in instrumentsList.Keys) {
          if (instrumentsList[key].Count > 1) {
            string res = instrumentsList[key][0];
            // Joins the names as "A, B and C": the middle names get commas and the last one
            // follows " and ". With two names the loop runs zero times, giving "A and B".
            for (int i = 1; i < instrumentsList[key].Count - 1; i++) {
              res += ", " + instrumentsList[key][i];
            }
            res += " and " + instrumentsList[key][instrumentsList[key].Count - 1];
            // The resource text is appended with no separator added here.
            res += Shared.Properties.Resources.MAValidation_SameInstrument;
            simulatedData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, res, this));
          }
        }
        // The dictionary is reused to group by output, and a shared output is reported as an
        // Error, not a Warning.
        instrumentsList.Clear();
        foreach (MAInstrument instrument in instruments) {
          string output = instrument.Output;
          if (!String.IsNullOrEmpty(output)) {
            if (!instrumentsList.ContainsKey(output)) {
              instrumentsList.Add(output, new List<string>());
            }
            instrumentsList[output].Add(instrument.Name);
          }
        }
        foreach (string key in instrumentsList.Keys) {
          if (instrumentsList[key].Count > 1) {
            string res = instrumentsList[key][0];
            for (int i = 1; i < instrumentsList[key].Count - 1; i++) {
              res += ", " + instrumentsList[key][i];
            }
            res += " and " + instrumentsList[key][instrumentsList[key].Count - 1];
            res += Shared.Properties.Resources.MAValidation_SameOutput;
            simulatedData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, res, this));
          }
        }
      }
      return simulatedData;
    }
  }
}
