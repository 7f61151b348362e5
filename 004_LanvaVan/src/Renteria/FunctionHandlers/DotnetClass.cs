using System;
using System.ComponentModel;
using System.Reflection;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Base of the .NET commands: names a class by its assembly file and full class name, and
    /// reports that type to the commands linked to it, so they can list its members before anything
    /// has run.
    /// </summary>
    [Serializable]
    public abstract class DotnetClass : FHHold
    {
        private string _assemblyFile;
        private string _className;

        [Category("1. Setup")]
        public string AssemblyFile
        {
            get { return _assemblyFile; }
            set { _assemblyFile = value; }
        }

        [Category("1. Setup")]
        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return false; }
        }

        /// <summary>
        /// The assembly loaded from AssemblyFile; null while no file is given.
        /// </summary>
        internal virtual Assembly GetAssembly()
        {
            if (string.IsNullOrWhiteSpace(AssemblyFile)) return null;
            return Assembly.LoadFrom(AssemblyFile);
        }

        /// <summary>
        /// The class named by ClassName in the assembly; null means the type is unknown.
        /// </summary>
        internal virtual Type GetTypeOfClass()
        {
            Assembly assembly = GetAssembly();
            if (assembly == null || string.IsNullOrWhiteSpace(ClassName)) return null;
            return assembly.GetType(ClassName);
        }

        /// <summary>
        /// The type of the value behind one of this command's parameters, asked by the commands
        /// linked to it. Every parameter carries the class here; derived commands answer per name.
        /// </summary>
        internal virtual Type GetTypeOfClass(ICommandParameter cp)
        {
            return GetTypeOfClass();
        }

        /// <summary>
        /// True for a type from outside the .NET framework (not in the global assembly cache), whose
        /// constructors are not run just to make a placeholder value.
        /// </summary>
        protected static bool IsExternalType(Type type)
        {
            return !type.Assembly.GlobalAssemblyCache;
        }
    }
}
