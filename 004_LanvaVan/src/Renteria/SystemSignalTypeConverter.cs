/*
 * Extends the base enum converter's name-to-value table with localized resource strings for each
 * listed SystemSignal, so that display names can be converted to signal values.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Renteria
{
    public class SystemSignalTypeConverter : EnumTypeConverter<SystemSignal>
    {
        
        protected override Dictionary<string, SystemSignal> GetDictionary()
        {
            // Dictionary.Add throws ArgumentException if a resource string equals a key already in
            // the table, whether that key came from the base table or from another line here.
            var dict = base.GetDictionary();
            dict.Add(Resource.CalcPotential, SystemSignal.Potential);
            dict.Add(Resource.CalcCurrent, SystemSignal.Current);
            dict.Add(Resource.CalcpX, SystemSignal.pX);
            dict.Add(Resource.CalcpH, SystemSignal.pH);
            dict.Add(Resource.CalcCharge, SystemSignal.CalculatedCharge);
            dict.Add(Resource.CalcTemperature, SystemSignal.Temperature);
            dict.Add(Resource.CalcTime, SystemSignal.Time);
            dict.Add(Resource.ScanNumber, SystemSignal.ScanNumber);
            dict.Add(Resource.CalcExternal1, SystemSignal.External1);
            dict.Add(Resource.CalcExternal2, SystemSignal.External2);
            dict.Add(Resource.CalcFraDCOffset1, SystemSignal.FraDCOffset1);
            dict.Add(Resource.CalcFraDCOffset2, SystemSignal.FraDCOffset2);
            return dict;
        }
    }
}
