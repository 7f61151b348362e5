/*
 * A Windows Forms user control that holds two image lists, one of 16-pixel and one of 32-pixel
 * square images, built in InitializeComponent and handed out through read-only properties. For
 * each list, InitializeComponent calls SetImages and then names some of the indices. SetImages
 * loads the list's image strip from the control's resources. When that strip is absent, it fills
 * the list with the same number of blank images of the right size, so every index still exists.
 * The nested enums give a name to each position, and their value ranges have to stay in step with
 * the counts passed to SetImages (123 and 5).
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Utils.Collections.Images
{
	/// <summary>
	/// Summary description for EcoImagelist.
	/// </summary>
	public class EcoImagelist : System.Windows.Forms.UserControl
	{
		#region Designer generated code
		// We have two image lists one for 16x16 images and onf for 32x32 images
		private System.Windows.Forms.ImageList _theImageList16x16;
		/// <summary>
		/// Both lists are created with the components container, so disposing that container also
		/// releases them.
		/// </summary>
		private System.Windows.Forms.ImageList _theImageList32x32;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// After InitializeComponent returns, both fields are set and both lists are filled, so the
		/// properties below never return null.
		/// </summary>
		public EcoImagelist()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Designer generated code
		// Clean up any resources being used
		protected override void Dispose( bool disposing )
		{
			// The components container owns both image lists, so disposing it frees their images
			// too. This is skipped when disposing is false, which is the finalizer path, where
			// managed objects may already be gone.
			if( disposing && ( components != null ) )
				components.Dispose();

			// The base call runs in every case, so the control's own window handle is released
			// even when there is no container.
			base.Dispose( disposing );
		}


		#region Designer generated code
		/// <summary>
		/// SetImages has to run before SetKeyName on each list, because SetKeyName needs an image
		/// at each index it names. The surrounding SuspendLayout and ResumeLayout(false) stop the
		/// control from laying itself out while it is only half built.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EcoImagelist));
			this._theImageList16x16 = new System.Windows.Forms.ImageList(this.components);
			this._theImageList32x32 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// _theImageList16x16
			// 
			SetImages(this._theImageList16x16, resources, "_theImageList16x16.ImageStream", 123, 16);
			this._theImageList16x16.TransparentColor = System.Drawing.Color.Transparent;
			this._theImageList16x16.Images.SetKeyName(0, "Save.png");
			this._theImageList16x16.Images.SetKeyName(1, "");
			this._theImageList16x16.Images.SetKeyName(2, "");
			this._theImageList16x16.Images.SetKeyName(3, "");
			this._theImageList16x16.Images.SetKeyName(4, "");
			this._theImageList16x16.Images.SetKeyName(5, "");
			this._theImageList16x16.Images.SetKeyName(6, "");
			this._theImageList16x16.Images.SetKeyName(7, "");
			this._theImageList16x16.Images.SetKeyName(8, "");
			this._theImageList16x16.Images.SetKeyName(9, "");
			this._theImageList16x16.Images.SetKeyName(10, "");
			this._theImageList16x16.Images.SetKeyName(11, "");
			this._theImageList16x16.Images.SetKeyName(12, "");
			this._theImageList16x16.Images.SetKeyName(13, "");
			this._theImageList16x16.Images.SetKeyName(14, "");
			this._theImageList16x16.Images.SetKeyName(15, "");
			this._theImageList16x16.Images.SetKeyName(16, "");
			this._theImageList16x16.Images.SetKeyName(17, "");
			this._theImageList16x16.Images.SetKeyName(18, "");
			this._theImageList16x16.Images.SetKeyName(19, "");
			this._theImageList16x16.Images.SetKeyName(20, "");
			this._theImageList16x16.Images.SetKeyName(21, "");
			this._theImageList16x16.Images.SetKeyName(22, "");
			this._theImageList16x16.Images.SetKeyName(23, "");
			this._theImageList16x16.Images.SetKeyName(24, "");
			this._theImageList16x16.Images.SetKeyName(25, "");
			this._theImageList16x16.Images.SetKeyName(26, "");
			this._theImageList16x16.Images.SetKeyName(27, "");
			this._theImageList16x16.Images.SetKeyName(28, "");
			this._theImageList16x16.Images.SetKeyName(29, "");
			this._theImageList16x16.Images.SetKeyName(30, "");
			this._theImageList16x16.Images.SetKeyName(31, "");
			this._theImageList16x16.Images.SetKeyName(32, "");
			this._theImageList16x16.Images.SetKeyName(33, "");
			this._theImageList16x16.Images.SetKeyName(34, "");
			this._theImageList16x16.Images.SetKeyName(35, "");
			this._theImageList16x16.Images.SetKeyName(36, "");
			this._theImageList16x16.Images.SetKeyName(37, "");
			this._theImageList16x16.Images.SetKeyName(38, "");
			this._theImageList16x16.Images.SetKeyName(39, "");
			this._theImageList16x16.Images.SetKeyName(40, "");
			this._theImageList16x16.Images.SetKeyName(41, "");
			this._theImageList16x16.Images.SetKeyName(42, "");
			this._theImageList16x16.Images.SetKeyName(43, "");
			this._theImageList16x16.Images.SetKeyName(44, "");
			this._theImageList16x16.Images.SetKeyName(45, "");
			this._theImageList16x16.Images.SetKeyName(46, "");
			this._theImageList16x16.Images.SetKeyName(47, "");
			this._theImageList16x16.Images.SetKeyName(48, "");
			this._theImageList16x16.Images.SetKeyName(49, "");
			this._theImageList16x16.Images.SetKeyName(50, "");
			this._theImageList16x16.Images.SetKeyName(51, "");
			this._theImageList16x16.Images.SetKeyName(52, "");
			this._theImageList16x16.Images.SetKeyName(53, "");
			this._theImageList16x16.Images.SetKeyName(54, "");
			this._theImageList16x16.Images.SetKeyName(55, "");
			this._theImageList16x16.Images.SetKeyName(56, "");
			this._theImageList16x16.Images.SetKeyName(57, "");
			this._theImageList16x16.Images.SetKeyName(58, "");
			this._theImageList16x16.Images.SetKeyName(59, "");
			this._theImageList16x16.Images.SetKeyName(60, "");
			this._theImageList16x16.Images.SetKeyName(61, "");
			this._theImageList16x16.Images.SetKeyName(62, "");
			this._theImageList16x16.Images.SetKeyName(63, "");
			this._theImageList16x16.Images.SetKeyName(64, "");
			this._theImageList16x16.Images.SetKeyName(65, "");
			this._theImageList16x16.Images.SetKeyName(66, "");
			this._theImageList16x16.Images.SetKeyName(67, "orderAZ.ico");
			this._theImageList16x16.Images.SetKeyName(68, "orderZA.ico");
			this._theImageList16x16.Images.SetKeyName(69, "");
			this._theImageList16x16.Images.SetKeyName(70, "");
			this._theImageList16x16.Images.SetKeyName(71, "");
			this._theImageList16x16.Images.SetKeyName(72, "");
			this._theImageList16x16.Images.SetKeyName(73, "");
			this._theImageList16x16.Images.SetKeyName(74, "");
			this._theImageList16x16.Images.SetKeyName(75, "");
			this._theImageList16x16.Images.SetKeyName(76, "");
			this._theImageList16x16.Images.SetKeyName(77, "");
			this._theImageList16x16.Images.SetKeyName(78, "");
			this._theImageList16x16.Images.SetKeyName(79, "");
			this._theImageList16x16.Images.SetKeyName(80, "");
			this._theImageList16x16.Images.SetKeyName(81, "");
			this._theImageList16x16.Images.SetKeyName(82, "");
			this._theImageList16x16.Images.SetKeyName(83, "");
			this._theImageList16x16.Images.SetKeyName(84, "");
			this._theImageList16x16.Images.SetKeyName(85, "");
			this._theImageList16x16.Images.SetKeyName(86, "");
			this._theImageList16x16.Images.SetKeyName(87, "");
			this._theImageList16x16.Images.SetKeyName(88, "");
			this._theImageList16x16.Images.SetKeyName(89, "");
			this._theImageList16x16.Images.SetKeyName(90, "");
			this._theImageList16x16.Images.SetKeyName(91, "");
			this._theImageList16x16.Images.SetKeyName(92, "");
			this._theImageList16x16.Images.SetKeyName(93, "");
			this._theImageList16x16.Images.SetKeyName(94, "");
			this._theImageList16x16.Images.SetKeyName(95, "");
			this._theImageList16x16.Images.SetKeyName(96, "");
			this._theImageList16x16.Images.SetKeyName(97, "");
			this._theImageList16x16.Images.SetKeyName(98, "");
			this._theImageList16x16.Images.SetKeyName(99, "");
			this._theImageList16x16.Images.SetKeyName(100, "");
			this._theImageList16x16.Images.SetKeyName(101, "");
			this._theImageList16x16.Images.SetKeyName(102, "");
			this._theImageList16x16.Images.SetKeyName(103, "");
			this._theImageList16x16.Images.SetKeyName(104, "");
			this._theImageList16x16.Images.SetKeyName(105, "");
			this._theImageList16x16.Images.SetKeyName(106, "");
			this._theImageList16x16.Images.SetKeyName(107, "");
			this._theImageList16x16.Images.SetKeyName(108, "");
			this._theImageList16x16.Images.SetKeyName(109, "");
			this._theImageList16x16.Images.SetKeyName(110, "");
			this._theImageList16x16.Images.SetKeyName(111, "");
			this._theImageList16x16.Images.SetKeyName(112, "");
			this._theImageList16x16.Images.SetKeyName(113, "");
			this._theImageList16x16.Images.SetKeyName(114, "");
			this._theImageList16x16.Images.SetKeyName(115, "");
			this._theImageList16x16.Images.SetKeyName(116, "");
			this._theImageList16x16.Images.SetKeyName(117, "");
			this._theImageList16x16.Images.SetKeyName(118, "");
			this._theImageList16x16.Images.SetKeyName(119, "textcolor.ico");
			this._theImageList16x16.Images.SetKeyName(120, "Savedatabase.png");
			this._theImageList16x16.Images.SetKeyName(121, "databaseProps.ico");
			this._theImageList16x16.Images.SetKeyName(122, "database.ico");
			// 
			// _theImageList32x32
			// 
			SetImages(this._theImageList32x32, resources, "_theImageList32x32.ImageStream", 5, 32);
			this._theImageList32x32.TransparentColor = System.Drawing.Color.Transparent;
			this._theImageList32x32.Images.SetKeyName(0, "");
			this._theImageList32x32.Images.SetKeyName(1, "");
			this._theImageList32x32.Images.SetKeyName(2, "");
			this._theImageList32x32.Images.SetKeyName(3, "");
			this._theImageList32x32.Images.SetKeyName(4, "");
			// 
			// EcoImagelist
			// 
			this.Name = "EcoImagelist";
			this.Size = new System.Drawing.Size(216, 88);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Named image indices
		/// <summary>
		/// Each value is an index into the 16-pixel list. The values 0 to 122 match the count of
		/// 123 passed to SetImages, so adding a name means growing the stored strip and that count
		/// together.
		/// </summary>
		public enum Image16x16Name
		{
			Save				= 0,	// Save.png
			New					= 1,	// new.ico
			Setup				= 2,	// setup.ico
			Measurement			= 3,	// measurement.ico
			Analysis			= 4,	// analysis.ico
			Binocular			= 5,	// binocular.ico
			Angle				= 6,	// angle.ico
			Attach				= 7,	// attach.ico
			Connected			= 8,	// connected.ico
			Disconnected		= 9,	// disconnected.ico
			Autolab				= 10,	// autolab.ico
			AutolabBusy			= 11,	// autolabbusy.ico
			AutolabNotConnected = 12,	// autolabnotconnected.ico
			OK					= 13,	// ok.ico
			NotOK				= 14,	// notok.ico
			Clear				= 15,	// clear.ico
			NotAllowed			= 16,	// notallowed.ico
			Warning				= 17,	// warning.ico
			Info				= 18,	// info.ico
			Question			= 19,	// question.ico
			Orthogonal			= 20,	// orthogonalUnchecked.ico
			OrthogonalChecked	= 21,	// orthogonalChecked.ico
			Perspective			= 22,	// perspectiveUnchecked.ico
			PerspectiveChecked	= 23,	// perspectiveChecked.ico
			Zoom				= 24,	// zoomUnchecked.ico
			ZoomChecked			= 25,	// zoomChecked.ico
			Undo				= 26,	// undo.ico
			Grid				= 27,	// grid.ico
			AddText				= 28,	// addText.ico
			AddArrowText		= 29,	// addArrowText.ico
			Play				= 30,	// play.ico
			PlayStop			= 31,	// stop.ico
			PlayPause			= 32,	// pause.ico
			PlayComplete		= 33,	// complete.ico
			PlayForward			= 34,	// forward.ico
			PlayReset			= 35,	// reset.ico
			PlayFastForward		= 36,	// fastforward.ico
			PlayFastBackward	= 37,	// fastbackward.ico
			PlayBackward		= 38,	// backward.ico
			LinkConnected		= 39,	// linkConnected.ico
			Checked				= 40,	// checked.ico
			Redo				= 41,	// redo.ico
			Cut					= 42,	// cut.ico
			Copy				= 43,	// copy.ico
			Paste				= 44,	// paste.ico
			Delete				= 45,	// deleteText.ico
			Printer				= 46,	// printer.ico
			Font				= 47,	// fontSizeUnchecked.ico
			FontDialog			= 48,	// fontSizeChecked.ico
			Circle				= 49,	// circle.ico
			BorderNone			= 50,	// borderNoneUnchecked.ico
			BorderNoneChecked	= 51,	// borderNoneChecked.ico
			BorderLine			= 52,	// borderLineUnchecked.ico
			BorderLineChecked	= 53,	// borderLineChecked.ico
			BorderShadow		= 54,	// borderShadowUnchecked.ico
			BorderShadowChecked	= 55,	// borderShadowChecked.ico
			Formatter			= 56,	// stringformat.ico
			Rotate				= 57,	// rotateUnchecked.ico
			RotateChecked		= 58,	// rotateChecked.ico
			SubMenuItem			= 59,	// submenuitem.ico
			PrintPreview		= 60,	// printPreview.ico
			WorldCoordinates	= 61,	// worldCoordinatesUnchecked.ico
			WorldCoordinatesChecked = 62,// worldCoordinatesChecked.ico
			StepThrough			= 63,	// stepThroughUnchecked.ico
			StepThroughChecked	= 64,	// stepThroughChecked.ico
			CV					= 65,	// CV.ico
			Atom				= 66,	// atom.ico
			OrderAZ				= 67,	// orderAZ.ico
			OrderZA				= 68,	// orderZA.ico
			BestFit				= 69,	// bestFit.ico
			BestFitAll			= 70,	// bestFitAll.ico
			ExitApplication		= 71,	// exit.ico
			Clipboard			= 72,	// clipboard.ico
			ClipboardData		= 73,	// clipboardData.ico
			ClipboardImage		= 74,	// clipboardImage.ico
			Help				= 75,	// help.ico
			RecycleBinEmpty		= 76,	// recycleBinEmpty.ico
			RecycleBinFull		= 77,	// recycleBinFull.ico
			PlusSign			= 78,	// plusSign.ico
			MinusSign			= 79,	// minusSign.ico
			Hide				= 80,	// hide.ico
			Resize				= 81,	// resize.ico
			MinimizeForm		= 82,	// minimize.ico
			MaximizeForm		= 83,	// maximize.ico
			RestoreForm			= 84,	// restore.ico
			ToolbarSeparator	= 85,	// blank22x22.ico
			Blank				= 86,	// blank.ico
			Graph				= 87,	// graph.ico
			Signal				= 88,	// signal.ico
			GraphLine			= 89,	// graph_line.ico
			GraphLineChecked	= 90,	// graph_line_checked.ico
			GraphPoint			= 91,	// graph_point.ico
			GraphPointChecked	= 92,	// graph_point_checked.ico
			GraphLinePoint		= 93,	// graph_line_point.ico
			GraphLinePointChecked = 94,	// graph_line_point_checked.ico
			GraphStepped		= 95,	// graph_stepped.ico
			GraphSteppedChecked	= 96,	// graph_stepped_checked.ico
			GraphHistogram		= 97,	// graph_histogram.ico
			GraphHistogramChecked = 98,	// graph_histogram_checked.ico
			GraphDot			= 99,	// graph_dot.ico
			GraphDotChecked		= 100,	// graph_dot_checked.ico
			GraphPlus			= 101,	// graph_plus.ico
			GraphPlusChecked	= 102,	// graph_plus_checked.ico
			GraphCross			= 103,	// graph_cross.ico
			GraphCrossChecked	= 104,	// graph_cross_checked.ico
			GraphStar			= 105,	// graph_star.ico
			GraphStarChecked	= 106,	// graph_star_checked.ico
			GraphPyramid		= 107,	// graph_pyramid.ico
			GraphPyramidChecked = 108,	// graph_pyramid_checked.ico
			GraphPyramidUpsideDown = 109,	// graph_pyramidupsidedown.ico
			GraphPyramidUpsideDownChecked = 110,	// graph_pyramidupsidedown_checked.ico
			GraphTriangleUp		= 111,	// graph_triangeup.ico
			GraphTriangleUpChecked = 112,	// graph_triangeup_checked.ico
			GraphTriangleDown	= 113,	// graph_triangedown.ico
			GraphTriangleDownChecked = 114,	// graph_triangedown_checked.ico
			GraphArrowUp		= 115,	// graph_arrowup.ico
			GraphArrowUpChecked	= 116,	// graph_arrowup_checked.ico
			GraphArrowDown		= 117,	// graph_arrowdown.ico
			GraphArrowDownChecked = 118,	// graph_arrowdown_checked.ico
			TextColor			= 119,	// textcolor.ico
			SaveDatabase        = 120,  // Savedatabase.png
            DatabaseProps = 121,	// databaseProps.ico
			Database            = 122   // database.ico
		}

		/// <summary>
		/// These are indices into the 32-pixel list, and their range of 0 to 4 matches the count of
		/// 5 passed to SetImages. The five names and values are the same as the first five of
		/// Image16x16.
		/// </summary>
		public enum Image32x32Name
		{
			Save				= 0,	// Save.png
			New					= 1,	// new.ico
			Setup				= 2,	// setup.ico
			Measurement			= 3,	// measurement.ico
			Analysis			= 4,	// analysis.ico
		}
		#endregion

		#region Public properties
		// The image lists are exposed as an ImageCollection instead of the ImageList itself so that we can
		// use this variable to create our own images.

		public ImageList.ImageCollection Images16x16
		{
			get					{ return this.TheImageList16x16.Images; }
		}

		/// <summary>
		/// This returns the very list behind Images16x16, so a change made through either one shows
		/// in both.
		/// </summary>
		public ImageList TheImageList16x16
		{
			get					{ return _theImageList16x16; }
		}

		public ImageList.ImageCollection Images32x32
		{
			get					{ return this.TheImageList32x32.Images; }
		}

		/// <summary>
		/// This returns the same list as Images32x32, for callers that need the ImageList itself
		/// rather than its collection.
		/// </summary>
		public ImageList TheImageList32x32
		{
			get					{ return _theImageList32x32; }
		}

		/// <summary>
		/// Fills the image list from its image strip in the form's resources. Where the strip is
		/// missing (the art is not in the repository) the list gets that many blank images of the
		/// right size, so every index and key still exists.
		/// </summary>
		private static void SetImages(ImageList imageList, System.ComponentModel.ComponentResourceManager resources,
			string name, int count, int size)
		{
			// The variable stays null when the resource exists but is not an ImageListStreamer, so
			// that case takes the blank fallback just as a missing resource does.
			ImageListStreamer imageStream = null;
			try
			{
				// GetObject throws MissingManifestResourceException when this type has no
				// resources at all, and that is caught and treated as missing. When the resources
				// exist but the name is absent, GetObject returns null. Any other exception still
				// propagates.
				imageStream = resources.GetObject(name) as ImageListStreamer;
			}
			catch (System.Resources.MissingManifestResourceException)
			{
			}
			if (imageStream != null)
			{
				// Setting ImageStream takes the image size, the color depth and the images from
				// the strip, so the count and size arguments are unused on this path.
				imageList.ImageStream = imageStream;
				return;
			}
			// This fallback keeps the image size equal to what the strip would have supplied, so
			// callers see the same dimensions either way.
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(size, size);
			// For example, the 16-pixel list gets 123 blank 16 by 16 bitmaps at indices 0 to 122.
			// Every later SetKeyName call and every Image16x16 value then finds an entry.
			for (int i = 0; i < count; i++)
			{
				// Each placeholder is a new 32-bit ARGB Bitmap whose pixels are all zero, meaning
				// fully transparent, so it draws as nothing.
				imageList.Images.Add(new Bitmap(size, size));
			}
		}
		#endregion
	}
}
