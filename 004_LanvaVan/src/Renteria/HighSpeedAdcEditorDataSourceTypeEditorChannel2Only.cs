/*
 * Editor variant that disables channel 1 before the base hook runs, leaving only channel 2
 * editable.
 */
namespace LanvaVan.Renteria
{
    internal class HighSpeedAdcEditorDataSourceTypeEditorChannel2Only : HighSpeedAdcEditorDataSourceTypeEditor
    {
        protected override void DisableChannels(HighSpeedAdcSettingsEditor frm)
        {
            frm.Channel1Enable = false;
            base.DisableChannels(frm);
        }
    }
}
