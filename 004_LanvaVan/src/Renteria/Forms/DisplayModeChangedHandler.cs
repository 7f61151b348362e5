/*
 * Handler for display mode changes. It passes only the sender and no event data.
 */
namespace LanvaVan.Renteria.Forms
{
    public delegate void DisplayModeChangedHandler(object sender);
}
