/*
 * Handler signature carrying KeyValueEventArgs together with the sender of the event.
 */
namespace LanvaVan.Utils
{
    public delegate void KeyValueEventHandler(object sender, KeyValueEventArgs e);
}
