/*
 * Tells a caller which Bandwidth values the HEI's module supports, building the list anew on each
 * call to GetValueLimits. The result is a ValueLimits<Bandwidth> whose supported set depends only
 * on the module type.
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
  #region HEIGetSetValueBandwidth class

  /// <summary>
  /// Defines the HEI specific implementation of a General Set/Get interface for one special value.
  /// </summary>
  [Serializable]
  public class HEIGetSetValueBandwidth : GetSetValueBandwidth, IValueLimitsSupport
  {
    public HEIGetSetValueBandwidth( HEI target , int valueId, string name, Bandwidth bandwidth)
      : base(target, valueId, name, bandwidth)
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

      var valueLimits = new ValueLimits<Bandwidth>();

      // High_Stability and High_Speed are offered for every module, in this order.
      List<Bandwidth> ulc = new List<Bandwidth>();
      ulc.Add(Bandwidth.High_Stability);
      ulc.Add(Bandwidth.High_Speed);

      switch (renteriaModule)
      {
        // BA gets only the two base values, the same as any module not listed below.
        case RenteriaModule.BA:
        {
          break;
        }
        case RenteriaModule.PGSTAT12:
        case RenteriaModule.PGSTAT30:
        case RenteriaModule.PGSTAT100:
        case RenteriaModule.PGSTAT100N:
        case RenteriaModule.PGSTAT101:
        case RenteriaModule.PGSTAT128N:
        case RenteriaModule.PGSTAT204:
        case RenteriaModule.PGSTAT302:
        case RenteriaModule.PGSTAT302N:
        case RenteriaModule.M101:
        case RenteriaModule.M204:
        case RenteriaModule.RENTERIA_IMP:
        case RenteriaModule.CBA:
        {
          // The listed modules also get UltraHigh_Speed, appended last, giving three values.
          ulc.Add(Bandwidth.UltraHigh_Speed);
          break;
        }
        default:
        {
          break;
        }
      }
      valueLimits.SupportedValuesT = ulc;

      return valueLimits;
    }
    #endregion
  }
  #endregion
}
