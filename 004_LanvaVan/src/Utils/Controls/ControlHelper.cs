using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	public class ControlHelper
	{
		/// <summary>
		/// Hilffesu00dfmethode. Gibt true zurueck, wenn eines der Eltern-Controls
		/// im Designer-Modus ist.
		/// </summary>
		/// <param name="control">das zu pru00fcfende Control</param>
		public static bool AnyDesignMode(Control control)
		{
			// A nested control's own DesignMode stays false in the designer; a sited ancestor
			// reveals it.
			for(Control c = control; c != null; c = c.Parent)
			{
				if(c.Site != null)
					if(c.Site.DesignMode == true)
						return true;
			}
			return false;
		}
	}
}
