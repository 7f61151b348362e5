using LanvaVan.Renteria;

namespace Tests.Shared
{
    /// <summary>
    /// What the program sets up before its procedure screens run, once for all tests here: the
    /// view data the SDK ships (as its Procedure loads it) and the default setup's instrument,
    /// with no device behind it.
    /// </summary>
    internal static class SharedSetup
    {
        static SharedSetup()
        {
            _ = LanvaVan.Renteria.Sdk.ViewDataLoader.Instance;
            if (TheRenteria.DefaultInstance.GetInstrument() == null)
                TheRenteria.DefaultInstance.RegisterInstrument(RenteriaFactory.CreateInstrument());
        }

        public static void Ensure() { }
    }
}
