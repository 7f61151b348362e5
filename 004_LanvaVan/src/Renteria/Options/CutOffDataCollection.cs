using System.Collections.Generic;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// The cutoffs shown in the cutoff list editor, one CutOffData per cutoff option.
  /// </summary>
  public class CutOffDataCollection : List<CutOffData>
  {
    /// <summary>
    /// Whether one of the entries wraps the given cutoff option.
    /// </summary>
    public bool Contains(HOptionCutoffOnCalculatedProperty cutoffOption)
    {
      return this.Exists(cutOffData => cutOffData.CutoffOption == cutoffOption);
    }
  }
}
