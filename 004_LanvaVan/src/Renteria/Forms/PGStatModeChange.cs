/*
 * Handler signature for PGStat mode changes, with the data in PGStatModeChangeEventArgs.
 */
namespace LanvaVan.Renteria.Forms
{
    
    public delegate void PGStatModeChangedEventHandler(object sender, PGStatModeChangeEventArgs e);
}
