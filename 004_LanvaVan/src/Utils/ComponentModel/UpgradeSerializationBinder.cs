/*
 * Serialization binder that resolves stored type names against a target assembly and its
 * references, after renaming them through a name-to-name map. For a generic type, each type
 * argument is renamed and resolved the same way, and then the generic definition is resolved and
 * closed over those arguments. Each lookup uses a new TypeBinder, so searches share no visited
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaVan.Utils.ComponentModel
{
  public sealed class UpgradeSerializationBinder : SerializationBinder
  {
    #region Konstruktoren

    public UpgradeSerializationBinder(Assembly targetAssembly, Dictionary<string, string> specialbinds)
    {
      _target = targetAssembly;
      _specialbinds = specialbinds ?? new Dictionary<string, string>();
    }

    #endregion

    #region Methods

    public override Type BindToType(string assemblyName, string typeName)
    {
      // Only an exact match on the full type name is renamed; assemblyName itself is used only in
      // the error message.
      if (_specialbinds.ContainsKey(typeName))
      {
        typeName = _specialbinds[typeName];
      }
      Type resolvedType = new TypeBinder().FindType(_target, typeName);

      #region Umwanndlung generischer Typen

      if (resolvedType == null)
      {
        throw new Exception(string.Format("Unable to convert type {0} [{1}]", typeName, assemblyName));
      }

      if (resolvedType.IsGenericType)
      {
        List<Type> genericparameter = new List<Type>();
        foreach (Type variableParameterType in resolvedType.GetGenericArguments())
        {
          string genericTypename = variableParameterType.FullName;

          if (_specialbinds.ContainsKey(genericTypename))
          {
            genericTypename = _specialbinds[genericTypename];
          }
          Type genericTypeInfo = new TypeBinder().FindType(_target, genericTypename);

          genericparameter.Add(genericTypeInfo);
        }
        Type genericTypeDefinition = resolvedType.GetGenericTypeDefinition();
        // The open definition is resolved by its name and closed with the resolved arguments in
        // their original order.
        resolvedType = new TypeBinder().FindType(_target, genericTypeDefinition.FullName).MakeGenericType(genericparameter.ToArray()); //generischen Typ zusammenbauen
      }

      #endregion

      return resolvedType;
    }

    #endregion  

    #region Member

    private readonly Assembly _target;
    private readonly Dictionary<string, string> _specialbinds;
    #endregion



  }
}
