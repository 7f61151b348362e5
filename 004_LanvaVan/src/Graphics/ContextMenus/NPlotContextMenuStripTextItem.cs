/*
 * Builds the right-click menu for one drawable text item on a plot and carries out its actions:
 * remove, edit the text inline, change font or colour, and move to a clicked point. The item may
 * sit in the plot's DrawableItems or DrawableItemsAdditional, or in those of any dataset. Edits
 * therefore search these collections, take the item out with Remove, change it and re-add the
 * returned IPlotDrawable with Add(d, true). Inline editing and moving each take two steps: the
 * menu click stores state in fields and hooks events, and a later key press or point event
 * finishes the change and restores the state. Reset unsubscribes from the plot and drops the plot
 * and item references.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.General;

#endregion

namespace LanvaVan.Graphics.ContextMenus
{
    /// <summary>
    /// ContextMenuStrip for IPlot TextItems
    /// </summary>
    public class NPlotContextMenuStripTextItem : ContextMenuStrip
    {
        #region Private data

        /// <summary>
        /// Item this menu acts on; Reset sets it to null.
        /// </summary>
        protected Drawable _item;
        /// <summary>
        /// Plot that owns the item; Reset sets it to null.
        /// </summary>
        protected IPeldaDor _nplot;
        /// <summary>
        /// True while an edit box is open, which stops menuEditText_Click from opening a second
        /// one.
        /// </summary>
        protected bool _selectionInitiated;
        /// <summary>
        /// Edit box currently shown on the plot, or null when no edit is in progress.
        /// </summary>
        protected Control _control;
        /// <summary>
        /// Interaction mode in force before a move started; MoveToPointEvent puts it back after
        /// placing the item.
        /// </summary>
        protected InteractionMode _savedInteractionMode;
        /// <summary>
        /// Delegate returned when SinglePointEvent listeners are swapped for MoveToPointEvent; it
        /// is handed back to restore them on the next point event.
        /// </summary>
        protected MulticastDelegate _savedEventHandler;
        /// <summary>
        /// Pixel offset of the edit box from the plot area's top-left corner; with a plot area at
        /// left 50, top 20 the box goes to (80, 50).
        /// </summary>
        protected int _controlPadding = 30;

        #endregion

        /// <summary>
        /// The plot and item are stored before the type check. For an item that is not a TextItem,
        /// the strip keeps these references but gets no entries.
        /// </summary>
        public NPlotContextMenuStripTextItem(IPeldaDor nplot, Drawable item)
        {
            ImageList imageList = AddIconImageList();
            _nplot = nplot;
            _item = item;

            if (!(item is TextItem))
            {
                return;
            }

            ToolStripItem howto;
            // The disabled caption reads differently for a FixedTextItem than for any other text
            // item.
            if (item is FixedTextItem)
            {
                howto = new ToolStripMenuItem
                            {
                                Text = Properties.Resource.StringFixedTextItem
                            };
            }
            else
            {
                howto = new ToolStripMenuItem
                            {
                                Text = Properties.Resource.StringTextItem
                            };
            }

            howto.Enabled = false;
            Items.Add(howto);

            Items.Add(new ToolStripSeparator());

            // Entries follow the caption and separator in this order: Move, Remove, Edit text,
            // Edit font, Edit font colour.
            ToolStripItem moveItem = new ToolStripMenuItem(Properties.Resource.MoveItem,
                                                           null, menuMoveItem_Click);

            Items.Add(moveItem);

            ToolStripMenuItem item1 = new ToolStripMenuItem(Properties.Resource.Remove,
                                                            imageList.Images[(int)ImageName.Delete],
                                                            menuRemove_Click);
            Items.Add(item1);

            item1 = new ToolStripMenuItem(Properties.Resource.StringEditText,
                                          imageList.Images[(int)ImageName.Font],
                                          menuEditText_Click);
            Items.Add(item1);

            item1 = new ToolStripMenuItem(Properties.Resource.StringEditFont,
                                          imageList.Images[(int)ImageName.FontDialog],
                                          menuEditFont_Click);
            Items.Add(item1);

            item1 = new ToolStripMenuItem(Properties.Resource.StringEditFontColor,
                                          null, menuEditFontColor_Click);
            Items.Add(item1);
        }

        /// <summary>
        /// Each value is the index of an image in the list built by AddIconImageList, so the orders
        /// must match.
        /// </summary>
        public enum ImageName
        {
            Delete,
            Circle,
            FontDialog,
            Font,
            TextColor
        }

        /// <summary>
        /// Builds a new five-image list on each call, in ImageName order.
        /// </summary>
        public static ImageList AddIconImageList()
        {
            var imageList = new EcoImagelist();
            var myImageList = new ImageList
                                  {
                                      Images =
                                          {
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.Circle],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.FontDialog],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.Font],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.TextColor]
                                          }
                                  };

            return myImageList;
        }

        /// <summary>
        /// Removes the item from both plot-level collections and from both collections of every
        /// dataset without stopping at the first match, so every listing of it is cleared before
        /// the redraw.
        /// </summary>
        protected void menuRemove_Click(object sender, EventArgs e)
        {
            _nplot.DrawableItemsAdditional.Remove(_item);
            _nplot.DrawableItems.Remove(_item);

            for (int i = _nplot.Datasets.Count - 1; i >= 0; i--)
            {
                _nplot.Datasets[i].DrawableItemsAdditional.Remove(_item);
                _nplot.Datasets[i].DrawableItems.Remove(_item);
            }

            _nplot.Refresh(false);
        }

        /// <summary>
        /// Opens an EditControl prefilled with the item's text at the plot area's corner plus
        /// padding. The control is added to the plot and its KeyUp is handled by
        /// control_EditTextKeyUp. The method returns at once if an edit is already in progress.
        /// </summary>
        protected void menuEditText_Click(object sender, EventArgs e)
        {
            if (_selectionInitiated)
            {
                return;
            }

            var editControl = new EditControl();
            PlotSurface ps = _nplot.InnerPlotSurface;

            editControl.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding,
                                             ps.PlotAreaBoundingBoxCache.Top + _controlPadding);

            editControl.KeyUp += control_EditTextKeyUp;

            editControl.LabelText = Properties.Resource.StringEditText + ":";
            editControl.Text = _item.Text;
            _nplot.Controls.Add(editControl);
            // Subscribed so that clearing the plot's controls also resets this menu through
            // _nplot_ControlsCleared; ControlReset and Reset unsubscribe it.
            _nplot.ControlsCleared += _nplot_ControlsCleared;
            _control = editControl;
            _selectionInitiated = true;

            // Focus moves to the new control so typed keys reach it straight away.
            _control.Focus();
        }

        private void _nplot_ControlsCleared(object sender, EventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Ignores keys once the edit has ended. Acts only when the sender is a TextBox. Return
        /// writes the edit text into the item wherever it is stored, redraws and closes the box;
        /// Escape closes the box without changes.
        /// </summary>
        private void control_EditTextKeyUp(object sender, KeyEventArgs e)
        {
            if (_control == null)
            {
                return;
            }

            if (sender is TextBox)
            {
                if (e.KeyCode == Keys.Return)
                {
                    IPlotDrawable d;
                    // Remove returns the stored IPlotDrawable, or null when the item is absent.
                    // The text changes while the item is out of the collection, and the item is
                    // then re-added. Plot-level DrawableItemsAdditional is tried before
                    // DrawableItems.
                    if ((d = _nplot.DrawableItemsAdditional.Remove(_item)) != null)
                    {
                        // The text comes from _control, not from the sender.
                        _item.Text = _control.Text;
                        _nplot.DrawableItemsAdditional.Add(d, true);
                    }
                    else if ((d = _nplot.DrawableItems.Remove(_item)) != null)
                    {
                        _item.Text = _control.Text;
                        _nplot.DrawableItems.Add(d, true);
                    }
                    else
                    {
                        // Reached only when neither plot-level collection held the item. No break,
                        // so every dataset that holds the item is updated.
                        foreach (Dataset ds in _nplot.Datasets)
                        {
                            if ((d = ds.DrawableItemsAdditional.Remove(_item)) != null)
                            {
                                _item.Text = _control.Text;
                                ds.DrawableItemsAdditional.Add(d, true);
                            }
                            else if ((d = ds.DrawableItems.Remove(_item)) != null)
                            {
                                _item.Text = _control.Text;
                                ds.DrawableItems.Add(d, true);
                            }
                        }
                    }

                    _nplot.Refresh(false);

                    // Runs after the redraw so the box is removed once the plot shows the new
                    // text.
                    ControlReset();
                }

                if (e.KeyCode == Keys.Escape)
                {
                    ControlReset();
                }
            }
        }

        /// <summary>
        /// Unsubscribes from ControlsCleared, removes the edit box, clears the edit flag and
        /// returns focus to the plot. It dereferences _control, so it expects an open edit box;
        /// control_EditTextKeyUp checks for that before calling it.
        /// </summary>
        public virtual void ControlReset()
        {
            if (_nplot != null)
            {
                _nplot.ControlsCleared -= _nplot_ControlsCleared;
                _nplot.Controls.Remove(_control);
                _control.KeyUp -= control_EditTextKeyUp;
                _control = null;
                _selectionInitiated = false;
                _nplot.Focus();
            }
        }

        /// <summary>
        /// Seeds the dialog with the item's font. On any result other than Cancel, it searches plot
        /// DrawableItems before DrawableItemsAdditional, the reverse of the text and colour
        /// handlers, and updates the first plot-level match or else every matching dataset.
        /// </summary>
        protected void menuEditFont_Click(object sender, EventArgs e)
        {
            var dlg = new FontDialog
                          {
                              Font = _item.TextFont,
                              ShowColor = false
                          };
            if (dlg.ShowDialog() != DialogResult.Cancel)
            {
                IPlotDrawable drawableItem;

                if ((drawableItem = _nplot.DrawableItems.Remove(_item)) != null )
                {
                    _item.TextFont = dlg.Font;
                    _nplot.DrawableItems.Add(drawableItem, true);
                }
                else if ((drawableItem = _nplot.DrawableItemsAdditional.Remove(_item)) != null )
                {
                    _item.TextFont = dlg.Font;
                    _nplot.DrawableItemsAdditional.Add(drawableItem, true);
                }
                else
                {

                    // Runs only when neither plot-level collection held the item, and visits every
                    // dataset without stopping.
                    foreach (Dataset dataset in _nplot.Datasets)
                    {
                        if ((drawableItem = dataset.DrawableItemsAdditional.Remove(_item)) != null )
                        {
                            _item.TextFont = dlg.Font;
                            dataset.DrawableItemsAdditional.Add(drawableItem, true);
                        }
                        else if ((drawableItem = dataset.DrawableItems.Remove(_item)) != null )
                        {
                            _item.TextFont = dlg.Font;
                            dataset.DrawableItems.Add(drawableItem, true);
                        }
                    }
                }

                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Same search as the text edit (Additional first, then DrawableItems, then all datasets),
        /// applied to the text colour. The plot's custom colours are seeded into the dialog and
        /// stored back.
        /// </summary>
        protected void menuEditFontColor_Click(object sender, EventArgs e)
        {
            var dialog = new ColorDialog
                            {
                                Color = _item.TextColor,
                                CustomColors = _nplot.CustomColors
                            };

            if (dialog.ShowDialog() != DialogResult.Cancel)
            {
                IPlotDrawable drawableItem;

                if ((drawableItem = _nplot.DrawableItemsAdditional.Remove(_item)) != null)
                {
                    _item.TextColor = dialog.Color;
                    _nplot.DrawableItemsAdditional.Add(drawableItem, true);
                }
                else if ((drawableItem = _nplot.DrawableItems.Remove(_item)) != null)
                {
                    _item.TextColor = dialog.Color;
                    _nplot.DrawableItems.Add(drawableItem, true);
                }
                else
                {
                    foreach (Dataset dataset in _nplot.Datasets)
                    {
                        if ((drawableItem = dataset.DrawableItemsAdditional.Remove(_item)) != null)
                        {
                            _item.TextColor = dialog.Color;
                            dataset.DrawableItemsAdditional.Add(drawableItem, true);
                        }
                        else if ((drawableItem = dataset.DrawableItems.Remove(_item)) != null)
                        {
                            _item.TextColor = dialog.Color;
                            dataset.DrawableItems.Add(drawableItem, true);
                        }
                    }
                }

                // Stored even when the item was found in none of the collections.
                _nplot.CustomColors = dialog.CustomColors;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Starts a move. It saves the interaction mode, switches to Point mode and swaps the
        /// plot's SinglePointEvent listeners by name for MoveToPointEvent. The returned delegate is
        /// kept so the next point event can restore the original listeners.
        /// </summary>
        protected void menuMoveItem_Click(object sender, EventArgs e)
        {
            _savedInteractionMode = _nplot.InteractionMode;
            _nplot.InteractionMode = InteractionMode.Point;

            _savedEventHandler = ReflectionHelper.ReplaceEventListeners(_nplot,
                                                                        "SinglePointEvent",
                                                                        new SinglePointEventHandler(MoveToPointEvent));
        }

        /// <summary>
        /// Restores the original SinglePointEvent listeners first, so only one click is captured.
        /// It then rebuilds the item at the clicked point in the first collection that held it. If
        /// no left-axis point arrives, it returns early, and the interaction mode stays Point.
        /// </summary>
        private void MoveToPointEvent(object sender, SelectPointsEventArgs e)
        {
            ReflectionHelper.ReplaceEventListeners(_nplot,
                "SinglePointEvent", 
                _savedEventHandler);

            if (((e.ListLeftYAxis == null) || (e.ListLeftYAxis.Length == 0)))
            {
                return;
            }

            // Plot-level DrawableItems: the item is removed, and only a FixedTextItem is put back,
            // as a new NPlotFixedText at the clicked relative position.
            IPlotDrawable drawableItem = _nplot.DrawableItems.Remove(_item);

            if (drawableItem != null)
            {
                if (_item is FixedTextItem)
                {
                    // Uses the first clicked point in relative coordinates.
                    XYPosition position = e.ListRelative[0];
                    _nplot.DrawableItems.Add(
                        new NPlotFixedText("UserItem",
                                           position,
                                           _item.Text,
                                           _item.TextColor,
                                           _item.TextFont), true);
                }
            }

            // Searched only when DrawableItems did not hold the item; the same FixedTextItem-only
            // rule applies.
            if (drawableItem == null)
            {
                drawableItem = _nplot.DrawableItemsAdditional.Remove(_item);

                if ((drawableItem != null) && (_item is FixedTextItem))
                {
                    XYPosition position = e.ListRelative[0];
                    _nplot.DrawableItemsAdditional.Add(
                        new NPlotFixedText("UserItem",
                                           position,
                                           _item.Text,
                                           _item.TextColor,
                                           _item.TextFont), true);
                }
            }

            // Each dataset is tried with DrawableItemsAdditional first, then DrawableItems. In the
            // first one holding the item, a replacement is built by type and the loop ends through
            // break.
            if (drawableItem == null)
            {
                foreach (Dataset ds in _nplot.Datasets)
                {
                    drawableItem = ds.DrawableItemsAdditional.Remove(_item);

                    if (drawableItem != null)
                    {
                        XYPosition position;

                        // Type tests run in the order FixedTextItem, TextItem, ArrowTextItem, and
                        // the first match decides the replacement.
                        if (_item is FixedTextItem)
                        {
                            position = e.ListRelative[0];
                            ds.DrawableItemsAdditional.Add(
                                new NPlotFixedText("UserItem",
                                                   position,
                                                   _item.Text,
                                                   _item.TextColor,
                                                   _item.TextFont), true);
                            break;
                        }

                        if (_item is TextItem)
                        {
                            // Axis choice example: with UseDefaultYAxis true the left-axis point
                            // is used, otherwise the right-axis point.
                            position = ds.UseDefaultYAxis
                                           ? e.ListLeftYAxis[0]
                                           : e.ListRightYAxis[0];

                            ds.DrawableItemsAdditional.Add(
                                new NPlotText2D("UserItem",
                                                position,
                                                _item.Text,
                                                _item.TextColor,
                                                _item.TextFont), true);
                            break;
                        }

                        if (_item is ArrowTextItem)
                        {
                            position = ds.UseDefaultYAxis
                                           ? e.ListLeftYAxis[0]
                                           : e.ListRightYAxis[0];

                            var arrowItem = new NPlotArrowText("UserItem",
                                                               (XYZPosition) position,
                                                               _item.Text,
                                                               _item.TextColor,
                                                               _item.TextFont,
                                                               ((ArrowTextItem) _item).Angle);

                            ds.DrawableItemsAdditional.Add(arrowItem, true);
                            break;
                        }

                        // Also ends the loop when no type test matched, leaving the item removed
                        // from that dataset.
                        break;
                    }

                    drawableItem = ds.DrawableItems.Remove(_item);

                    if (drawableItem != null)
                    {
                        XYPosition position;

                        if (_item is FixedTextItem)
                        {
                            position = e.ListRelative[0];
                            ds.DrawableItems.Add(
                                new NPlotFixedText("UserItem",
                                                   position,
                                                   _item.Text,
                                                   _item.TextColor,
                                                   _item.TextFont), true);
                            break;
                        }

                        if (_item is TextItem)
                        {
                            position = ds.UseDefaultYAxis
                                           ? e.ListLeftYAxis[0]
                                           : e.ListRightYAxis[0];

                            ds.DrawableItems.Add(
                                new NPlotText2D("UserItem",
                                                position,
                                                _item.Text,
                                                _item.TextColor,
                                                _item.TextFont), true);
                            break;
                        }

                        if (_item is ArrowTextItem)
                        {
                            position = ds.UseDefaultYAxis
                                           ? e.ListLeftYAxis[0]
                                           : e.ListRightYAxis[0];

                            var arrowItem = new NPlotArrowText("UserItem",
                                                               (XYZPosition) position,
                                                               _item.Text,
                                                               _item.TextColor,
                                                               _item.TextFont,
                                                               ((ArrowTextItem) _item).Angle);

                            ds.DrawableItems.Add(arrowItem, true);
                            break;
                        }

                        break;
                    }
                }
            }

            // Redraw, then restore the interaction mode saved by menuMoveItem_Click.
            _nplot.Refresh(false);
            _nplot.InteractionMode = _savedInteractionMode;
        }

        /// <summary>
        /// Only acts while _nplot is set, so a second call does nothing. It unsubscribes from
        /// ControlsCleared before dropping the plot, but leaves _control and its KeyUp handler
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            if (_nplot != null)
            {
                _item = null;
                _nplot.ControlsCleared -= _nplot_ControlsCleared;
                _nplot = null;
                _selectionInitiated = false;
            }
        }
    }
}
