/*
 * An attribute that holds one format string, set through its constructor and readable from outside
 * the class but not writable.
 */
namespace LanvaVan.Utils.ComponentModel
{
  using System;

  /// <summary>
  /// FormattedStringAttribute
  /// </summary>
  public class FormattedStringAttribute : Attribute
  {
    /// <summary>
    /// ctor
    /// </summary>
    public FormattedStringAttribute(string format)
    {
      Format = format;
    }

    /// <summary>Format</summary>
    public string Format { get; private set; }
  }
}
