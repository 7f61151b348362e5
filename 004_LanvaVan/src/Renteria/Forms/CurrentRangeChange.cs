/*
 * Handler signature for current range changes, with the data in CurrentRangeChangeEventArgs.
 */
namespace LanvaVan.Renteria.Forms
{    
    public delegate void CurrentRangeChangedEventHandler(object sender, CurrentRangeChangeEventArgs e);
}
