namespace LanvaVan.Renteria
{
  /// <summary>
  /// Represents a wrapper for a null object.
  /// </summary>
  public class ENullObject : EObjectBase
  {
    /// <summary>
    /// A null wrapper owns no device object or call layer, so there is nothing to release.
    /// </summary>
    protected override void OnFinalRelease(bool disposing)
    {
    }
  }
} 
