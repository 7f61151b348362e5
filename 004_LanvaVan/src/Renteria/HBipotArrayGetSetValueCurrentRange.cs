/*
 * Current range value for bipot array and BA module targets whose allowed ranges come from the
 * module's SignalModuleProperties. GetValueLimits finds those properties through RenteriaFactory
 * and builds the range between Currentrange_Highest and Currentrange_Lowest.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
    [Serializable()]
    public class HBipotArrayGetSetValueCurrentRange : GetSetValueCurrentRange, IValueLimitsSupport
    {
        public HBipotArrayGetSetValueCurrentRange(HBipotArray target, int valueId, string name, CurrentRange currentRange)
            : base(target, valueId, name, currentRange)
        {}

        public HBipotArrayGetSetValueCurrentRange(HBAModule target, int valueId, string name, CurrentRange currentRange)
            : base(target, valueId, name, currentRange)
        {}


        #region IValueLimitsSupport Members

        public ValueLimits GetValueLimits()
        {
            // The target is cast to HRenteriaModuleBase and the result to SignalModuleProperties;
            // both limit values are read from that result.
            SignalModuleProperties props = RenteriaFactory.FindRenteriaModuleProperties(
                Target as HRenteriaModuleBase) as SignalModuleProperties;
            return new ValueLimits<LanvaVan.Utils.CurrentRange>
            {
                SupportedValuesT = CurrentRangeConverter.CreateRange((CurrentRange)props.Currentrange_Highest.Value,
                    (CurrentRange)props.Currentrange_Lowest.Value)
            };
        }

        #endregion
    }
}
