using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Graphics;
using LanvaVan.NPlot.P3D;
using LanvaVan.Properties;

namespace LanvaVan.Graphics.ContextMenus
{
	/// <summary>
	/// Three-dimensional chart menu. Items are added in the constructor in the same order as
	/// ItemIndicator, so OnOpening can find them by casting an enum value to an index.
	/// </summary>
	public class NPlot3DContextMenuStripChart : NPlotContextMenuStripChart
	{
		/// <summary>
		/// The values are positions in Items. Inserting, removing or reordering an item in the
		/// constructor without changing this enum makes OnOpening cast the wrong item.
		/// </summary>
		public enum ItemIndicator
		{
			Dimensions,
			EnableRotation,
			EnableStepThroughData,
			EnableDatasetSelection,
			Separator1,
			Grid,
			PlotStyle,
			ProjectionStyle,
			Formatting,
			ShowLegend,
			ShowTitle,
			Print,
			PrintPreview,
			CopyToClipboard,
			CopyDataToClipBoard,
			SaveImage
		};
		/// <summary>
		/// A menu item used to control the perspective/orthogonal projection type. 
		/// </summary>
		public class OrthogonalMenuItem : ToolStripMenuItem
		{
			private readonly IPeldaDor _nplot;
			private readonly Image _checked;
			private readonly Image _unchecked;

			/// <summary>
			/// The flag is static, so it is shared by every instance of this item type. While one
			/// instance is painting, a nested paint of any other instance of the same type returns
			/// without drawing.
			/// </summary>
			static private bool _paintOnce;

			public OrthogonalMenuItem(IPeldaDor nplot, String text, EventHandler callback, Image uncheck, Image check)
				: base(text, null, callback)
			{
				_nplot = nplot;
				_checked = check;
				_unchecked = uncheck;
			}

			/// <summary>
			/// Describes what to do when a Paint event occurs. 
			/// </summary>
			/// <param name="e">An PaintEventArgs that contains the event data.</param>
			protected override void OnPaint(PaintEventArgs e)
			{
				// Setting Checked and Image can trigger another paint. The flag stops that nested
				// call from repeating the work.
				if (_paintOnce) return;
				_paintOnce = true;

				// The check mark and image are reset from the plot on every paint, so they follow
				// projection changes made outside the menu.
				Checked = (_nplot.ProjectionType == ProjectionType.Orthogonal);

				if (Checked)
					Image = _checked;
				else
					Image = _unchecked;
				base.OnPaint(e);

				_paintOnce = false;
			}
		}

		/// <summary>
		/// A menu item used to control the perspective/orthogonal projection type. 
		/// </summary>
		public class PerspectiveMenuItem : ToolStripMenuItem
		{
			private readonly IPeldaDor _nplot;
			private readonly Image _checked;
			private readonly Image _unchecked;

			static private bool _paintOnce;

			public PerspectiveMenuItem(IPeldaDor nplot, String text, EventHandler callback, Image uncheck, Image check)
				: base(text, null, callback)
			{
				_nplot = nplot;
				_checked = check;
				_unchecked = uncheck;
			}

			/// <summary>
			/// Describes what to do when a Paint event occurs. 
			/// </summary>
			/// <param name="e">An PaintEventArgs that contains the event data.</param>
			protected override void OnPaint(PaintEventArgs e)
			{
				// This guards against nested paints in the same way as OrthogonalMenuItem, using a
				// flag of its own.
				if (_paintOnce) return;
				_paintOnce = true;

				Checked = (_nplot.ProjectionType == ProjectionType.Perspective);

				if (Checked)
					Image = _checked;
				else
					Image = _unchecked;
				base.OnPaint(e);

				_paintOnce = false;
			}
		}

		/// <summary>
		/// A menu item used to control the plot projection on coordinate planes. 
		/// </summary>
		public class AxesProjectionMenuItem : ToolStripMenuItem
		{
			private readonly NPlot3DPlot _nplot;
			private readonly Image _checked;
			private readonly Image _unchecked;

			static private bool _paintOnce;

			public AxesProjectionMenuItem(NPlot3DPlot nplot, String text, EventHandler callback, Image uncheck, Image check)
				: base(text, null, callback)
			{
				_nplot = nplot;
				_checked = check;
				_unchecked = uncheck;
			}

			/// <summary>
			/// Describes what to do when a Paint event occurs. 
			/// </summary>
			/// <param name="e">An PaintEventArgs that contains the event data.</param>
			protected override void OnPaint(PaintEventArgs e)
			{
				// This guards against nested paints in the same way as the projection items, using
				// a flag of its own.
				if (_paintOnce) return;
				_paintOnce = true;

				// This item reads ProjectionOnAxes, so it needs the concrete NPlot3DPlot type
				// rather than IPeldaDor.
				Checked = _nplot.ProjectionOnAxes;

				if (Checked)
					Image = _checked;
				else
					Image = _unchecked;
				base.OnPaint(e);

				_paintOnce = false;
			}
		}

		/// <summary>
		/// A menu item used to control the plot projection type. 
		/// </summary>
		public class PlotProjectionMenuItem : ToolStripMenuItem
		{
			private readonly IPeldaDor _nplot;

			public PlotProjectionMenuItem(IPeldaDor nplot, String text, EventHandler callback)
				: base(text, null, callback)
			{
				_nplot = nplot;
			}

			/// <summary>
			/// Checks the item matching the current projection type when the drop down opens. 
			/// </summary>
			protected override void OnDropDownOpened(EventArgs e)
			{
				//check the appropriatly item in the drop down list
				if (_nplot.ProjectionType == ProjectionType.Orthogonal)
				{
					((ToolStripMenuItem)DropDownItems[0]).Checked = true;
					((ToolStripMenuItem)DropDownItems[1]).Checked = false;
				}
				else
				{
					((ToolStripMenuItem)DropDownItems[1]).Checked = true;
					((ToolStripMenuItem)DropDownItems[0]).Checked = false;
				}
				// Checks are set before the base call so the drop down shows the current state
				// when it opens. Any type other than Orthogonal checks the second entry.
				base.OnDropDownOpened(e);
			}
		}

		/// <summary>
		/// Invoked when the context menu is opened. Checks the current settings and reflects that in the opened menu. 
		/// </summary>
		protected override void OnOpening(CancelEventArgs e)
		{
			((ToolStripMenuItem)Items[(int)ItemIndicator.EnableRotation]).Checked = (_nplot.InteractionMode == InteractionMode.ZoomOrRotate);
			((ToolStripMenuItem)Items[(int)ItemIndicator.EnableStepThroughData]).Checked = (_nplot.InteractionMode == InteractionMode.StepThroughData);

			// The rotation and stepping items are refreshed here because the interaction mode can
			// change through other paths while the menu is closed.
			base.OnOpening(e);
		}

		/// <summary>
		/// This shadows any plot field in the base class with the concrete three-dimensional type.
		/// </summary>
		private readonly NPlot3DPlot _nplot;
		/// <summary>
		/// Holds the interaction mode to restore after a text note has been placed or cancelled.
		/// </summary>
		InteractionMode _savedInteractionMode;

		public NPlot3DContextMenuStripChart(NPlot3DPlot nplot) : base(nplot, false)
		{
			_nplot = nplot;

			ImageList icons = AddIconImageList();

			var dimensionMenuItem = new ToolStripMenuItem(LanvaVan.Properties.Resource.Dimensions);
			AddDimensionSubMenu(dimensionMenuItem, icons);
			
			Items.Add(dimensionMenuItem);

			// The numbers are icon indices into the list returned by AddIconImageList. Each item
			// takes the unchecked image first and the checked image second.
			dimensionMenuItem = new ZoomOrRotateMenuItem(nplot, LanvaVan.Properties.Resource.StringEnableRotation, rotateEnable_Click, icons.Images[46], icons.Images[47]);
			Items.Add(dimensionMenuItem);

			dimensionMenuItem = new StepThroughMenuItem(nplot, LanvaVan.Properties.Resource.StepThroughData, stepThroughData_Click, icons.Images[38], icons.Images[39]);
			Items.Add(dimensionMenuItem);

			// This separator keeps the place of ItemIndicator.Separator1.
			Items.Add(new ToolStripSeparator());

			dimensionMenuItem = new PlotGridMenuItem(nplot, Resource.Grid, null);
			dimensionMenuItem.Image = icons.Images[40];
			AddGridSubMenu(dimensionMenuItem);
			Items.Add(dimensionMenuItem);

			dimensionMenuItem = new PlotBackgroundMenuItem(nplot, Resource.PlotBackground, null);
			AddBackgroundSubMenu(dimensionMenuItem);
			Items.Add(dimensionMenuItem);
			
			//projection
			dimensionMenuItem = new PlotProjectionMenuItem(nplot, Resource.Projection, null);
			// The projection submenu must be built after _nplot is assigned, because it reads
			// _nplot instead of its parameter.
			AddPlotProjectionSubMenu(dimensionMenuItem, icons);
			Items.Add(dimensionMenuItem);

			dimensionMenuItem = new ToolStripMenuItem(LanvaVan.Properties.Resource.StringShow);
			AddShowMenu(nplot, dimensionMenuItem);
			Items.Add(dimensionMenuItem);

			//common
			AddCommonOptions(Items, icons);
		}

		protected void AddShowMenu(NPlot3DPlot nplot, ToolStripMenuItem showMenuItem)
		{
			ToolStripMenuItem item = new PlotShowLegendMenuItem(nplot, LanvaVan.Properties.Resource.StringShowLegend, new EventHandler(menuShowLegend_Click));
			showMenuItem.DropDownItems.Add(item);

			item = new PlotShowTitleMenuItem(nplot, LanvaVan.Properties.Resource.StringShowTitle, new EventHandler(menuShowTitle_Click));
			showMenuItem.DropDownItems.Add(item);
		}

		protected void AddDimensionSubMenu(ToolStripMenuItem dimensionMenuItem, ImageList icons)
		{
			// The F4 and F12 shortcuts shown here are also handled in OnKeyUp, so that the keys
			// work while the menu is closed.
			ToolStripMenuItem resetItem = new ToolStripMenuItem(Resource.OriginalDimensions, icons.Images[35], new EventHandler(menuResetRotation_Click), Keys.F4);
			dimensionMenuItem.DropDownItems.Add(resetItem);

			resetItem = new ToolStripMenuItem(LanvaVan.Properties.Resource.StringRestoreUserDimensions, null, new EventHandler(menuRestoreUserDimensions_Click), Keys.F12);
			dimensionMenuItem.DropDownItems.Add(resetItem);

			resetItem = new ToolStripMenuItem(LanvaVan.Properties.Resource.StringSaveUserDimensions, null, new EventHandler(menuSaveUserDimensions_Click), Keys.F12 | Keys.Shift);
			dimensionMenuItem.DropDownItems.Add(resetItem);
		}

		/// <summary>
		/// Creates the plot projection submenu.
		/// </summary>
		/// <param name="menuItem"></param>
		/// <param name="icons"></param>
		private void AddPlotProjectionSubMenu(ToolStripMenuItem menuItem, ImageList icons)
		{
			ToolStripMenuItem item = new OrthogonalMenuItem(_nplot, Resource.Orthogonal, new EventHandler(menuProjectionOrthogonal_Click), icons.Images[48], icons.Images[49]);
			// This sets the initial state. OnPaint and OnDropDownOpened keep it current later.
			item.Checked = (_nplot.ProjectionType == ProjectionType.Orthogonal);
			menuItem.DropDownItems.Add(item);

			item = new PerspectiveMenuItem(_nplot, Resource.Perspective, new EventHandler(menuProjectionPerspective_Click), icons.Images[50], icons.Images[51]);
			item.Checked = (_nplot.ProjectionType == ProjectionType.Perspective);
			menuItem.DropDownItems.Add(item);
			//separator
			menuItem.DropDownItems.Add(new ToolStripSeparator());


			// No images are passed here, so painting sets Image to null whether the item is
			// checked or not.
			item = new AxesProjectionMenuItem(_nplot, "Data projection on axes", new EventHandler(menuAxesProjection_Click), null, null);
			item.Checked = _nplot.ProjectionOnAxes;
			menuItem.DropDownItems.Add(item);

			var textItem = new ToolStripTextBox("Data projection visibility");
			textItem.ToolTipText = "Data projection visibility value [0..255]";
			textItem.Text = _nplot.ProjectionAlphaValue.ToString();
			textItem.AcceptsReturn = false;
			textItem.AcceptsTab = false;
			menuItem.DropDownItems.Add(textItem);

			textItem.TextChanged += new EventHandler(item_TextChanged);
			textItem.LostFocus += new EventHandler(item_LostFocus);
		}

		/// <summary>
		/// Keeps only the digits and clamps the result to 0..255. For example, "3a00" becomes
		/// "300", which is clamped to "255". Text with no digits becomes "0". An empty box is left
		/// empty.
		/// </summary>
		void item_TextChanged(object sender, EventArgs e)
		{
			string parsedDigit = string.Empty;

			if (string.IsNullOrEmpty(((ToolStripItem)sender).Text))
				return;

			foreach (char item in ((ToolStripItem)sender).Text)
				if (char.IsDigit(item))
					parsedDigit += item;

			int parsedVal;
			if (!int.TryParse(parsedDigit, out parsedVal))
				parsedVal = parsedDigit.Length == 0 ? 0 : 255;
			if (parsedVal > 255)
				parsedVal = 255;

			// Text is rewritten only when it differs. Assigning Text raises TextChanged again, and
			// the second pass finds the text already normalized.
			if (((ToolStripItem)sender).Text != parsedVal.ToString())
				((ToolStripItem)sender).Text = parsedVal.ToString();
		}

		/// <summary>
		/// The value is applied only when focus leaves the box, not on each keystroke. The text is
		/// normalized first. An empty box fails the parse and leaves the plot value unchanged.
		/// </summary>
		void item_LostFocus(object sender, EventArgs e)
		{
			item_TextChanged(sender, e);
			int item;
			if (!int.TryParse(((ToolStripItem)sender).Text, out item))
				return;
			_nplot.ProjectionAlphaValue = item;
			_nplot.Refresh(false);
		}


		/// <summary>
		/// Implementation of OnKeyUp required to process keyboard short cut keys.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.F4:
					menuResetRotation_Click(sender, e);
					break;
				// With Shift held, F12 saves the view. Without Shift, it restores the saved view.
				case Keys.F12: //restore
					if (_nplot.IsShiftKeyDown)
						menuSaveUserDimensions_Click(sender, e);
					else
						menuRestoreUserDimensions_Click(sender, e);
					break;
			}
		}

		void menuProjectionOrthogonal_Click(object sender, EventArgs e)
		{
			_nplot.ProjectionType = ProjectionType.Orthogonal;
			_nplot.Refresh(false);
		}

		void menuProjectionPerspective_Click(object sender, EventArgs e)
		{
			_nplot.ProjectionType = ProjectionType.Perspective;
			_nplot.Refresh(false);
		}

		void menuAxesProjection_Click(object sender, EventArgs e)
		{
			_nplot.ProjectionOnAxes = !_nplot.ProjectionOnAxes;
			_nplot.Refresh(false);
		}

		/// <summary>
		/// _ignoreMouseModeChange stays set while the mode is switched to Point, so StopAddingItem
		/// does not treat that switch as the end of text placement.
		/// </summary>
		void menuAddFixedTextItem_Click(object sender, EventArgs e)
		{
			_savedInteractionMode = _nplot.InteractionMode;
			_ignoreMouseModeChange = true;
			_nplot.InteractionMode = InteractionMode.Point;
			_ignoreMouseModeChange = false;
			_drawingMode = DrawingMode.FixedText;


			//React to the mouse click
			_nplot.SinglePointEvent += new SinglePointEventHandler(PointToDrawEvent);

			//Ensure the cursor is a cross instead of an arrow.
			_nplot.Cursor = System.Windows.Forms.Cursors.Cross;
		}

		/// <summary>
		/// The handler unsubscribes first, so each menu click accepts exactly one point. A delegate
		/// built from the same method and target compares equal, so the removal works.
		/// </summary>
		void PointToDrawEvent(object sender, SelectPointsEventArgs e)
		{
			//Unregister the local handler for the single point selection event.
			_nplot.SinglePointEvent -= new SinglePointEventHandler(PointToDrawEvent);

			//no item found, finish
			if (e.ListRelative == null || e.ListRelative.Length == 0)
				return;

			//We've got a point, so do what we're supposed to:
			if (e.ListRelative.Length == 1 && _adding == false)
			{
				//Define a text box to retrieve the text to add.
				TextBox txt = new TextBox();

				//Because the string marked will be the tag, we cache the position of the item in the tag of the
				//text box.
				DrawingMode mode = _drawingMode;
				switch (mode)
				{
					case DrawingMode.FixedText:
						// The relative position is kept in Tag and read back when Return is
						// pressed.
						txt.Tag = e.ListRelative[0];
						break;
					default:
						// Only FixedText is set by this class, so any other mode reaching this
						// point throws.
						throw (new Exception("Unknown drawing mode"));
				}

				//Position the text box at the mouse location.
				txt.Location = new Point(Convert.ToInt32(e.ListPhysical[0].X), Convert.ToInt32(e.ListPhysical[0].Y));

				//Register for events on the keydown event of the text box.
				txt.KeyUp += new KeyEventHandler(addtext_KeyUp);

				//Add the text box to the plot surface
				_nplot.Controls.Add(txt);

				//Flag addition is in progress.
				_adding = true;

				//Restore the cursor to it's arrow
				_nplot.Cursor = System.Windows.Forms.Cursors.Arrow;
				txt.Focus();
			}
			_nplot.OnInteractionOccured(this);
		}

		private void StopAddingItem()
		{
			if (_ignoreMouseModeChange)
				return;

			_drawingMode = DrawingMode.None;
			_adding = false;

			// This removes every child control of the plot, not only the note text box.
			_nplot.Controls.Clear();
			_nplot.InteractionMode = _savedInteractionMode;
		}

		private void addtext_KeyUp(object sender, KeyEventArgs e)
		{
			if (sender is TextBox)
			{
				TextBox txt = sender as TextBox;

				if (e.KeyCode == Keys.Return)
				{
					_nplot.Controls.Remove(txt);

					// The cast depends on Tag holding the XYPosition set in PointToDrawEvent.
					LanvaVan.Utils.XYPosition pos = (LanvaVan.Utils.XYPosition)txt.Tag;

					//Add the item at the mouse location.
					if (_drawingMode == DrawingMode.Text)
						_nplot.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.Text, pos, TagName, txt.Text, Color.Black);
					else if (_drawingMode == DrawingMode.ArrowText)
						_nplot.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowText, pos, TagName, txt.Text, Color.Black);
					else if (_drawingMode == DrawingMode.FixedText)
						_nplot.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.FixedText, pos, TagName, txt.Text, Color.Black);

					_nplot.Refresh();

					//Clear flag.
					_adding = false;
				}
				else if (e.KeyCode == Keys.Escape)
				{
					//Escape pressed - just remove the text box by not adding the text.
					_nplot.Controls.Remove(txt);
					_adding = false;
				}
			}
			// The saved mode is restored after every key release in the box, not only after Return
			// or Escape.
			_nplot.InteractionMode = _savedInteractionMode;
		}

		private void menuResetRotation_Click(object sender, EventArgs e)
		{
			_nplot.ResetViewMatrix();
			_nplot.Refresh(false);
		}

		private void menuRestoreUserDimensions_Click(object sender, EventArgs e)
		{
			_nplot.RestoreUserViewMatrix();
		}

		private void menuSaveUserDimensions_Click(object sender, EventArgs e)
		{
			_nplot.SaveUserViewMatrix();
		}

		private void rotateEnable_Click(object sender, EventArgs e)
		{
			// This toggles between ZoomOrRotate and None. Turning rotation off from any other mode
			// switches to ZoomOrRotate instead.
			if (_nplot.InteractionMode == InteractionMode.ZoomOrRotate)
				_nplot.InteractionMode = InteractionMode.None;
			else
				_nplot.InteractionMode = InteractionMode.ZoomOrRotate;
		}

		private void _nplot_LeftMouseModeChanged(object sender, EventArgs e)
		{

		}
	}

	public class ZoomEnabledEventArgs : EventArgs
	{
		public bool Enabled;
		public ZoomEnabledEventArgs(bool enabled)
		{
			Enabled = enabled;
		}
	}
}
