/*
 * Declares a plot-side provider that accepts requests for points, ranges and several kinds of
 * lines, edits a position with snapping and x-limits within a dataset, and reports new plot
 * positions and value changes.
 */
using System.Windows.Forms;
using LanvaVan.Maths;
#pragma warning disable 1591

namespace LanvaVan.Utils.Sequencer.Editing
{
	public interface IAnalysisValueProvider
	{
		void RequestPoint();
		void RequestRange();
		void RequestDataLine();
		void RequestFreeLine();
		void RequestMultiLine();
		void ResetRequests();
		void EditValue(XYPosition pos, bool snapToDataPoints, int datasetIndex, double minimumX, double maximumX, Direction direction);
		void CancelEditValue();
		event ValueChangeEventHandler<XYPosition> NewPositionOnPlot;
		void SetContextMenu(ContextMenuStrip menu);
		event ValueChangeEventHandler ValueChangedEvent;
	}
}
#pragma warning restore 1591
