using System;
using System.Drawing.Design;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  #region CurrentRange class

  /// <summary>
  /// Defines the HEI specific implementation of a General Set/Get interface for one special value.
  /// </summary>
  [Serializable]
  public class HEIGetSetValueCurrentRange : GetSetValueCurrentRange, IValueLimitsSupport
  {
    public HEIGetSetValueCurrentRange( HEI target , int valueId, string name, CurrentRange currentRange)
      : base(target, valueId, name, currentRange)
    {
    }
    private HEI HEI
    { get { return Target as HEI; } }

    #region IValueLimitsSupport Members

    public ValueLimits GetValueLimits()
    {
      // The supported ranges are a snapshot taken now, so later changes to HEI.CurrentRanges are
      // not reflected in limits already handed out.
      return new ValueLimits<CurrentRange>
      {
        SupportedValuesT = HEI.CurrentRanges.ToList() ,
      };
    }
    #endregion
  }
  #endregion
}
