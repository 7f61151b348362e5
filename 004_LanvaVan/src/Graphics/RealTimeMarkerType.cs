namespace LanvaVan.Graphics
{
    /// <summary>
    /// Value 3 is the cross and the tag shown together.
    /// </summary>
    public enum RealTimeMarkerType
    {
        Plus = 0,
        PositioningCross = 1,
        PositioningTag = 2,
        PositioningCrossAndTag = 3,
        // No marker: the plots' marker switches draw nothing for it.
        None = 4
    }
}
