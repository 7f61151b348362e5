using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Property grid editor for a led radio button of a display: shows the button's own properties
	/// in a quick watch, where they are edited in place.
	/// </summary>
	public class LedRadioButtonEditor : QuickWatchEditor
	{
	}
}
