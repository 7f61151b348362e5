/*
 * Configures a high-speed level collection on the embedded side. The FunctionCallLayer-only
 * constructor creates the object through the ADK function group. The internal setters then link it
 * to other embedded objects by writing their handles into value slots 60, 61 and 62. Linking is by
 * handle only, so each referenced object is expected to exist already.
 */
using LanvaVan.Utils;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Levels
{
    public class EHighSpeedLevelsContainer : ELevelsContainer
    {
        private const int ValueIndex_HighSpeedAdc = 60;
        private const int ValueIndex_HighSpeedAdcSettings = 61;
        private const int ValueIndex_GetCurrentrange = 62;

        public EHighSpeedLevelsContainer(int handle, FunctionCallLayer fcl) : base(handle, fcl)
        {
        }

        public EHighSpeedLevelsContainer(FunctionCallLayer fcl)
            : this(0,fcl)
        {
            // Replaces the handle 0 that the chained constructor stored with the handle of the
            // newly created collection.
            _handle = CreateEmbeddedObject(FGH.ADK.GroupId, FGH.ADK.FunctionId.CreateHighSpeedLevelCollectionShortSetpoint);
        }
        
        internal void SetHighSpeedAdc(HAdc750 highSpeedAdc)
        {
            SetValue(ValueIndex_HighSpeedAdc, new EmbValue(highSpeedAdc.Handle));
        }

        internal void SetHighSpeedAdcSettings(HighSpeedAdcSettings highSpeedAdcSettings)
        {
            SetValue(ValueIndex_HighSpeedAdcSettings, new EmbValue(highSpeedAdcSettings.Handle));
        }

        internal void SetGetCurrentrange(GetSetValue<CurrentRange> getCurrentrange)
        {
            SetGetCurrentrange(getCurrentrange.Handle);
        }

        internal void SetGetCurrentrange(int handle)
        {
            SetValue(ValueIndex_GetCurrentrange, new EmbValue(handle));
        }

        public override string ToString()
        {
            return ("EHighSpeedLevelsContainer");
        }
    }
}
