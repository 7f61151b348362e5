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
        SupportedValuesT = HEI.CurrentRanges.Concat(new[] { CurrentRange.AUTO, CurrentRange.ILIMIT, CurrentRange.m15 }).ToList() ,
      };
    }
    #endregion

    /// <summary>
    /// Resolves AUTO, ILIMIT and m15 (see CurrentRange) to a range the interface offers: the
    /// power booster's ranges where it has one (the constant power and resistance procedures that
    /// hold them run on it), else all of the interface's. Other values are returned as they are.
    /// </summary>
    public static CurrentRange Resolve(HEI hei, CurrentRange value)
    {
      if (value != CurrentRange.AUTO && value != CurrentRange.ILIMIT && value != CurrentRange.m15)
        return value;
      var ranges = ((hei.HBooster as HPowerPStat)?.CurrentRanges ?? hei.CurrentRanges)
        .OrderBy(CurrentRangeConverter.ConvertToMultiplier).ToList();
      if (ranges.Count == 0)
        return value;
      return value == CurrentRange.m15 ? ranges.First() : ranges.Last();
    }

    protected override EmbValue ConvertFrom(CurrentRange value)
    {
      return base.ConvertFrom(Resolve(HEI, value));
    }
  }
  #endregion
}
