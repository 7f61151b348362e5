/*
 * Handler signature for on/off changes, with the data in OnOffChangeEventArgs.
 */
namespace LanvaVan.Renteria
{

    public delegate void OnOffChangeEventHandler(object sender, OnOffChangeEventArgs e);

}
