/*
 * Reports the FI20 modes an HEI accepts as limits for its value-set interface. The constructor
 * passes everything straight to GetSetValueFI20Mode.
 */
using System;
using System.Drawing.Design;
using System.Collections.Generic;

using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  #region HEIGetSetValueFi20Mode class

  /// <summary>
  /// Defines the HEI specific implementation of a General Set/Get interface for one special value.
  /// </summary>
  [Serializable]
  public class HEIGetSetValueFI20Mode : GetSetValueFI20Mode, IValueLimitsSupport
  {
    public HEIGetSetValueFI20Mode( HEI target , int valueId, string name, FI20Mode operationMode)
      : base(target, valueId, name, operationMode)
    {
    }
    /// <summary>
    /// Null when Target is not an HEI, since the cast uses as.
    /// </summary>
    private HEI HEI
    { get { return Target as HEI; } }

    #region IValueLimitsSupport Members

    /// <summary>
    /// The result is the same for every module: ModeFI20_Off followed by ModeFI20_On, in a new list
    /// on each call.
    /// </summary>
    public ValueLimits GetValueLimits()
    {
      RenteriaModule renteriaModule = HEI.RenteriaModule;

      var valueLimits = new ValueLimits<FI20Mode>();


      List<FI20Mode> fi20Modes = new List< FI20Mode >();
      fi20Modes.Add( FI20Mode.ModeFI20_Off );
      fi20Modes.Add( FI20Mode.ModeFI20_On );
      valueLimits.SupportedValuesT = fi20Modes;
      return valueLimits;
    }
    #endregion
  }
  #endregion
}
