/*
 * Event numbers read by PlGetEventValue and awaited by PlWaitForEvent.
 */
namespace LanvaVan.Renteria.Apk
{
    public enum plEvents
    {
        FinishEvent=0,
        MiscEvent=1
    }
}
