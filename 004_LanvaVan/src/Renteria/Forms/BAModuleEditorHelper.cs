namespace LanvaVan.Renteria.Forms
{
    /// <summary>
    /// UITypeEditor for the embedded bipotentiostat array module; it is edited like any other
    /// embedded module.
    /// </summary>
    public class BAModuleEditorHelper : RenteriaModuleControlEditorHelper
    {
    }
}
