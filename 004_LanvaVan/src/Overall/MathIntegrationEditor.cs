/*
 * Lets the user pick two points on a curve for a MathIntegration command. Each picked position is
 * snapped to the nearest input coordinate and stored as SelectedPoint1, then as SelectedPoint2.
 * Initialize attaches a right-click menu and the NewPositionOnPlot handler, and it requests points
 * until both are set; DeInitialize detaches the handler. Moving a point relabels it with its
 * coordinates, records in _editingPoint1 which of the two is being edited, and starts editing in
 * the direction the X data run at that point. NewPositionOnPlot then writes each new position
 * back, or restores the point's plain look when the position is NaN. The Reset button clears both
 * points and starts picking again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Graphics.ContextMenus;

namespace LanvaVan.Overall
{
    public class MathIntegrationEditor : AnalysisEditorUserControl
    {
        private System.ComponentModel.IContainer components;
        private Button resetButton;

        #region Constructor

        public MathIntegrationEditor(MathIntegration command) : base(command)
        {
            InitializeComponent();
        }

        #endregion Constructor

        /// <summary>
        /// A direct cast, so a Command of any other type throws InvalidCastException here.
        /// </summary>
        private MathIntegration MathIntegrationCommand
        {
            get { return (MathIntegration)Command; }
        }

        #region Overrides

        public override void Initialize()
        {
            if (ValueProvider != null)
            {
                NPlotContextMenuStripObject menu = new NPlotContextMenuStripObject();

                menu.Items.Add(Properties.Resource.SelectionPoint).Enabled = false;
                menu.Items.Add(new ToolStripSeparator());
                // The menu offers one action, Move, under a disabled caption.
                menu.Items.Add(Properties.Resource.MoveSelectionPoint, null, MoveSelectionPoint_Click);

                ValueProvider.SetContextMenu(menu);

                OnValueChangedEvent(new ValueChangeEventArgs(null), false);
                // Attached here and detached in DeInitialize, so the two calls have to come in
                // pairs for the handler to be attached only once.
                ValueProvider.NewPositionOnPlot += ValueProvider_NewPositionOnPlot;

                // Only start if there are no selected points yet.
                if (MathIntegrationCommand.SelectedPoint1 == null || MathIntegrationCommand.SelectedPoint2 == null)
                {
                    ValueProvider.RequestPoint();
                }
            }

            base.Initialize();
        }

        public override void DeInitialize()
        {
            if (ValueProvider != null)
            {
                ValueProvider.NewPositionOnPlot -= ValueProvider_NewPositionOnPlot;
            }

            base.DeInitialize();
        }

        public override void ValueChanged(ValueChangeEventArgs args)
        {
            // Only the first position of the array is used; a null or empty array changes nothing
            // and raises no event.
            XYPosition[] newPoints = args.Value as XYPosition[];

            if (newPoints != null && newPoints.Length > 0)
            {
                // The picked position is replaced by the nearest point of the command's input
                // data, so stored points always lie on the dataset.
                XYPosition position = Trigonometry.FindClosestCoordinates(MathIntegrationCommand.InputX, MathIntegrationCommand.InputY, newPoints[0]);
                // Points above zero get ArrowDownText and the rest get ArrowUpText.
                PointAppearance appearance = position.Y > 0 ? PointAppearance.ArrowDownText : PointAppearance.ArrowUpText;

                // Fills SelectedPoint1 first, then SelectedPoint2; once both are set, a further
                // pick changes neither but still raises the event.
                if (MathIntegrationCommand.SelectedPoint1 == null)
                {
                    MathIntegrationCommand.SelectedPoint1 = new ResultPoint(position.XYZPosition, string.Empty, appearance);
                }
                else if (MathIntegrationCommand.SelectedPoint2 == null)
                {
                    MathIntegrationCommand.SelectedPoint2 = new ResultPoint(position.XYZPosition, string.Empty, appearance);

                    // After the second point, pending point requests are cancelled so the plot
                    // stops asking for picks.
                    ValueProvider.ResetRequests();
                }

                OnValueChangedEvent(args, true);
            }
        }

        #endregion

        #region Events

        private void resetButton_Click(object sender, EventArgs e)
        {
            MathIntegrationCommand.SelectedPoint1 = null;
            MathIntegrationCommand.SelectedPoint2 = null;

            OnValueChangedEvent(new ValueChangeEventArgs(null), true);

            if (ValueProvider != null)
            {
                // With both points null, the next pick fills SelectedPoint1 again.
                ValueProvider.RequestPoint();
            }
        }

        private void MoveSelectionPoint_Click(object sender, EventArgs e)
        {
            var chosenMenu = (sender as ToolStripMenuItem).Owner as NPlotContextMenuStripObject;
            var chosenPoint = chosenMenu.Drawable as NPlot.ArrowTextItem;

            // The point is matched by exact X and Y equality with the arrow's target; anything
            // that does not match point 1 is treated as point 2.
            _editingPoint1 = MathIntegrationCommand.SelectedPoint1 != null && MathIntegrationCommand.SelectedPoint1.Point.X == chosenPoint.To.X &&
                MathIntegrationCommand.SelectedPoint1.Point.Y == chosenPoint.To.Y;

            Direction direction;
            if (_editingPoint1)
            {
                var oldPoint = MathIntegrationCommand.SelectedPoint1.Point;
                // During the edit the point carries a visible label of its coordinates in G5
                // format, e.g. X 1.234567 and Y -0.5 give "1.2346,-0.5".
                var newPoint = new ResultPoint(oldPoint, string.Format("{0:G5},{1:G5}", oldPoint.X, oldPoint.Y),
                PointAppearance.ArrowTextVisibleText);
                MathIntegrationCommand.SelectedPoint1 = newPoint;

                // The data index of the point decides which way along the X data the edit moves.
                direction = DetermineDirection(oldPoint.Index);
            }
            else
            {
                var oldPoint = MathIntegrationCommand.SelectedPoint2.Point;
                var newPoint = new ResultPoint(oldPoint, string.Format("{0:G5},{1:G5}", oldPoint.X, oldPoint.Y),
                    PointAppearance.ArrowTextVisibleText);
                MathIntegrationCommand.SelectedPoint2 = newPoint;

                direction = DetermineDirection(oldPoint.Index);
            }
            OnValueChangedEvent(new ValueChangeEventArgs(null), false);

            // Editing starts at the arrow's coordinates, with -1 as the index and snapping on.
            ValueProvider.EditValue(new XYPosition(-1, chosenPoint.To.X, chosenPoint.To.Y), true, 0, double.NaN, double.NaN, direction);
        }

        /// <summary>
        /// Written by MoveSelectionPoint_Click before editing starts and read by
        /// ValueProvider_NewPositionOnPlot to know which point to update.
        /// </summary>
        private bool _editingPoint1;

        private void ValueProvider_NewPositionOnPlot(object sender, ValueChangeEventArgs<XYPosition> e)
        {
            // A NaN position puts the point back in its plain form: empty label and the arrow
            // chosen by the sign of Y, as in ValueChanged.
            if (XYPosition.IsNaN(e.Value))
            {
                var currentPoint = (XYPosition)(_editingPoint1 ? MathIntegrationCommand.SelectedPoint1.Point :
                    MathIntegrationCommand.SelectedPoint2.Point);
                var appearance = currentPoint.Y > 0 ? PointAppearance.ArrowDownText : PointAppearance.ArrowUpText;

                if (_editingPoint1)
                {
                    MathIntegrationCommand.SelectedPoint1 = new ResultPoint((XYZPosition)currentPoint, string.Empty, appearance);
                }
                else
                {
                    MathIntegrationCommand.SelectedPoint2 = new ResultPoint((XYZPosition)currentPoint, string.Empty, appearance);
                }
            }
            else
            {
                // The stored position is snapped to the dataset, but the label shows the raw
                // position that was reported.
                var newPoint = new ResultPoint((XYZPosition)Trigonometry.FindClosestCoordinates(MathIntegrationCommand.InputX, MathIntegrationCommand.InputY, e.Value),
                    string.Format("{0:G5},{1:G5}", e.Value.X, e.Value.Y),
                    PointAppearance.ArrowTextVisibleText);

                if (_editingPoint1)
                {
                    MathIntegrationCommand.SelectedPoint1 = newPoint;
                }
                else
                {
                    MathIntegrationCommand.SelectedPoint2 = newPoint;
                }
            }
            // The event carries both the old and the new position.
            OnValueChangedEvent(new ValueChangeEventArgs(e.OldValue, e.Value), true);
        }

        /// <summary>
        /// Compares the X value at index with its neighbour: the previous one, or the next one when
        /// index is 0. With X = 1, 2, 3 and index 0, the sign of 2 - 1 is 1, giving Forward; with X
        /// = 3, 2, 1 and index 2, the sign of 1 - 2 is -1, giving Reverse. Equal X values also give
        /// Reverse.
        /// </summary>
        private Direction DetermineDirection(int index)
        {
            var xsValues = MathIntegrationCommand.InputX.OfType<double>().ToList();
            int gradient;
            if (index > 0)
            {
                gradient = Math.Sign(xsValues[index] - xsValues[index - 1]);
            }
            else
            {
                gradient = Math.Sign(xsValues[index + 1] - xsValues[index]);
            }

            if (gradient > 0)
                return Direction.Forward;

            return Direction.Reverse;
        }
        #endregion Events

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.resetButton = new Button();
            this.SuspendLayout();
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(6, 6);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 23);
            this.resetButton.TabIndex = 0;
            this.resetButton.Text = "Reset";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new EventHandler(this.resetButton_Click);
            // 
            // MathIntegrationEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.resetButton);
            this.Name = "MathIntegrationEditor";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
