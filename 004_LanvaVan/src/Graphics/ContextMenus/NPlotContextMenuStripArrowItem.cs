/*
 * Builds the right-click menu for an arrow text item on a plot and carries out its commands. The
 * constructor first finds the item's plot wrapper, searching the plot's own drawable lists and
 * then each dataset's. It then picks the entries: a full editing set for items named "UserItem", a
 * caption and Remove for other unbordered items, or only a keep command when the item shows a
 * label border. Move-text swaps the plot's SinglePointEvent listeners and interaction mode for one
 * click, then restores both. Edit-direction opens an inline edit box whose Enter or Escape key
 * ends the edit, and angle changes are pushed back through Replace before a Refresh.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.General;
using Axis = LanvaVan.NPlot.Axis;

namespace LanvaVan.Graphics.ContextMenus {
    public class NPlotContextMenuStripArrowItem : NPlotContextMenuStripTextItem {
        /// <summary>
        /// arrowItem must be an ArrowTextItem, because the cast below throws otherwise. If no
        /// wrapper is found, the constructor returns before adding any arrow-specific entries,
        /// leaving only what the base constructor added.
        /// </summary>
        public NPlotContextMenuStripArrowItem(IPeldaDor nplot, Drawable arrowItem)
            : base(nplot, arrowItem) {
            ImageList imagelist = AddIconImageList();
            ToolStripItem menuItem;
            // The search order is plot DrawableItems, then plot DrawableItemsAdditional, then each
            // dataset's DrawableItems before its DrawableItemsAdditional; the first hit wins and
            // the loop breaks.
            IPlotDrawable plotdrawable = nplot.DrawableItems.Find(arrowItem);

            if (plotdrawable == null) {
                plotdrawable = nplot.DrawableItemsAdditional.Find(arrowItem);
            }

            if (plotdrawable == null) {
                foreach (Dataset dataset in nplot.Datasets) {
                    plotdrawable = dataset.DrawableItems.Find(arrowItem);

                    if (plotdrawable != null) {
                        break;
                    }

                    plotdrawable = dataset.DrawableItemsAdditional.Find(arrowItem);

                    if (plotdrawable != null) {
                        break;
                    }
                }
            }

            if (plotdrawable == null) {
                return;
            }

            // A bordered label gets just the keep command, while an unbordered one gets a disabled
            // caption, a separator and the edit commands.
            if (!((ArrowTextItem)arrowItem).ShowLabelBorder) {
                string label = Resource.StringCommentItem;

                // The caption uses the wrapper's name, except that items named "UserItem" show the
                // generic comment label instead.
                if (plotdrawable.Name != "UserItem") {
                    label = plotdrawable.Name;
                }

                menuItem = new ToolStripMenuItem(label);
                menuItem.Enabled = false;
                Items.Add(menuItem);

                Items.Add(new ToolStripSeparator());

                if (plotdrawable.Name == "UserItem") {
                    // Moving the whole item is offered only on 2D plots, while moving the text is
                    // offered on any plot type.
                    if (nplot is NPlot2DPlot) {
                        menuItem = new ToolStripMenuItem(Resource.MoveItem, null, menuMoveItem_Click);
                        Items.Add(menuItem);
                    }

                    menuItem = new ToolStripMenuItem(Resource.MoveText, null, moveTextMenuItem_Click);
                    Items.Add(menuItem);
                }

                menuItem = new ToolStripMenuItem(Resource.Remove, imagelist.Images[(int)ImageName.Delete], menuRemove_Click);
                Items.Add(menuItem);

                if (plotdrawable.Name == "UserItem") {
                    menuItem = new ToolStripMenuItem(Resource.StringEditText, imagelist.Images[(int)ImageName.Font], menuEditText_Click);
                    Items.Add(menuItem);

                    menuItem = new ToolStripMenuItem(Resource.StringEditDirection, imagelist.Images[(int)ImageName.Circle], menuEditDirection_Click);
                    Items.Add(menuItem);

                    menuItem = new ToolStripMenuItem(Resource.StringEditFont, imagelist.Images[(int)ImageName.Font], menuEditFont_Click);
                    Items.Add(menuItem);

                    menuItem = new ToolStripMenuItem(Resource.StringEditFontColor, imagelist.Images[(int)ImageName.TextColor], menuEditFontColor_Click);
                    Items.Add(menuItem);
                }
            } else {
                menuItem = new ToolStripMenuItem(Resource.StringKeepItem, null, menuKeepItem_Click, Keys.Insert);
                Items.Add(menuItem);
            }
        }

        private void moveTextMenuItem_Click(object sender, EventArgs e) {
            // The current mode and listeners are saved so that MoveText_SinglePointEvent can put
            // them back after exactly one click.
            _savedInteractionMode = _nplot.InteractionMode;
            _nplot.InteractionMode = InteractionMode.Point;

            _savedEventHandler = ReflectionHelper.ReplaceEventListeners(_nplot, "SinglePointEvent", new SinglePointEventHandler(MoveText_SinglePointEvent));
        }

        private void MoveText_SinglePointEvent(object sender, SelectPointsEventArgs e) {
            // Listeners are restored first, so the next click goes to the normal handler even if
            // the arrow is not found below.
            ReflectionHelper.ReplaceEventListeners(_nplot, "SinglePointEvent", _savedEventHandler);

            ArrowTextItem arrow = _item as ArrowTextItem;

            if (arrow != null) {
                // Only dataset-level additional items are searched; an arrow held elsewhere is
                // left unchanged, though the interaction mode is still restored at the end.
                Dataset ds = _nplot.Datasets.OfType<Dataset>().FirstOrDefault(d => d.DrawableItemsAdditional.Find(arrow) != null);

                if (ds != null) {
                    // pCenter becomes the pixel position of the arrow's To point; it stays at the
                    // origin if the surface is neither 2D nor 3D.
                    System.Drawing.Point pCenter = System.Drawing.Point.Empty;

                    PlotSurface2D plot2d = _nplot.InnerPlotSurface as PlotSurface2D;

                    if (plot2d != null) {
                        pCenter.X = (int)plot2d.PhysicalXAxisCache.WorldToPhysical(arrow.To.X, true).X;

                        // The dataset's choice of default or secondary Y axis decides which cache
                        // maps the Y value.
                        if (ds.UseDefaultYAxis) {
                            pCenter.Y = (int)plot2d.PhysicalYAxisCache.WorldToPhysical(arrow.To.Y, true).Y;
                        } else {
                            pCenter.Y = (int)plot2d.PhysicalYAxis2Cache.WorldToPhysical(arrow.To.Y, true).Y;
                        }
                    }

                    PlotSurface3D plot3d = _nplot.InnerPlotSurface as PlotSurface3D;

                    if (plot3d != null) {
                        pCenter = plot3d.Transformation.WorldToPhysical2D(arrow.To, AxisProjectionType.None);
                    }

                    // Screen Y grows downward, so yDiff is taken as center minus click, which
                    // makes upward positive.
                    double xDiff = e.ListPhysical[0].X - pCenter.X;
                    double yDiff = pCenter.Y - e.ListPhysical[0].Y;

                    // With AutoAdjustAngle on a 2D plot, a reversed axis flips the sign of the
                    // difference along it; the secondary Y axis is checked when the dataset uses
                    // it.
                    if (arrow.AutoAdjustAngle) {
                        if (plot2d != null) {
                            if (plot2d.XAxis.Reversed) {
                                xDiff = -xDiff;
                            }

                            if (ds.UseDefaultYAxis) {
                                if (plot2d.YAxis.Reversed) {
                                    yDiff = -yDiff;
                                }
                            } else {
                                if (plot2d.YAxis2.Reversed) {
                                    yDiff = -yDiff;
                                }
                            }
                        }
                    }

                    // Example: a click 30 px right of and 40 px above the point gives xDiff 30 and
                    // yDiff 40, so the length is 50 and the angle is atan(40/30), about 53.13
                    // degrees.
                    arrow.PhysicalLength = Convert.ToSingle(Math.Sqrt((xDiff * xDiff) + (yDiff * yDiff)));
                    arrow.Angle = Math.Atan(yDiff / xDiff) * 180d / Math.PI;

                    // Atan only covers -90 to 90 degrees, so left-side clicks add 180: xDiff -30
                    // with yDiff 40 gives -53.13 + 180 = 126.87 degrees. With xDiff 0 the division
                    // yields an infinity, and the angle becomes 90 or -90.
                    if (xDiff < 0) {
                        arrow.Angle = 180d + arrow.Angle;
                    }

                    IPlotDrawable plotdrawable = ds.DrawableItemsAdditional.Find(arrow);

                    if (plotdrawable != null) {
                        ds.DrawableItemsAdditional.Replace(plotdrawable, true);
                    }

                    _nplot.Refresh(false);
                }
            }

            _nplot.InteractionMode = _savedInteractionMode;
        }

        private void menuKeepItem_Click(object sender, EventArgs e) {
            ArrowTextItem arrow = _item as ArrowTextItem;
            bool found = false;

            // Copies the arrow into a new black "UserItem" at its To point with the same text. The
            // copy goes into the first dataset whose additional items wrap _item, matched by
            // reference for any of the three wrapper types, and the original stays in place.
            foreach (Dataset dataSet in _nplot.Datasets) {
                // The inner break only leaves the item loop; this check stops the dataset loop on
                // the next pass, so only one copy is made.
                if (found) {
                    return;
                }

                foreach (IPlotDrawable plotDrawable in dataSet.DrawableItemsAdditional) {
                    if (plotDrawable is NPlotDrawable<IDrawable2D>
                        || plotDrawable is NPlotDrawable<IDrawable3D>
                        || plotDrawable is NPlotDrawable<Drawable>) {
                        if (_item == plotDrawable.InternalDrawableObject) {
                            XYPosition position = new XYPosition(-1, arrow.To.X, arrow.To.Y);
                            dataSet.DrawableItemsAdditional.Add(new NPlotArrowText("UserItem", position, arrow.Text, System.Drawing.Color.Black), true);
                            found = true;
                            break;
                        }
                    }
                }
            }
        }

        private void menuEditDirection_Click(object sender, EventArgs e) {
            // A second request is ignored while _selectionInitiated is set.
            if (_selectionInitiated) {
                return;
            }

            ////Create a control.
            EditControl control = new EditControl();
            PlotSurface surface = _nplot.InnerPlotSurface;
            // The box sits _controlPadding pixels in from the plot area's top-left corner and is
            // prefilled with the current angle.
            control.Location = new System.Drawing.Point(surface.PlotAreaBoundingBoxCache.Left + _controlPadding, surface.PlotAreaBoundingBoxCache.Top + _controlPadding);
            control.KeyUp += control_DirectionKeyUp;
            control.LabelText = Resource.StringEditDirection + ":";
            control.Text = ((ArrowTextItem)_item).Angle.ToString();
            _nplot.Controls.Add(control);

            _control = control;
            _selectionInitiated = true;
            _control.Focus();
        }

        private void control_DirectionKeyUp(object sender, KeyEventArgs e) {
            if (sender is TextBox) {
                if (e.KeyCode == Keys.Return) {
                    float angle;

                    try {
                        angle = Convert.ToSingle(_control.Text);

                        // Out-of-range values are normalized in the box and the handler returns,
                        // so the user must press Enter again to apply them: -30 becomes 330 and
                        // 725 becomes 5. An input of -400 becomes -40 and needs another Enter; 0
                        // and 360 are accepted as typed.
                        if (angle < 0) {
                            _control.Text = Convert.ToString(angle + 360);
                            return;
                        }

                        if (angle > 360) {
                            _control.Text = Convert.ToString(angle % 360);
                            return;
                        }
                    } catch {
                        _control.Text = ((ArrowTextItem)_item).Angle.ToString();
                        return;
                    }

                    IPlotDrawable plotdrawable;

                    // The plot-level list is tried first. Otherwise every dataset holding the item
                    // gets the new angle, since this loop does not stop at the first match.
                    if ((plotdrawable = _nplot.DrawableItemsAdditional.Find(_item)) != null) {
                        ((ArrowTextItem)_item).Angle = angle;
                        _nplot.DrawableItemsAdditional.Replace(plotdrawable, true);
                    } else {
                        foreach (Dataset dataSet in _nplot.Datasets) {
                            if ((plotdrawable = dataSet.DrawableItemsAdditional.Find(_item)) != null) {
                                ((ArrowTextItem)_item).Angle = angle;
                                dataSet.DrawableItemsAdditional.Replace(plotdrawable, true);
                            }
                        }
                    }

                    _nplot.Refresh(false);
                    ControlReset();
                }

                // Escape closes the box without changing the angle.
                if (e.KeyCode == Keys.Escape) {
                    ControlReset();
                }
            }
        }
    }
}
