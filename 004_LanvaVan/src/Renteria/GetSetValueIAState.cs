/*
 * Converts between an embedded integer value and the two-state AdcModeIA enum, plugging ConvertTo
 * and ConvertFrom into the generic GetSetValue base.
 */
using System;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// The GetSetValue for IA current state.
    /// </summary>
    [Serializable]
    public class GetSetValueIAState : GetSetValue<AdcModeIA>
    {
        public GetSetValueIAState(HObjectBase target, int valueId, string name, AdcModeIA value)
            :
            base(target, valueId, name)
        {
            this.Value = value;
        }

        protected override AdcModeIA ConvertTo(EmbValue e)
        {
            // Only 0 and 1 are recognised; any other integer, such as 5, reads as Stop, so a later
            // write-back sends 0 rather than the original number.
            switch (e.intVal)
            {
                case 0:
                    return AdcModeIA.Stop;
                case 1:
                    return AdcModeIA.Run;
                default:
                    return AdcModeIA.Stop;
            }
        }
        protected override EmbValue ConvertFrom(AdcModeIA value)
        {
            // Any enum value other than Stop and Run is sent as 0, matching the fallback on the
            // read side.
            switch (value)
            {
                case AdcModeIA.Stop:
                    return new EmbValue(0);
                case AdcModeIA.Run:
                    return new EmbValue(1);
                default:
                    return new EmbValue(0);
            }
        }
    }
}
