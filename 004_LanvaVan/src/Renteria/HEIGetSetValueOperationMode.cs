/*
 * Reports the operation modes an HEI accepts as limits for its value-set interface; reading and
 * writing the value itself is left to GetSetValueOperationMode.
 */
using System;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Forms;
using LanvaVan.Renteria.Collections;

namespace LanvaVan.Renteria
{
  #region HEIGetSetValueOperationMode class
  /// <summary>
  /// Defines the HEI specific implementation of a General Set/Get interface for one special value.
  /// </summary>
  [Serializable]
  public class HEIGetSetValueOperationMode : GetSetValueOperationMode, IValueLimitsSupport
  {
    public HEIGetSetValueOperationMode( HEI target , int valueId, string name, OperationMode operationMode)
			: base(target, valueId, name, operationMode)
		{
		}
    /// <summary>
    /// Null when Target is not an HEI, since the cast uses as.
    /// </summary>
    private HEI HEI
    { get { return Target as HEI; } }

    #region IValueLimitsSupport Members

    public ValueLimits GetValueLimits()
    {
      RenteriaModule renteriaModule = HEI.RenteriaModule;

      var valueLimits = new ValueLimits<OperationMode>();


      // Every module gets the same two modes, Mode_Normal then Mode_ECD, in a new list on each
      // call.
      List<OperationMode> operationModes = new List<OperationMode>();
      operationModes.Add(OperationMode.Mode_Normal);
      operationModes.Add(OperationMode.Mode_ECD);
      valueLimits.SupportedValuesT = operationModes;
      return valueLimits;
    }
    #endregion
  }
  #endregion
}
