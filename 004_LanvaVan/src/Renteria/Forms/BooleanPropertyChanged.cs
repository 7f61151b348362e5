/*
 * Handler signature for boolean property changes, with the data in BooleanEventArgs.
 */
namespace LanvaVan.Renteria.Forms
{    
    public delegate void BooleanPropertyChangedEventHandler(object sender, BooleanEventArgs e);
}
