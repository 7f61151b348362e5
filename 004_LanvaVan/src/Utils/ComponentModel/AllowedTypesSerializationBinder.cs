using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Lets a formatter read only the types of the given assemblies and the given other types
    /// ("assembly:type", e.g. "mscorlib:System.Version"), each generic argument checked the same
    /// way. Any other type stops the read with a SerializationException before it is created; a
    /// type let through is bound by the formatter as without a binder.
    /// </summary>
    public sealed class AllowedTypesSerializationBinder : SerializationBinder
    {
        public AllowedTypesSerializationBinder(IEnumerable<string> assemblies, IEnumerable<string> types)
        {
            _assemblies = new HashSet<string>(assemblies);
            _types = new HashSet<string>(types);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!IsAllowed(assemblyName, typeName))
            {
                throw new SerializationException(string.Format("The type {0} [{1}] is not expected in this file.", typeName, assemblyName));
            }
            return null;
        }

        private bool IsAllowed(string assemblyName, string typeName)
        {
            int bracket = typeName.IndexOf('[');
            string assembly = new AssemblyName(assemblyName.Trim()).Name;
            if (!_assemblies.Contains(assembly) && !_types.Contains(assembly + ":" + (bracket < 0 ? typeName : typeName.Substring(0, bracket))))
            {
                return false;
            }

            // Generic arguments are "[[type, assembly],[type, assembly]]"; an array's "[]" or "[,]" holds none.
            int depth = 0;
            int start = 0;
            for (int i = bracket; i >= 0 && i < typeName.Length; i++)
            {
                if (typeName[i] == '[' && ++depth == 2)
                {
                    start = i + 1;
                }
                else if (typeName[i] == ']' && depth-- == 2)
                {
                    string argument = typeName.Substring(start, i - start);
                    int comma = argument.IndexOf(',', argument.LastIndexOf(']') + 1);
                    if (comma < 0 || !IsAllowed(argument.Substring(comma + 1), argument.Substring(0, comma)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private readonly HashSet<string> _assemblies;
        private readonly HashSet<string> _types;
    }
}
