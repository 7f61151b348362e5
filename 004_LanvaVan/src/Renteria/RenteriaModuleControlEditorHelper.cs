namespace LanvaVan.Renteria
{
  /// <summary>
  /// UITypeEditor for an object of the embedded controller: opens its values in a dialog, where
  /// each change is written to the embedded object at once.
  /// </summary>
  public class RenteriaModuleControlEditorHelper : DialogEditorHelper<object>
  {
  }
}
