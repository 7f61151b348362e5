/*
 * Serialization binder that rewrites stored type and assembly names through a map of text
 * fragments and then resolves the result with Type.GetType. Both names are printed to the console
 * before and after the rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvaVan.Utils.ComponentModel
{
  public sealed class UpgradeSerializationBinder2 : SerializationBinder
  {
    #region Konstruktoren

    public UpgradeSerializationBinder2(Dictionary<string, string> specialbinds)
    {
      _specialbinds = specialbinds ?? new Dictionary<string, string>();
    }

    #endregion

    #region Methods

    public override Type BindToType(string assemblyName, string typeName)
    {
      Console.WriteLine("Original {0} - {1}", assemblyName, typeName);

      foreach (var source in _specialbinds.Keys)
      {
        // Each occurrence of a key is replaced together with the text after it up to the next ']'
        // (or the end of the name). This covers a whole bracketed generic argument.
        int index = typeName.IndexOf(source, StringComparison.Ordinal);
        while (index >= 0)
        {

          // Example: with the key "Old.Foo" mapped to "New.Foo, NewAsm", the name
          // "List`1[[Old.Foo, OldAsm]]" becomes "List`1[[New.Foo, NewAsm]]".
          int end = typeName.IndexOfAny("]".ToCharArray(), index);
          if (end < 0)
          {
            end = typeName.Length;
          }
          typeName = typeName.Substring(0, index) + _specialbinds[source] + typeName.Substring(end);
          // The search resumes after the inserted text, so a replacement that itself contains the
          // key is not rewritten again.
          index = typeName.IndexOf(source, index + _specialbinds[source].Length, StringComparison.Ordinal);
        }

        // Any assembly name that contains the key is replaced whole by the mapped value, not only
        // the matching part.
        if (assemblyName.Contains(source))
        {
          assemblyName = _specialbinds[source];
        }
      }
      Console.WriteLine("Changed  {0} - {1}", assemblyName, typeName);

      // Type.GetType returns null rather than throwing when the combined name cannot be resolved.
      return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
    }

    #endregion

    #region Member

    private readonly Dictionary<string, string> _specialbinds;
    #endregion



  }
}
