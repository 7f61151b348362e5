/*
 * Supplies the base converter with a text-to-bool table of the localized yes and no strings, so
 * booleans display and parse as those words and editors offer exactly those two choices.
 */
namespace LanvaVan.Utils
{
  using System.Collections.Generic;
  using System.Linq;
  using LanvaVan.Properties;

  /// <summary>
  /// Converts boolean values to and from their localized yes/no text.
  /// </summary>
  public class BooleanTypeConverter : EnumTypeConverter<bool>
  {
    /// <summary>
    /// Gets the dictionary that defines the conversion of string to boolean.
    /// </summary>
    /// <returns>The dictionary that defines the conversion of string to boolean.</returns>
    protected override Dictionary<string, bool> GetDictionary()
    {
      Dictionary<string, bool> retVal = base.GetDictionary();
      // Dictionary.Add throws if both resource strings are equal, since the keys must be unique.
      retVal.Add(Resource.Yes, true);
      retVal.Add(Resource.No, false);
      return retVal;
    }
  }
}
