/*
 * Handler signature for bandwidth changes, with the data in BandWidthChangeEventArgs.
 */
namespace LanvaVan.Renteria.Forms
{
    public delegate void BandWidthChangedEventHandler(object sender, BandWidthChangeEventArgs e);
}
