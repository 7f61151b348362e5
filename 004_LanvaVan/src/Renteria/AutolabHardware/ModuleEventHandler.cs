/*
 * Handler signature for module events, which carry a ModuleEventArgs.
 */
namespace LanvaVan.Renteria.AutolabHardware
{    
    public delegate void ModuleEventHandler(object sender, ModuleEventArgs args);
   
}
