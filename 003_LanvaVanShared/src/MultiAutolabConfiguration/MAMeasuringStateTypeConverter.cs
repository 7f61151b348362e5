/*
 * Supplies the EnumTypeConverter base with localized display strings for each of the six
 * MAMeasuringState values, so states show as translated text and that text converts back to the
 * value.
 */
using System.Collections.Generic;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    public class MAMeasuringStateTypeConverter : EnumTypeConverter<MAMeasuringState>
    {
        /// <summary>
        /// Built on every call, so the current resource strings are used; two states with the same
        /// translation would make the initializer throw.
        /// </summary>
        protected override Dictionary<string, MAMeasuringState> GetDictionary()
        {
            return new Dictionary<string, MAMeasuringState>()
            {
                {Resources.MAMeasuringState_Idle, MAMeasuringState.Idle},
                {Resources.MAMeasuringState_Preparing, MAMeasuringState.Preparing},
                {Resources.MAMeasuringState_Waiting, MAMeasuringState.Waiting},
                {Resources.MAMeasuringState_Measuring, MAMeasuringState.Measuring},
                {Resources.MAMeasuringState_Paused, MAMeasuringState.Paused},
                {Resources.MAMeasuringState_Finishing, MAMeasuringState.Finishing}
            };
        }
    }
}
