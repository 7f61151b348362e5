using LanvaVan.Renteria;

namespace Tests.Shared
{
    /// <summary>
    /// What the program sets up before its procedure screens run: the view data the SDK ships (as
    /// its Procedure loads it) and the default setup's instrument, with no device behind it. The
    /// tests that use the default instance share one collection, since the SDK's tests set it too.
    /// </summary>
    internal static class SharedSetup
    {
        public const string Collection = "TheRenteria.DefaultInstance";

        static SharedSetup() => _ = LanvaVan.Renteria.Sdk.ViewDataLoader.Instance;

        public static void Ensure()
        {
            if (TheRenteria.DefaultInstance.GetInstrument() == null)
            {
                // A fresh instance, as at a program start: the surrogate modules an earlier test left
                // in an instance without instrument would take the roles of the setup's modules.
                TheRenteria.DefaultInstance = null;
                TheRenteria.DefaultInstance.RegisterInstrument(RenteriaFactory.CreateInstrument());
            }
        }
    }
}
