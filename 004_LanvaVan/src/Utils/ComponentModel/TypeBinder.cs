/*
 * Looks up a type by full name, first in a given assembly and then breadth-first through the
 * assemblies it references, transitively. An ObjectIDGenerator records which loaded assemblies
 * this instance has already searched, and Reset starts a fresh record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using LanvaVan.Utils;

namespace LanvaVan.Utils.ComponentModel
{
  internal class TypeBinder
  {
    private ObjectIDGenerator _idGenerator = new ObjectIDGenerator();

    public void Reset()
    {
      _idGenerator = new ObjectIDGenerator();
    }

    public Type FindType(Assembly assembly, string typeName)
    {
      Type type = assembly.GetType(typeName);

      if (type == null)
      {
        var stack = new Queue<AssemblyName>(assembly.GetReferencedAssemblies());

        while (stack.Count > 0 && type == null)
        {
          try
          {
            Assembly subAssembly = Assembly.Load(stack.Dequeue());
            bool firsttime = false;
            // An assembly seen before, in this call or in an earlier call on the same instance, is
            // neither searched nor expanded, which also stops reference cycles.
            _idGenerator.GetId(subAssembly, out firsttime);
            if (firsttime)
            {
              type = subAssembly.GetType(typeName);
              foreach (var item in subAssembly.GetReferencedAssemblies())
              {
                stack.Enqueue(item);
              }
            }
          }
          catch (IOException ex)
          {
            // Load failures that raise IOException, such as a missing file, are logged and the
            // search moves on to the next name; null is returned if nothing matches.
            EcoTrace.TraceError(ex.ToString(), null, "FindType");
          }

        }
      }

      return type;
    }
  }
}
