/*
 * Declares an editor that builds a Windows Forms control around an analysis value provider, raises
 * value-change events, and has initialize and de-initialize hooks.
 */
using System.Windows.Forms;
#pragma warning disable 1591

namespace LanvaVan.Utils.Sequencer.Editing
{
	public interface IAnalysisEditor
	{
		Control GetControl(IAnalysisValueProvider valueProvider);
		event ValueChangeEventHandler ValueChangedEvent;
		void ValueChanged(ValueChangeEventArgs args);
		void Initialize();
		void DeInitialize();
	}
}
