namespace LanvaVan.Shared.Database
{
    /// <summary>
    /// Handles a change (a new or a deleted item) in the folder a LocationManager watches.
    /// </summary>
    public delegate void LocationEventHandler<T>(object sender, LocationEventArgs<T> e);
}
