using LanvaVan.Shared.ProcedureEditor;

namespace Tests.Commands
{
    /// <summary>Builds a command as the procedure editor does: from the command catalogue, with its view data.</summary>
    internal static class Catalogue
    {
        public static T Create<T>(string key) where T : class
        {
            // The catalogue reads the view data the SDK's loader points the helper at.
            _ = LanvaVan.Renteria.Sdk.ViewDataLoader.Instance;
            return (T)DefaultCommandFactory.DefaultFromFactory(key);
        }
    }
}
