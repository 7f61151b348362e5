using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace LanvaVan.Properties
{
    /// <summary>
    /// The texts and images of the program: texts come from the embedded Resource.resx, images
    /// are made in code.
    /// </summary>
    internal partial class Resource
    {
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Gets the resource manager over the embedded Resource.resx, found by the end of its
        /// manifest name.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    Assembly assembly = typeof(Resource).Assembly;
                    string name = assembly.GetManifestResourceNames()
                        .FirstOrDefault(n => n.EndsWith("Properties.Resource.resources"));
                    string baseName = name == null ? "LanvaVan.Properties.Resource" : name.Substring(0, name.Length - ".resources".Length);
                    _resourceManager = new ResourceManager(baseName, assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Gets or sets the culture the texts are looked up for (null: the current UI culture).
        /// </summary>
        internal static CultureInfo Culture { get; set; }
    }
}
