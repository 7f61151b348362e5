namespace LanvaVan.Graphics
{
    /// <summary>
    /// Used by IPeldaDor.Print to choose whether a dialog is shown.
    /// </summary>
    public enum PrintMethod { Direct, Dialog, PreviewDialog }
}
