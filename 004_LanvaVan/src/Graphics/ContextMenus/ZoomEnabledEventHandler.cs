/*
 * Declares the handler signature that receives ZoomEnabledEventArgs together with its sender.
 */
namespace LanvaVan.Graphics.ContextMenus
{
    public delegate void ZoomEnabledEventHandler(object sender, ZoomEnabledEventArgs e);
}
