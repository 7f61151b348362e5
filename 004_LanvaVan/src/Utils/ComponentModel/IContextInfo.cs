/*
 * Declares a single method that hands out an untyped context object.
 */
namespace LanvaVan.Utils.ComponentModel
{
  public interface IContextInfo
  {
    object GetContextInfoObject();
  }
}
