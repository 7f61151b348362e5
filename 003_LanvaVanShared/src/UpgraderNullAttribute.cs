using System;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Marks a field that files written before the given version don't hold; after loading such a
    /// file the field is null and is filled in by the loading code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class UpgraderNullAttribute : Attribute
    {
        public UpgraderNullAttribute(string version)
        {
            Version = new Version(version);
        }

        /// <summary>
        /// The first version whose files hold the field.
        /// </summary>
        public Version Version { get; private set; }
    }
}
