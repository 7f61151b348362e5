/*
 * Declares objects that can supply their own analysis editor.
 */
#pragma warning disable 1591

namespace LanvaVan.Utils.Sequencer.Editing
{
	public interface IEditable
	{
		IAnalysisEditor GetAnalysisEditor();
	}
}
#pragma warning restore 1591
