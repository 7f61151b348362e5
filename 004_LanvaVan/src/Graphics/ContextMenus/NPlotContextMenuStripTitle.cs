/*
 * A context menu for a plot's title. It offers a disabled header, then items to edit the title and
 * subtitle text, the font, the color, the title position and the title's visibility. Text editing
 * is inline: an EditControl2Lines is placed on the plot and filled with the current title and
 * subtitle. Enter commits both lines and Escape discards them. Reset removes the control, detaches
 * its handlers and clears the _selectionInitiated flag. The font and color items use the standard
 * dialogs and leave the plot unchanged on Cancel. Each change ends with _nplot.Refresh(false).
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using LanvaVan.NPlot;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Properties;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;

namespace LanvaVan.Graphics.ContextMenus
{
	public class NPlotContextMenuStripTitle : System.Windows.Forms.ContextMenuStrip
	{
		#region Attributes and properties

		/// <summary>
		/// The constructor fills this with an "as" cast, so it is null when the object passed in is
		/// not an NPlotSurface. Every handler dereferences it without a check.
		/// </summary>
		private readonly NPlotSurface _nplot = null;
		private Control _control = null;
		/// <summary>
		/// Set while the inline edit control is on the plot, so a second Edit Title click does
		/// nothing. Reset is the only place that clears it.
		/// </summary>
		private bool _selectionInitiated = false;

		/// <summary>
		/// Offset in pixels of the edit control from the top-left corner of the plot area.
		/// </summary>
		private readonly int _controlPadding = 20;

		/// <summary>
		/// The order of these names must match the order in which AddIconImageList adds images,
		/// because the constructor casts a name to an int to index the list.
		/// </summary>
		public enum ImageName
		{
			Font, FontDialog, Hide, TextColor
		}
		#endregion

		#region Construction
		public NPlotContextMenuStripTitle(IPeldaDor nplot)
		{
			_nplot = nplot as NPlotSurface;

			ToolStripItem mi;
			ImageList icons = AddIconImageList();

			// title
			mi = new ToolStripMenuItem();
			mi.Text = Resource.Title;
			// The first item only shows a caption and cannot be clicked.
			mi.Enabled = false;
			this.Items.Add(mi);

			this.Items.Add(new ToolStripSeparator());

			// edit title
			mi = new ToolStripMenuItem(Resource.StringEditTitle, icons.Images[(int)ImageName.Font],
				new System.EventHandler(menuEditTitle_Click));
			this.Items.Add(mi);

			// edit font type
			mi = new ToolStripMenuItem(Resource.StringEditFont, icons.Images[(int)ImageName.FontDialog],
				new System.EventHandler(menuEditFont_Click));
			this.Items.Add(mi);

			// edit font color
			mi = new ToolStripMenuItem(Resource.StringEditFontColor, null,
				new System.EventHandler(menuEditFontColor_Click));
			this.Items.Add(mi);

			// edit position
			mi = new PositionMenuItem(_nplot, Resource.Position, null, null);
			// The position item is a PositionMenuItem, so it can tick the current position when
			// its drop-down opens. AddPositionSubMenu adds the left, center and right entries in
			// the index order that item depends on.
			AddPositionSubMenu((ToolStripMenuItem)mi);
			this.Items.Add(mi);

			// hide
			mi = new ToolStripMenuItem(Resource.Hide, icons.Images[(int)ImageName.Hide],
				new System.EventHandler(menuHide_Click));
			this.Items.Add(mi);
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Creates the ImageList for the contextmenu icons.
		/// </summary>
		public static ImageList AddIconImageList()
		{
			EcoImagelist icons = new EcoImagelist();

			// Four images, in ImageName order, are taken from the shared 16x16 set.
			ImageList il = new ImageList();
			il.Images.Add(icons.Images16x16[47]);
			il.Images.Add(icons.Images16x16[48]);
			il.Images.Add(icons.Images16x16[80]);
			il.Images.Add(icons.Images16x16[119]);

			return il;
		}
		#endregion

		#region Methods
		void menuEditTitle_Click(object sender, EventArgs e)
		{
			// Ignores the click while an edit control is already shown.
			if (_selectionInitiated)
				return;

			_control = new EditControl2Lines();
			// The control sits inside the cached plot area, offset by the padding. A plot area at
			// left 40, top 30 puts it at (60, 50).
			_control.Location = new Point(_nplot.InnerPlotSurface.PlotAreaBoundingBoxCache.Left + _controlPadding, _nplot.InnerPlotSurface.PlotAreaBoundingBoxCache.Top + _controlPadding);
			_control.KeyUp += new KeyEventHandler(controlTitle_KeyUp);
			((EditControl2Lines)_control).LabelText = Resource.StringChangeTitle + ":";

			// A null title or subtitle is shown as an empty box.
			if (string.IsNullOrEmpty(_nplot.Title))
				((EditControl2Lines)_control).Text1 = string.Empty;
			else
				((EditControl2Lines)_control).Text1 = _nplot.Title;

			if (string.IsNullOrEmpty(_nplot.SubTitle))
				((EditControl2Lines)_control).Text2 = string.Empty;
			else
				((EditControl2Lines)_control).Text2 = _nplot.SubTitle;

			_nplot.Controls.Add(_control);
			// If the plot clears its controls while editing, Reset runs so this menu does not keep
			// pointing at a control that is already gone.
			_nplot.ControlsCleared += new EventHandler(_nplot_ControlsCleared);
			_selectionInitiated = true;
			_control.Focus();
		}

		void _nplot_ControlsCleared(object sender, EventArgs e)
		{
			Reset();
		}

		void controlTitle_KeyUp(object sender, KeyEventArgs e)
		{
			// Only Enter with an EditControl2Lines commits both lines to the plot. Escape drops
			// the edit without changing anything.
			if (e.KeyCode == Keys.Enter && (_control is EditControl2Lines) )
			{
				_nplot.Title = ((EditControl2Lines)_control).Text1;
				_nplot.SubTitle = ((EditControl2Lines)_control).Text2;
				_nplot.Refresh(false);
				// Delegates built from the same method and target compare equal, so this removes
				// the handler added in menuEditTitle_Click. Reset removes it a second time.
				_control.KeyUp -= new KeyEventHandler(controlTitle_KeyUp);
				Reset();
			}
			if (e.KeyCode == Keys.Escape)
				Reset();
		}

		/// <summary>
		/// Safe to call with no edit open: it then only clears the flag. It also detaches the
		/// ControlsCleared handler, so each edit session subscribes once.
		/// </summary>
		public void Reset()
		{
			if (_control != null)
			{
				_nplot.ControlsCleared -= new EventHandler(_nplot_ControlsCleared);
				_nplot.Controls.Remove(_control);
				_control.KeyUp -= new KeyEventHandler(controlTitle_KeyUp);
				_control = null;
			}
			_selectionInitiated = false;
		}

		/// <summary>
		/// Entry order here is TopLeft, TopCenter, TopRight. PositionMenuItem.OnDropDownOpened
		/// ticks entries by index 0, 1 and 2 in that order.
		/// </summary>
		void AddPositionSubMenu(ToolStripMenuItem posMenuItem)
		{
			// position top left
			ToolStripMenuItem miPosTopLeft = new ToolStripMenuItem(Resource.PositionTopLeft);
			// position top center
			ToolStripMenuItem miPosTopCenter = new ToolStripMenuItem(Resource.PositionTopCenter);
			// position top right
			ToolStripMenuItem miPosTopRight = new ToolStripMenuItem(Resource.PositionTopRight);

			// position top left
			miPosTopLeft.Click += new EventHandler(menuPositionTopLeft_Click);
			posMenuItem.DropDownItems.Add(miPosTopLeft);
			// position top center
			miPosTopCenter.Click += new EventHandler(menuPositionTopCenter_Click);
			posMenuItem.DropDownItems.Add(miPosTopCenter);
			// position top right
			miPosTopRight.Click += new EventHandler(menuPositionTopRight_Click);
			posMenuItem.DropDownItems.Add(miPosTopRight);
		}

		void menuPositionTopLeft_Click(object sender, EventArgs e)
		{
			_nplot.TitlePosition = LanvaVan.NPlot.PositionTitle.TopLeft;
			_nplot.Refresh(false);
		}

		void menuPositionTopCenter_Click(object sender, EventArgs e)
		{
			_nplot.TitlePosition = LanvaVan.NPlot.PositionTitle.TopCenter;
			_nplot.Refresh(false);
		}

		void menuPositionTopRight_Click(object sender, EventArgs e)
		{
			_nplot.TitlePosition = LanvaVan.NPlot.PositionTitle.TopRight;
			_nplot.Refresh(false);
		}

		void menuEditFont_Click(object sender, EventArgs e)
		{
			FontDialog fontDialog = new FontDialog();
			fontDialog.Font = _nplot.TitleFont;
			fontDialog.ShowColor = false;

			// Any result other than Cancel applies the chosen font.
			if (fontDialog.ShowDialog() != DialogResult.Cancel)
			{
				_nplot.TitleFont = fontDialog.Font;
				_nplot.Refresh(false);
			}
		}

		void menuEditFontColor_Click(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			colorDialog.Color = _nplot.TitleColor;
			// Custom colors go in and out through the plot, so colors picked in one dialog show up
			// the next time it is opened.
			colorDialog.CustomColors = _nplot.CustomColors;

			if (colorDialog.ShowDialog() != DialogResult.Cancel)
			{
				_nplot.TitleColor = colorDialog.Color;
				_nplot.CustomColors = colorDialog.CustomColors;
				_nplot.Refresh(false);
			}
		}

		void menuHide_Click(object sender, EventArgs e)
		{
			// Nothing in this menu sets the title visible again.
			_nplot.ShowTitle = false;
			_nplot.Refresh(false);
		}

		#endregion
		
		/// <summary>
		/// A menu item to select the position of the title.
		/// </summary>
		public class PositionMenuItem : ToolStripMenuItem
		{
			private readonly NPlotSurface _nplot;

			public PositionMenuItem(NPlotSurface nplot, string text, Image image, EventHandler callback)
				: base(text, image, callback)
			{
				_nplot = nplot;
			}

			/// <summary>
			/// Clears every tick, then ticks the entry that matches ChartTitle.Position. The
			/// foreach casts every drop-down entry to ToolStripMenuItem, so adding a separator here
			/// would throw. A position other than the three handled leaves all entries unticked.
			/// The item's Click is then raised.
			/// </summary>
			protected override void OnDropDownOpened(EventArgs e)
			{
				foreach (ToolStripMenuItem item in DropDownItems)
					item.Checked = false;

				switch (_nplot.ChartTitle.Position)
				{
					case LanvaVan.NPlot.PositionTitle.TopLeft:
						((ToolStripMenuItem)DropDownItems[0]).Checked = true;
						break;
					case LanvaVan.NPlot.PositionTitle.TopCenter: 
						((ToolStripMenuItem)DropDownItems[1]).Checked = true;
						break;
					case LanvaVan.NPlot.PositionTitle.TopRight: 
						((ToolStripMenuItem)DropDownItems[2]).Checked = true;
						break;
				}
				
				this.OnClick(e);
			}
		}
	}
}
