using System;
using System.Reflection;

namespace LanvaVan.Utils.General
{
    /// <summary>
    /// Finds a type by its full name among the loaded assemblies, for types stored by name
    /// (registered modules, surrogates, saved commands).
    /// </summary>
    public static class TypeFinder
    {
        /// <summary>
        /// The type of that full name; null when no loaded assembly holds it.
        /// </summary>
        public static Type Find(string fullName)
        {
            Type type = Type.GetType(fullName);
            if (type != null)
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// As Find(fullName), looking in the given assembly first.
        /// </summary>
        public static Type Find(Assembly assembly, string fullName)
        {
            return assembly.GetType(fullName) ?? Find(fullName);
        }
    }
}
