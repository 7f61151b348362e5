/*
 * A 3D chart control that implements IPeldaDor over an NPlotSurface3D. It owns three axes, the
 * dataset and drawable collections, the context menus and the mouse interactions of the current
 * mode. View changes go to the inner surface's rotation and scale matrices and only repaint, while
 * setting changes raise SettingChanged so stored settings can follow. Refresh rebuilds the drawing
 * from the data and, when asked, puts the previous axis ranges back. Everything is built in Init,
 * which the constructor skips in design mode.
 */
namespace LanvaVan.Graphics
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LanvaVan.Graphics.ContextMenus;
	using LanvaVan.Graphics.Datastore;
	using LanvaVan.Graphics.ThirdParty.Interactions;
	using LanvaVan.Graphics.ThirdParty.NPlot3DChart;
	using LanvaVan.Graphics.ThirdParty.NPlotChart;
	using LanvaVan.NPlot;
	using LanvaVan.NPlot.MathExtra;
	using LanvaVan.NPlot.P3D;
	using LanvaVan.Utils;
	using LanvaVan.Utils.Controls;

	/// <summary>
	/// The 3D chart: data sets of X, Y and Z values in a box that the user turns (drag, arrow
	/// keys) and scales (mouse wheel), with axes, grid, legend, title and context menus. The view
	/// is the product of the user rotation and scale matrices.
	/// </summary>
	[ToolboxItem(true)]
	public class NPlot3DPlot : NPlotSurface3D, IPeldaDor
	{
		/// <summary>
		/// One menu per axis, indexed like the inner axes (0..2) and chosen in
		/// ShowApplicableContextMenu.
		/// </summary>
		private readonly ContextMenuStrip[] _contextMenuAxis = new ContextMenuStrip[3];
		private ContextMenuStrip _contextMenuChart;
		private bool _suspendRefresh;
		private bool _showOrigin;
		private bool _showZ;
		private bool _showCoordinates;
		private InteractionMode _interactionMode = InteractionMode.None;
		/// <summary>
		/// The interactions added for the current mode, kept so the next mode change can remove
		/// exactly these.
		/// </summary>
		private readonly ArrayList _modeInteractions = new ArrayList();

		public NPlot3DPlot()
		{
			Name = "NPlot3DPlot";
			// In the designer Init is skipped, so axes, collections and menus stay null there.
			if (ControlHelper.AnyDesignMode(this))
			{
				return;
			}
			Init();
		}

		private void Init()
		{
			_axes = new NPlotAxis[3];
			for (int i = 0; i < 3; i++)
			{
				_axes[i] = new NPlotAxis(this);
				_axes[i].Enabled = true;
				// An axis change redraws with the axis ranges kept and passes the change on as a
				// setting change of the chart.
				_axes[i].SettingChanged += Axis_SettingChanged;
			}

			Datasets = new NPlot3DDatasetCollection(this);
			DrawableItems = new NPlot3DDrawableCollection();
			DrawableItemsAdditional = new NPlot3DDrawableCollection();

			LegendPosition = PositionLegend.TopRightIn;
			ShrinkSize = 10000;

			Title2D title = new Title2D();
			title.Position = PositionTitle.TopLeft;
			title.ContextMenuStrip = new NPlotContextMenuStripTitle(this);
			title.Visible = false;
			ChartTitle = title;

			for (int i = 0; i < 3; i++)
			{
				_contextMenuAxis[i] = new NPlot3DContextMenuStripAxis(this, (AxisIndex)i);
			}
			_contextMenuChart = new NPlot3DContextMenuStripChart(this);

			// Set last, after the menus exist. Since the field starts at None, this installs the
			// rotate and wheel-zoom interactions.
			InteractionMode = InteractionMode.ZoomOrRotate;
		}

		private void Axis_SettingChanged(object sender, KeyValueEventArgs e)
		{
			Refresh(false);
			OnSettingChanged(e);
		}

		#region View

		/// <summary>
		/// The user's turn of the box.
		/// </summary>
		public Matrix3 RotationMatrix
		{
			get { return InnerPlotSurface3D.RotationMatrix; }
			set
			{
				InnerPlotSurface3D.RotationMatrix = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The user's scaling of the box.
		/// </summary>
		public Matrix3 ScaleMatrix
		{
			get { return InnerPlotSurface3D.ScaleMatrix; }
			set
			{
				InnerPlotSurface3D.ScaleMatrix = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Rotation as stored in the settings; raises a setting change.
		/// </summary>
		public Matrix3 UserRotationMatrix
		{
			// Unlike RotationMatrix, the User properties also raise SettingChanged, so the view is
			// recorded in the stored settings.
			get { return RotationMatrix; }
			set
			{
				RotationMatrix = value;
				OnSettingChanged(new KeyValueEventArgs("UserRotationMatrix", value));
			}
		}

		public Matrix3 UserScaleMatrix
		{
			get { return ScaleMatrix; }
			set
			{
				ScaleMatrix = value;
				OnSettingChanged(new KeyValueEventArgs("UserScaleMatrix", value));
			}
		}

		/// <summary>
		/// Back to the start view (the defaults of the 3D settings).
		/// </summary>
		public void ResetViewMatrix()
		{
			// Both setters only invalidate and raise no setting change, so the reset view is not
			// recorded until SaveUserViewMatrix. The rotation is half a turn (π) about X and the
			// scale is 1.05 on each axis.
			RotationMatrix = Matrix3.RotationXYZ(Math.PI, 0.0, 0.0);
			ScaleMatrix = Matrix3.ScaleXYZ(1.05, 1.05, 1.05);
			Refresh(false);
		}

		private Matrix3 _savedRotationMatrix;
		private Matrix3 _savedScaleMatrix;

		/// <summary>
		/// Remembers the current view, for RestoreUserViewMatrix.
		/// </summary>
		public void SaveUserViewMatrix()
		{
			// Kept in fields for RestoreUserViewMatrix and also published through the User
			// properties, which raises two setting changes.
			_savedRotationMatrix = RotationMatrix;
			_savedScaleMatrix = ScaleMatrix;
			UserRotationMatrix = RotationMatrix;
			UserScaleMatrix = ScaleMatrix;
		}

		/// <summary>
		/// Goes back to the view saved last (nothing happens before a save).
		/// </summary>
		public void RestoreUserViewMatrix()
		{
			if (_savedRotationMatrix == null || _savedScaleMatrix == null)
				return;
			// The matrices are set directly, so restoring raises no setting change.
			RotationMatrix = _savedRotationMatrix;
			ScaleMatrix = _savedScaleMatrix;
			Refresh(false);
		}

		public LanvaVan.NPlot.P3D.ProjectionType ProjectionType
		{
			get { return InnerPlotSurface3D.ProjectionType; }
			set
			{
				// Setting the current value returns here, so there is no repaint and no event.
				if (InnerPlotSurface3D.ProjectionType == value)
					return;
				InnerPlotSurface3D.ProjectionType = value;
				Invalidate();
				OnSettingChanged(new KeyValueEventArgs("ProjectionType", value));
			}
		}

		/// <summary>
		/// Axes of a 3D plot are never coupled.
		/// </summary>
		public AxesCoupling AxesCoupled
		{
			get { return AxesCoupling.Independent; }
			set { }
		}

		#endregion

		#region IPeldaDor

		public PlotLibrary PlotLibrary
		{
			get { return PlotLibrary.NPlot3D; }
		}

		public bool SuspendRefresh
		{
			get { return _suspendRefresh; }
			set { _suspendRefresh = value; }
		}

		public bool ShowOrigin
		{
			get { return _showOrigin; }
			set
			{
				if (value == _showOrigin)
					return;
				_showOrigin = value;
				// Full refresh with newData true, so the axis ranges are not copied back
				// afterwards.
				Refresh(true);
				OnSettingChanged(new KeyValueEventArgs("ShowOrigin", value));
			}
		}

		public bool ShowZ
		{
			get { return _showZ; }
			set
			{
				if (_showZ == value)
					return;
				_showZ = value;
				// The flag is copied into ZUse of each dataset present now; no redraw is done
				// here.
				foreach (Dataset ds in Datasets)
				{
					ds.ZUse = value;
				}
				OnSettingChanged(new KeyValueEventArgs("ShowZ", value));
			}
		}

		public bool ShowCoordinates
		{
			get { return _showCoordinates; }
			set
			{
				if (_showCoordinates == value)
					return;
				_showCoordinates = value;
				OnSettingChanged(new KeyValueEventArgs("ShowCoordinates", value));
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DefaultDataStore
		{
			// Each read builds a new chart control only to read its settings, so the result
			// reflects the defaults set in Init.
			get { return new NPlotStoreObject(new NPlot3DPlot()); }
		}

		public override ContextMenuStrip RightMouseMenu
		{
			get { return _contextMenuChart; }
		}

		/// <summary>
		/// ZoomOrRotate turns and scales the box; DatasetSelection, StepThroughData and Point use
		/// the 3D interactions; the line and range modes do not exist in 3D and leave no
		/// interaction.
		/// </summary>
		public InteractionMode InteractionMode
		{
			get { return _interactionMode; }
			set
			{
				// The same mode returns early only when interactions are installed. For modes that
				// install none, such as the line and range modes, setting it again repeats the
				// removal and raises LeftMouseModeChanged again.
				if (_interactionMode == value && _modeInteractions.Count > 0)
					return;
				// Interactions of the previous mode are removed before the new ones are added, so
				// two modes never respond to the mouse at once.
				foreach (NPlotSurface.Interactions.Interaction i in _modeInteractions)
				{
					RemoveInteraction(i);
				}
				_modeInteractions.Clear();
				_interactionMode = value;
				switch (value)
				{
					case InteractionMode.ZoomOrRotate:
						_modeInteractions.Add(new Rotate3D());
						_modeInteractions.Add(new MouseWheelZoom3D());
						break;
					case InteractionMode.DatasetSelection:
						_modeInteractions.Add(GetDatasetSelectionInteraction());
						break;
					case InteractionMode.StepThroughData:
						_modeInteractions.Add(GetStepThroughDataInteraction());
						break;
					case InteractionMode.Point:
						_modeInteractions.Add(GetPointSelectionInteraction());
						break;
				}
				foreach (NPlotSurface.Interactions.Interaction i in _modeInteractions)
				{
					AddInteraction(i);
				}
				OnLeftMouseModeChanged(EventArgs.Empty);
			}
		}

		public override void Refresh()
		{
			// Unlike Refresh(bool), this does not clear the data first.
			Redraw(true);
			Invalidate();
		}

		/// <summary>
		/// With newData false the axes keep their ranges.
		/// </summary>
		public override void Refresh(bool newData)
		{
			Refresh(newData, true);
		}

		public override void Refresh(bool newData, bool clearData)
		{
			// With newData false, clones of the axes are taken before the redraw, which may
			// replace or re-range them; afterwards only WorldMin and WorldMax are copied back.
			// Example: an X axis zoomed to 2..5 keeps 2..5 after Refresh(false), while its other
			// properties come from the redraw.
			Axis[] copies = new Axis[3];
			Axis[] axes = InnerAxes;
			if (!newData)
			{
				for (int i = 0; i < 3; i++)
					copies[i] = axes[i] != null ? (Axis)axes[i].Clone() : null;
			}

			if (clearData)
				ClearData();
			Redraw(newData);

			if (!newData)
			{
				// Read again because the redraw may have put new axis objects in place.
				axes = InnerAxes;
				for (int i = 0; i < 3; i++)
				{
					if (axes[i] != null && copies[i] != null)
					{
						axes[i].WorldMin = copies[i].WorldMin;
						axes[i].WorldMax = copies[i].WorldMax;
					}
				}
			}
			Invalidate();
		}

		public void RefreshRealTime(bool newData)
		{
			// While refreshes are suspended, only the current picture is repainted; data and axes
			// are not redrawn.
			if (SuspendRefresh)
			{
				Invalidate();
				return;
			}
			Refresh(newData);
		}

		public new void Clear()
		{
			// Listeners are told before anything is removed. The collections, child controls and
			// base state are then emptied and one full refresh follows.
			OnControlsCleared();
			Datasets.Clear();
			DrawableItems.Clear();
			DrawableItemsAdditional.Clear();
			Controls.Clear();
			base.Clear();
			Refresh(true);
		}

		#endregion

		#region Context menus

		protected override void ShowApplicableContextMenu(System.Drawing.Point here, IList objects)
		{
			if (!RightMouseMenuEnable)
				return;

			// Objects are tried in the given order, and the first one that yields a menu is shown;
			// the rest are ignored.
			foreach (object obj in objects)
			{
				ContextMenuStrip menu = null;
				if (obj is ControlOnNPlot)
				{
					// A control's own menu wins, and an object menu is told which control it
					// serves before it is shown.
					menu = ((ControlOnNPlot)obj).ContextMenuStrip;
					if (menu is NPlotContextMenuStripObject)
					{
						((NPlotContextMenuStripObject)menu).ControlOnNPlot = (ControlOnNPlot)obj;
					}
				}
				if (menu == null)
				{
					if (obj is Axis)
					{
						Axis[] axes = InnerAxes;
						for (int i = 0; i < 3; i++)
						{
							// Axes are matched by reference to find the index of their menu.
							if (axes[i] == obj)
								menu = _contextMenuAxis[i];
						}
					}
					else if (obj is PlotSurface3D)
					{
						// A click on the surface gives the dataset menu while any dataset is
						// selected, and the chart menu otherwise.
						menu = SelectedDatasets.Count > 0 ? _contextMenuDataset : _contextMenuChart;
					}
					else if (obj is TextItem)
					{
						// Text and arrow items get a newly built menu on each right click.
						menu = new NPlotContextMenuStripTextItem(this, (Drawable)obj);
					}
					else if (obj is ArrowTextItem)
					{
						menu = new NPlotContextMenuStripArrowItem(this, (Drawable)obj);
					}
				}
				if (menu != null)
				{
					menu.Show(this, here);
					return;
				}
			}
		}

		#endregion
	}
}
