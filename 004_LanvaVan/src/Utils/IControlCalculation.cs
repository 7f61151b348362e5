namespace LanvaVan.Utils
{
  using System;
  using LanvaVan.Renteria.DacCalibrator;

  /// <summary>
  /// Defines a class that represents an IControlCalculation procedure.
  /// </summary>
  [Obsolete("Is this class used?")]
  class IControlCalculation : PControlCalculation
  {
    /// <summary>
    /// Calculates the settings of a data acquisition module
    /// </summary>
    public override void DoCalculation()
    {
    }
  }
}
