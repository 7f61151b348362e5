using System.Reflection;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Used to load the viewdata which is needed for pretty view in the procedure editor.
    /// </summary>
    public sealed class ViewDataLoader
    {

        /// <summary>
        /// The private constructor and the static instance make this a singleton; construction runs
        /// once per AppDomain.
        /// </summary>
        private ViewDataLoader()
        {
            InitializeViewData();
        }

        private static void InitializeViewData()
        {
            ViewDataElementHelper.Instance.Assembly = Assembly.GetAssembly(typeof(ViewDataLoader));
            // Names of embedded resources in this assembly; they must match the resource names
            // exactly.
            ViewDataElementHelper.Instance.FileName = "LanvaVan.Renteria.Sdk.Misc.ViewDataElement.xml";
            ViewDataElementHelper.Instance.FileNameGroup = "LanvaVan.Renteria.Sdk.Misc.ViewDataGroup.xml";
        }

        private static readonly ViewDataLoader instance = new ViewDataLoader();

        public static ViewDataLoader Instance
        {
            get { return instance; }
        }

    }



}
