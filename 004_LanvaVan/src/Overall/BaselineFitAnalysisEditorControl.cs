/*
 * Lets the user pick, remove and drag baseline points on a plot, and keeps a
 * BaselineFitBaseCommand's point list, its per-point selection style map and its X/Y parameters in
 * step. Points arrive through ValueChanged and are appended to the list. The right-click menu
 * built by GetContextMenu finds the clicked point by its arrow's target coordinates and either
 * removes it or starts a move. A move subscribes to the value provider's NewPositionOnPlot and
 * replaces the point each time a new position comes in; it ends only through ResetMove, which
 * unsubscribes and clears MovingPoint and the moving flag. Each change ends by raising
 * OnValueChangedEvent so listeners pick up the command's new state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Graphics.ContextMenus;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Maths.CurveFitting;
using LanvaVan.NPlot;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Maths;

namespace LanvaVan.Overall
{
    public class BaselineFitAnalysisEditorControl : AnalysisEditorUserControl
    {
        private readonly System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Set while a move is under way, so a second Move click is ignored instead of attaching
        /// the position handler twice; only ResetMove clears it.
        /// </summary>
        private bool _movingInProgress;

        /// <summary>
        /// Makes the null-valued change event in Initialize fire on the first call only.
        /// </summary>
        private bool _once = true;
        protected BaselineFitAnalysisEditorControl() {
            InitializeComponent();
        }

        public BaselineFitAnalysisEditorControl(IExecCommand command): base(command) { }
        #region Component Designer generated code
        private void InitializeComponent()
        {
        }
        #endregion
        protected override void Dispose(
          bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Yields null when Command is some other type, and the members below use it without a
        /// check.
        /// </summary>
        protected BaselineFitBaseCommand BaselineFitBaseCommand
        {
            get { return Command as BaselineFitBaseCommand; }
        }

        /// <summary>
        /// An XYPosition[] value adds points; any other value, null included, goes to Initialize,
        /// which asks the plot for a point again.
        /// </summary>
        public override void ValueChanged(ValueChangeEventArgs args)
        {
            if (args.Value != null && args.Value is XYPosition[])
            {
                // AddRange keeps duplicates in the list, while the map below keeps, for each
                // distinct point, the style it had when first added.
                BaselineFitBaseCommand.SelectedPoints.AddRange((XYPosition[])args.Value);
                // The command runs on its selections and reads the points back from its "X n"/"Y n"
                // parameters, so both follow each change of the points.
                foreach (XYPosition point in (XYPosition[])args.Value)
                {
                    if (!BaselineFitBaseCommand.PointSelections.ContainsKey(point))
                        BaselineFitBaseCommand.PointSelections.Add(point, BaselineFitBaseCommand.PointSelectionStyle);
                }
                BaselineFitBaseCommand.UpdateXandYCommandParameters(BaselineFitBaseCommand.SelectedPoints);

                // The event carries the whole accumulated list, not just the points added by this
                // call.
                OnValueChangedEvent(new ValueChangeEventArgs(BaselineFitBaseCommand.SelectedPoints), true);
            }
            else
            {
                Initialize();
            }
        }

        #region Overrides

        public override void Initialize()
        {
            if (ValueProvider != null)
            {
                ValueProvider.RequestPoint();
                ValueProvider.SetContextMenu(GetContextMenu());

            }

            // Later calls still request a point and rebuild the menu but raise no event.
            if (_once) { _once = false; OnValueChangedEvent(new ValueChangeEventArgs(null), true); }

        }
        #endregion Overrides

        #region Events

        /// <summary>
        /// Both collections are emptied before the parameters are rebuilt, so the command is left
        /// with no points; then the command is reset and the plot is asked for a fresh first point.
        /// </summary>
        protected void ResetClicked()
        {

                BaselineFitBaseCommand.SelectedPoints.Clear();
                BaselineFitBaseCommand.PointSelections.Clear();
                BaselineFitBaseCommand.UpdateXandYCommandParameters(BaselineFitBaseCommand.SelectedPoints);
                BaselineFitBaseCommand.Reset();

                if (ValueProvider != null)
                {
                    ValueProvider.RequestPoint();
                }

                OnValueChangedEvent(new ValueChangeEventArgs(null), true);

        }

        #endregion Events

        #region Helpers

        private bool MovingInProgress
        {
            get { return _movingInProgress; }
            set { _movingInProgress = value; }
        }

        // New routine for Point right click
        private ContextMenuStrip GetContextMenu()
        {
            ContextMenuStrip menu = new NPlotContextMenuStripObject();
            ImageList imageList = AnalysisEditorUserControl.AddIconImageList();

            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resource.SelectionPoint);

            // The first entry is a disabled caption, set apart from the two actions by the
            // separator.
            item.Enabled = false;

            menu.Items.Add(item);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem(Properties.Resource.MoveSelectionPoint, null, PeldaDor_OnMenuItemMoveClick));
            // The Remove item shows the first image of the icon list.
            menu.Items.Add(new ToolStripMenuItem(Properties.Resource.Remove,
                                                    imageList.Images[0],
                                                    PeldaDor_PointRemoveClick));

            return menu;
        }

        private void PeldaDor_PointRemoveClick(object sender, EventArgs e)
        {

            // The menu's Drawable is the plotted arrow that was right-clicked; its To end holds
            // the coordinates used to look the point up.
            var chosenMenu = (sender as ToolStripMenuItem).Owner as NPlotContextMenuStripObject;
            var chosenPoint = chosenMenu.Drawable as ArrowTextItem;

            XYPosition movingPoint = BaselineFitBaseCommand.FindPoint(chosenPoint.To.X, chosenPoint.To.Y);

            // A NaN result means no selected point matches those coordinates, so nothing is
            // removed.
            if (XYPosition.IsNaN(movingPoint))
            { return; }

            // The point leaves both collections so that the list and the style map stay keyed by
            // the same points.
            BaselineFitBaseCommand.SelectedPoints.Remove(movingPoint);
            BaselineFitBaseCommand.PointSelections.Remove(movingPoint);
            BaselineFitBaseCommand.UpdateXandYCommandParameters(BaselineFitBaseCommand.SelectedPoints);


            OnValueChangedEvent(new ValueChangeEventArgs(null), true);
        }

        private void PeldaDor_OnMenuItemMoveClick(object sender, EventArgs e)
        {
            if (MovingInProgress)
            { return; }

            MovingInProgress = true;

            var chosenMenu = (sender as ToolStripMenuItem).Owner as NPlotContextMenuStripObject;
            var chosenPoint = chosenMenu.Drawable as ArrowTextItem;

            // If no point matches, ResetMove clears the flag again so later moves are not locked
            // out.
            BaselineFitBaseCommand.MovingPoint = BaselineFitBaseCommand.FindPoint(chosenPoint.To.X, chosenPoint.To.Y);
            if (XYPosition.IsNaN(BaselineFitBaseCommand.MovingPoint))
            {
                ResetMove();
                return;
            }

            // Raised once MovingPoint is set and before editing starts.
            OnValueChangedEvent(new ValueChangeEventArgs(null), true);


            // Editing starts from the position stored in the command's result for this point, not
            // from the arrow's coordinates.
            XYPosition pos = BaselineFitBaseCommand.ResultPoints[BaselineFitBaseCommand.MovingPoint].Point.XYPosition;
            // Only points whose style is SnapToDataset are edited with snapping on.
            bool snap = BaselineFitBaseCommand.PointSelections[BaselineFitBaseCommand.MovingPoint] == PointSelection.SnapToDataset;

            // The handler stays attached for the whole move, so every new position from the plot
            // passes through it until ResetMove detaches it.
            ValueProvider.NewPositionOnPlot += ValueProvider_NewPositionOnPlot;
            ValueProvider.EditValue(pos, snap, 0, double.NaN, double.NaN, Direction.Forward);
        }

        private void ValueProvider_NewPositionOnPlot(object sender, ValueChangeEventArgs<XYPosition> e)
        {
            // Escape was pressed. Reset to original position
            if (XYPosition.IsNaN(e.Value))
            {
                ResetMove();

                return;
            }
            // The new position goes in at the old point's index, so the order of the points is
            // kept: moving the second of three points leaves it second.
            int index = BaselineFitBaseCommand.SelectedPoints.IndexOf(BaselineFitBaseCommand.MovingPoint);

            BaselineFitBaseCommand.SelectedPoints.Remove(BaselineFitBaseCommand.MovingPoint);
            BaselineFitBaseCommand.SelectedPoints.Insert(index, e.Value);

            // Change pointSelection!!
            var currentSelectionPoint = BaselineFitBaseCommand.PointSelections[BaselineFitBaseCommand.MovingPoint];
            // The style entry is rekeyed from the old position to the new one and keeps the same
            // style.
            BaselineFitBaseCommand.PointSelections.Remove(BaselineFitBaseCommand.MovingPoint);
            BaselineFitBaseCommand.PointSelections.Add(e.Value, currentSelectionPoint);
            BaselineFitBaseCommand.UpdateXandYCommandParameters(BaselineFitBaseCommand.SelectedPoints);


            // MovingPoint follows the latest position so the next position event finds the point
            // in both collections.
            BaselineFitBaseCommand.MovingPoint = e.Value;


            OnValueChangedEvent(new ValueChangeEventArgs(null), true);
        }

        /// <summary>
        /// Ends a move; called when the clicked point is not found and when the plot reports a NaN
        /// position.
        /// </summary>
        private void ResetMove()
        {
            // Detaching first means no further positions reach the handler once the move is over.
            ValueProvider.NewPositionOnPlot -= ValueProvider_NewPositionOnPlot;
            BaselineFitBaseCommand.MovingPoint = XYPosition.NaN;
            MovingInProgress = false;
            OnValueChangedEvent(new ValueChangeEventArgs(null), true);
        }
        #endregion Helpers
    }
}
