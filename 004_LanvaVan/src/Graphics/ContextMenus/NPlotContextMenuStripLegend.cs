/*
 * Builds the right-click menu for a plot legend and applies each choice to the IPeldaDor instance
 * given to the constructor. The menu holds a disabled header, a separator, a position submenu, a
 * border-style submenu, and entries for font, font colour and hiding. Each click handler writes
 * one legend property and then calls Refresh(false). The two nested menu item classes rebuild
 * their dropdown state from the plot each time it opens. They address entries by fixed index, so
 * they depend on the exact order in which AddPositionSubMenu and AddStyleSubMenu add those
 * entries.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Collections.Images;

#endregion

namespace LanvaVan.Graphics.ContextMenus
{
    /// <summary>
    /// ContextMenuStrip for IPlot Legends
    /// </summary>
    public class NPlotContextMenuStripLegend : ContextMenuStrip
    {
        #region Private data

        /// <summary>
        /// Plot whose legend every handler reads and writes; the constructor sets it and Reset sets
        /// it to null.
        /// </summary>
        private IPeldaDor _nplot;
        /// <summary>
        /// Control placed in the plot's Controls collection whose KeyUp goes to control_KeyUp; when
        /// it is non-null, Reset removes it from the plot and unhooks the handler.
        /// </summary>
        private Control _control;

        #endregion

        /// <summary>
        /// Top-level items are added in a fixed order: header, separator, Position, Border style,
        /// Edit font, Edit font colour, Hide.
        /// </summary>
        public NPlotContextMenuStripLegend(IPeldaDor nplot)
        {
            // Must be assigned before AddPositionSubMenu runs, because that method tests _nplot
            // rather than the parameter.
            _nplot = nplot;

            // Built once and shared by the style submenu and the icon entries below, all indexed
            // through ImageName.
            ImageList imageList = AddIconImageList();

            // Disabled so it acts only as a caption and cannot be clicked.
            var headerMenu = new ToolStripMenuItem
                            {
                                Text = Properties.Resource.Legend,
                                Enabled = false
                            };

            Items.Add(headerMenu);

            Items.Add(new ToolStripSeparator());

            var posMenuItem = new PositionMenuItem(nplot,
                                                   Properties.Resource.Position,
                                                   null);
            // The dropdown is filled before the item is added; PositionMenuItem later checks its
            // entries by index 0 to 7.
            AddPositionSubMenu(posMenuItem as ToolStripMenuItem);
            Items.Add(posMenuItem);

            var styleMenuItem = new BorderStyleMenuItem(nplot,
                                                        Properties.Resource.BorderStyle,
                                                        null);
            // Adds six entries, two per border type; BorderStyleMenuItem decides which three are
            // visible.
            AddStyleSubMenu(styleMenuItem as ToolStripMenuItem, imageList);
            Items.Add(styleMenuItem);

            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resource.StringEditFont,
                                                           imageList.Images[(int)ImageName.FontDialog],
                                                           menuEditFont_Click);
            Items.Add(item);

            // This entry has no icon.
            item = new ToolStripMenuItem(Properties.Resource.StringEditFontColor, null, menuEditFontColor_Click);
            Items.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.Hide,
                                         imageList.Images[(int)ImageName.Hide],
                                         menuHide_Click);
            Items.Add(item);
        }

        /// <summary>
        /// Each value is the position of an image in the list returned by AddIconImageList, so the
        /// two orders must stay in step; for example FontDialog is 7 and selects the eighth image
        /// added.
        /// </summary>
        public enum ImageName
        {
            Hide,
            BorderNone,
            BorderNoneChecked,
            BorderLine,
            BorderLineChecked,
            BorderShadow,
            BorderShadowChecked,
            FontDialog,
            Font
        }

        /// <summary>
        /// Static and builds a new EcoImagelist and ImageList on every call, copying nine 16x16
        /// images in exactly the ImageName order.
        /// </summary>
        public static ImageList AddIconImageList()
        {
            var imageList = new EcoImagelist();
            var myImageList = new ImageList
                                  {
                                      Images =
                                          {
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.Hide],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderNone],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderNoneChecked],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderLine],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderLineChecked],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderShadow],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.BorderShadowChecked],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.FontDialog],
                                              imageList.Images16x16[(int)EcoImagelist.Image16x16Name.Font]
                                          }
                                  };

            return myImageList;
        }

        /// <summary>
        /// Reacts only when the sender is a TextBox. Return copies its text into the plot's Title,
        /// redraws and resets; Escape resets without changing anything. Other keys are ignored.
        /// </summary>
        private void control_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;
                if (e.KeyCode == Keys.Return)
                {
                    _nplot.Title = textBox.Text;
                    _nplot.Refresh(false);
                    // Called after Refresh because Reset sets _nplot to null.
                    Reset();
                }

                if (e.KeyCode == Keys.Escape)
                {
                    Reset();
                }
            }
        }

        /// <summary>
        /// Does nothing once _nplot is null, so repeated calls do no harm. The control is removed
        /// while the plot reference still exists, because the removal goes through the plot's
        /// Controls collection.
        /// </summary>
        public void Reset()
        {
            if (_nplot != null)
            {
                if (_control != null)
                {
                    _nplot.Controls.Remove(_control);
                    // Unhooked so the detached control no longer calls back into this menu.
                    _control.KeyUp -= control_KeyUp;
                    _control = null;
                }

                _nplot = null;
            }
        }

        /// <summary>
        /// Both branches add eight entries, so PositionMenuItem can use the same indices. For an
        /// NPlot3DPlot, each of the four corner entries follows a hidden placeholder, which puts
        /// them at indices 1, 3, 5 and 7. Those are the indices the switch uses for the four "In"
        /// positions, and the corner entries call the same "In" handlers. Otherwise entries
        /// alternate Out and In, from TopLeftOut at 0 to BottomRightIn at 7.
        /// </summary>
        private void AddPositionSubMenu(ToolStripMenuItem posMenuItem)
        {
            if (_nplot is NPlot3DPlot)
            {
                posMenuItem.DropDownItems.Add(GetInvisibleMenuItem());

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopLeft,
                                                                    null, menuPositionTopLeftIn_Click));

                posMenuItem.DropDownItems.Add(GetInvisibleMenuItem());

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopRight,
                                                                    null, menuPositionTopRightIn_Click));

                posMenuItem.DropDownItems.Add(GetInvisibleMenuItem());

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomLeft,
                                                                    null, menuPositionBottomLeftIn_Click));

                posMenuItem.DropDownItems.Add(GetInvisibleMenuItem());

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomRight,
                                                                    null, menuPositionBottomRightIn_Click));
            }
            else
            {
                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopLeftOut,
                                                                    null, menuPositionTopLeftOut_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopLeftIn,
                                                                    null, menuPositionTopLeftIn_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopRightOut,
                                                                    null, menuPositionTopRightOut_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionTopRightIn,
                                                                    null, menuPositionTopRightIn_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomLeftOut,
                                                                    null, menuPositionBottomLeftOut_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomLeftIn,
                                                                    null, menuPositionBottomLeftIn_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomRightOut,
                                                                    null, menuPositionBottomRightOut_Click));

                posMenuItem.DropDownItems.Add(new ToolStripMenuItem(Properties.Resource.PositionBottomRightIn,
                                                                    null, menuPositionBottomRightIn_Click));
            }
        }

        /// <summary>
        /// Empty and hidden; it only fills an index slot so the visible 3D entries line up with the
        /// position switch.
        /// </summary>
        private ToolStripMenuItem GetInvisibleMenuItem()
        {
            return new ToolStripMenuItem(String.Empty) {Visible = false};
        }

        /// <summary>
        /// Keeps its own reference to the plot, so clearing the outer _nplot in Reset does not
        /// affect it.
        /// </summary>
        public class PositionMenuItem : ToolStripMenuItem
        {
            private readonly IPeldaDor _nplot;

            public PositionMenuItem(IPeldaDor nplot, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _nplot = nplot;
            }

            /// <summary>
            /// Clears every check mark, then checks the single entry whose index matches the plot's
            /// current LegendPosition. If the value is not one of the eight cases, nothing is
            /// checked.
            /// </summary>
            protected override void OnDropDownOpened(EventArgs e)
            {
                foreach (var o in DropDownItems)
                {
                    var menuItem = o as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Checked = false;
                    }
                }

                // Example: TopRightIn checks index 3, which is "TopRight" on a 3D plot and
                // "TopRightIn" otherwise.
                switch (_nplot.LegendPosition)
                {
                    case PositionLegend.TopLeftOut:
                        ((ToolStripMenuItem) DropDownItems[0]).Checked = true;
                        break;

                    case PositionLegend.TopLeftIn:
                        ((ToolStripMenuItem) DropDownItems[1]).Checked = true;
                        break;

                    case PositionLegend.TopRightOut:
                        ((ToolStripMenuItem) DropDownItems[2]).Checked = true;
                        break;

                    case PositionLegend.TopRightIn:
                        ((ToolStripMenuItem) DropDownItems[3]).Checked = true;
                        break;

                    case PositionLegend.BottomLeftOut:
                        ((ToolStripMenuItem) DropDownItems[4]).Checked = true;
                        break;

                    case PositionLegend.BottomLeftIn:
                        ((ToolStripMenuItem) DropDownItems[5]).Checked = true;
                        break;

                    case PositionLegend.BottomRightOut:
                        ((ToolStripMenuItem) DropDownItems[6]).Checked = true;
                        break;

                    case PositionLegend.BottomRightIn:
                        ((ToolStripMenuItem) DropDownItems[7]).Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// This handler and the seven that follow each set one PositionLegend value and redraw
        /// without a full refresh.
        /// </summary>
        private void menuPositionTopLeftOut_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.TopLeftOut;
            _nplot.Refresh(false);
        }

        private void menuPositionTopRightOut_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.TopRightOut;
            _nplot.Refresh(false);
        }

        private void menuPositionBottomLeftOut_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.BottomLeftOut;
            _nplot.Refresh(false);
        }

        private void menuPositionBottomRightOut_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.BottomRightOut;
            _nplot.Refresh(false);
        }

        private void menuPositionTopLeftIn_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.TopLeftIn;
            _nplot.Refresh(false);
        }

        private void menuPositionTopRightIn_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.TopRightIn;
            _nplot.Refresh(false);
        }

        private void menuPositionBottomLeftIn_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.BottomLeftIn;
            _nplot.Refresh(false);
        }

        private void menuPositionBottomRightIn_Click(object sender, EventArgs e)
        {
            _nplot.LegendPosition = PositionLegend.BottomRightIn;
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Adds, for each border type in the order None, Line, Shadow, a plain entry followed by a
        /// pre-checked entry with the "Checked" icon. Both share the same text and handler, giving
        /// indices 0 to 5.
        /// </summary>
        private void AddStyleSubMenu(ToolStripMenuItem styleMenuItem, ImageList icons)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resource.BorderStyleNone,
                                                           icons.Images[(int)ImageName.BorderNone],
                                                           menuBorderNone_Click);
            styleMenuItem.DropDownItems.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.BorderStyleNone,
                                         icons.Images[(int)ImageName.BorderNoneChecked],
                                         menuBorderNone_Click) {Checked = true};
            styleMenuItem.DropDownItems.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.BorderStyleLine,
                                         icons.Images[(int)ImageName.BorderLine],
                                         menuBorderLine_Click);
            styleMenuItem.DropDownItems.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.BorderStyleLine,
                                         icons.Images[(int)ImageName.BorderLineChecked],
                                         menuBorderLine_Click) {Checked = true};
            styleMenuItem.DropDownItems.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.BorderStyleShadow,
                                         icons.Images[(int)ImageName.BorderShadow],
                                         menuBorderShadow_Click);
            styleMenuItem.DropDownItems.Add(item);

            item = new ToolStripMenuItem(Properties.Resource.BorderStyleShadow,
                                         icons.Images[(int)ImageName.BorderShadowChecked],
                                         menuBorderShadow_Click) {Checked = true};
            styleMenuItem.DropDownItems.Add(item);
        }

        /// <summary>
        /// Each of the three border handlers sets one BorderType and redraws.
        /// </summary>
        private void menuBorderNone_Click(object sender, EventArgs e)
        {
            _nplot.LegendBorderStyle = LanvaVan.NPlot.LegendBase.BorderType.None;
            _nplot.Refresh(false);
        }

        private void menuBorderLine_Click(object sender, EventArgs e)
        {
            _nplot.LegendBorderStyle = LanvaVan.NPlot.LegendBase.BorderType.Line;
            _nplot.Refresh(false);
        }

        private void menuBorderShadow_Click(object sender, EventArgs e)
        {
            _nplot.LegendBorderStyle = LanvaVan.NPlot.LegendBase.BorderType.Shadow;
            _nplot.Refresh(false);
        }

        /// <summary>
        /// Shows the checked variant for the current border style and the plain variants for the
        /// other two, so three of the six entries are visible at a time.
        /// </summary>
        public class BorderStyleMenuItem : ToolStripMenuItem
        {
            private readonly IPeldaDor _nplot;

            public BorderStyleMenuItem(IPeldaDor nplot, string text, EventHandler callback)
                : base(text, null, callback)
            {
                _nplot = nplot;
            }

            /// <summary>
            /// Hides every entry first. An unknown BorderType therefore leaves the dropdown empty.
            /// </summary>
            protected override void OnDropDownOpened(EventArgs e)
            {
                foreach (var o in DropDownItems)
                {
                    var menuItem = o as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Visible = false;
                    }
                }

                // Example: with Line current, indices 0 (None), 3 (Line, checked) and 4 (Shadow)
                // are shown.
                switch (_nplot.LegendBorderStyle)
                {
                    case LanvaVan.NPlot.LegendBase.BorderType.None:
                        ((ToolStripMenuItem) DropDownItems[1]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[2]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[4]).Visible = true;
                        break;

                    case LanvaVan.NPlot.LegendBase.BorderType.Line:
                        ((ToolStripMenuItem) DropDownItems[0]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[3]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[4]).Visible = true;
                        break;

                    case LanvaVan.NPlot.LegendBase.BorderType.Shadow:
                        ((ToolStripMenuItem) DropDownItems[0]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[2]).Visible = true;
                        ((ToolStripMenuItem) DropDownItems[5]).Visible = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The dialog opens with the legend's current font; colour selection is turned off because
        /// text colour has its own entry.
        /// </summary>
        private void menuEditFont_Click(object sender, EventArgs e)
        {
            var dlg = new FontDialog
                {
                    Font = _nplot.LegendFont,
                    ShowColor = false
                };
            // Any result other than Cancel applies the chosen font.
            if (dlg.ShowDialog() != DialogResult.Cancel)
            {
                _nplot.LegendFont = dlg.Font;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// The dialog is seeded with the legend colour and the plot's custom colours. Both are
        /// written back on acceptance, so custom colours carry over to later colour dialogs.
        /// </summary>
        private void menuEditFontColor_Click(object sender, EventArgs e)
        {
            var dialog = new ColorDialog
                            {
                                Color = _nplot.LegendTextColor,
                                CustomColors = _nplot.CustomColors
                            };

            if (dialog.ShowDialog() != DialogResult.Cancel)
            {
                _nplot.LegendTextColor = dialog.Color;
                _nplot.CustomColors = dialog.CustomColors;
                _nplot.Refresh(false);
            }
        }

        /// <summary>
        /// Sets ShowLegend to false; this menu has no entry that shows the legend again.
        /// </summary>
        private void menuHide_Click(object sender, EventArgs e)
        {
            _nplot.ShowLegend = false;
            _nplot.Refresh(false);
        }
    }
}
