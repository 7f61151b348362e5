namespace LanvaVan.Renteria
{
    
    /// <summary>
    /// Handler signature for sequence monitor updates, carrying SequenceMonitorEventArgs.
    /// </summary>
    public delegate void SequenceMonitorEventHandler(object sender, SequenceMonitorEventArgs e);
}
