using System.Windows.Forms;

namespace LanvaVan.Renteria.AutolabHardware
{
    /// <summary>
    /// Fallback editor showing the raw module properties object instead of a typed mapper.
    /// </summary>
    class DefaultPropertyMapper : PropertyMapper
    {
        public DefaultPropertyMapper(AutolabModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        /// <summary>
        /// Skips the categorized sort the base editor uses.
        /// </summary>
        public override System.Windows.Forms.Control GetEditor()
        {
            return new PropertyGrid() { SelectedObject = this.AutolabModuleProperties};
        }
    } 
}
