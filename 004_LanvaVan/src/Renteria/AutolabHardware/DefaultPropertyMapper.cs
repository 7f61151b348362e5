/*
 * Gives modules an editor grid bound straight to their raw module properties object, rather than
 * to the mapper itself as the base GetEditor does.
 */
using System.Windows.Forms;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    class DefaultPropertyMapper : PropertyMapper
    {
        public DefaultPropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        public override System.Windows.Forms.Control GetEditor()
        {
            return new PropertyGrid() { SelectedObject = this.RenteriaModuleProperties};
        }
    } 
}
