namespace LanvaVan.Graphics
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using LanvaVan.NPlot;
	using static LanvaVan.NPlot.AxesConstraint;
	using LanvaVan.Graphics.ThirdParty.Interactions;

	using LanvaVan.Graphics.ContextMenus;
	using LanvaVan.Graphics.ThirdParty.NPlotChart;
	using LanvaVan.Utils;
	using LanvaVan.Utils.Datastore;
	using LanvaVan.Utils.Collections.Images;
	using LanvaVan.Graphics.Datastore;
	using LanvaVan.Utils.Controls;
	using LanvaVan.Maths;
	using LanvaVan.Properties;
	using System.ComponentModel;

	/// <summary>
	/// This Control actually combines a PlotSurface and a legend Control.
	/// </summary>
	[ToolboxItem(true)]
	public class NPlot2DPlot : NPlotSurface2D, IPeldaDor, LanvaVan.Utils.Datastore.DataStorer.IDatastorerControlled, IThemeSupport
	{
		public enum AdjustAxisRule
		{
			/// <summary>
			/// Take the Axis borders, which wraps over all other borders
			/// </summary>
			TakeOuterValues,

			/// <summary>
			/// Take the Axis borders, which can't be enclosed by all other plots
			/// </summary>
			TakeInnerValues,

			/// <summary>
			/// The Y axis is dependent from X axis
			/// </summary>
			YAxisFollowsXAxis,

			/// <summary>
			/// The X axis is dependent from Y axis
			/// </summary>
			XAxisFollowsYAxis
		}

		/// <summary>
		/// Indexed by AxisIndex cast to int: 0 X, 1 Y, 2 Z, matching the order of _axes.
		/// </summary>
		readonly NPlot2DContextMenuStripAxis[] _contextMenuAxis = new NPlot2DContextMenuStripAxis[3];
		NPlot2DContextMenuStripChart _contextMenuChart;

		#region Private Datamembers not visible in the Property Editor
		readonly System.ComponentModel.IContainer components;
		private ExtendedInteraction _interactionShowCoordinates;
		private ExtendedInteraction _interactionShowPositioningLines;
		private bool _showPositioningLines;
		
		// Zoom is special since user can activate and deactivate it whenever he likes on his own.
		// On the other hand, all other graphics themself disable and enable the zoom.
		// In order to have the wanted behaviour this causes, that zoom has an extra member field for activation
		// and all other graphic bool properties will be forced to activate/deactivate the zoom intenally.
		private ExtendedInteraction _interactionZoom;

		private ExtendedInteraction _interactionDragGraphic;
		private bool _allowZoom;

		private ExtendedInteraction _interactionMultiLine;
		private bool _allowLineContinuous;

		private ExtendedInteraction _interactionLine;
		private bool _allowLine;

		private ExtendedInteraction _interactionDataLine;
		private bool _allowDataLine;

		private ExtendedInteraction _interactionRange;
		private bool _allowRange;

		private bool _suspendRefresh;
		private bool _showOrigin;
		private bool _show2ndYAxis;
		private bool _showMinMax;
		private bool _minMaxAutoAdjust = true;
		
		/// <summary>
		/// Nr of items in the history stack (to zoom back). This adds a bit of extra information to the memory, but makes autozoom at start of measurement possible.
		/// If there are more measurements than NrOfZoomSteps, the logic zooms on partial plot steps.
		/// </summary>
		private const Int32 NrOfZoomSteps = 15;

		/// <summary>
		/// Each stack holds clones of one axis, pushed by CacheAxes and popped by ZoomBackOneStep.
		/// The constructor argument is only the initial capacity. Push does not cap the number of
		/// entries at NrOfZoomSteps.
		/// </summary>
		private readonly Stack<Axis> _xAxisZoomHistoryQueue = new Stack<Axis>(NrOfZoomSteps);
		private readonly Stack<Axis> _xAxis2ZoomHistoryQueue = new Stack<Axis>(NrOfZoomSteps);
		private readonly Stack<Axis> _yAxisZoomHistoryQueue = new Stack<Axis>(NrOfZoomSteps);
		private readonly Stack<Axis> _yAxis2ZoomHistoryQueue = new Stack<Axis>(NrOfZoomSteps);

		private bool _isMouseWheelZoomedOrMoved;
		public const string TagNameMinMax = "MinMaxArrows";
		#endregion

		#region Constructor
		public NPlot2DPlot()
		{
			this.components = new System.ComponentModel.Container();
			InitializeComponent();

			// In design mode the constructor stops here. Coordinates, the axes, the datasets and
			// the menus are then not created.
			if (ControlHelper.AnyDesignMode(this))
			{
				return;
			}

			this.Coordinates = new ToolTip(components);
			this.ShowCoordinates = false;

			// Call the rest of initializations
			Init();
		}

		private void Init()
		{
			// Create the axes with a plot2D based item to send events on mouse input
			_axes = new NPlotAxis[3];
			// The index order 0 X, 1 Y, 2 Z is relied on by the context menus and by the formatter
			// lookup in ShowMinMaxItems.
			_axes[0] = new NPlotAxis(this);
			_axes[0].SettingChanged += NPlotPlot_XAxis_SettingChangedEvent;
			_axes[0].EnabledChanged += NPlot2DPlot_Axis0_EnabledChanged;
			_axes[1] = new NPlotAxis(this);
			_axes[1].SettingChanged += NPlotPlot_YAxis_SettingChangedEvent;
			_axes[1].EnabledChanged += NPlot2DPlot_Axis1_EnabledChanged;
			_axes[2] = new NPlotAxis(this);
			_axes[2].SettingChanged += NPlotPlot_ZAxis_SettingChangedEvent;
			_axes[2].EnabledChanged += NPlot2DPlot_Axis2_EnabledChanged;

			_allowLine = false;
			_allowDataLine = false;
			_allowLineContinuous = false;

			Datasets = new NPlot2DDatasetCollection(this);
			DrawableItems = new NPlot2DDrawableCollection();
			DrawableItemsAdditional = new NPlot2DDrawableCollection();

			LegendPosition = PositionLegend.TopRightOut;
			_showOrigin = false;
			_shrinkSize = 10000;
			ShowPositioningLines = false;

			ShowZ = false;

			Title2D title = new Title2D();
			title.Position = PositionTitle.TopLeft;
			title.ContextMenuStrip = new NPlotContextMenuStripTitle(this);
			title.Visible = false;
			ChartTitle = title;

			for (int i = 0; i < 3; i++)
			{
				_contextMenuAxis[i] = new NPlot2DContextMenuStripAxis(this, (AxisIndex) i);
			}

			_contextMenuChart = new NPlot2DContextMenuStripChart(this);

			// Zoom is the start mode. Until this call no interaction is registered.
			SetInteractionMode(InteractionMode.ZoomOrRotate);
		}

		/// <summary>
		/// The menu is replaced whenever the axis' Enabled state changes, not updated in place.
		/// </summary>
		void NPlot2DPlot_Axis0_EnabledChanged(object sender, EventArgs e)
		{
			_contextMenuAxis[0] = new NPlot2DContextMenuStripAxis(this, AxisIndex.X);
		}

		void NPlot2DPlot_Axis1_EnabledChanged(object sender, EventArgs e)
		{
			_contextMenuAxis[1] = new NPlot2DContextMenuStripAxis(this, AxisIndex.Y);
		}

		void NPlot2DPlot_Axis2_EnabledChanged(object sender, EventArgs e)
		{
			_contextMenuAxis[2] = new NPlot2DContextMenuStripAxis(this, AxisIndex.Z);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// components owns the Coordinates tooltip, which is disposed together with the
			// control.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "NPlot2DPlot";
		}
		#endregion

		#region IPeldaDor Redraw methods
		public void Add(IDrawable2D p, bool axesUpdate)
		{
			InnerPlotSurface2D.Add(p, axesUpdate);
		}

		public override void Redraw(Boolean newData)
		{
			Redraw(newData, true);
		}

		/// <summary>
		/// The min/max arrows are rebuilt before the data is cleared and the base redraw paints.
		/// This way new arrows are on the datasets when they are drawn.
		/// </summary>
		public void Redraw(Boolean newData, Boolean clearData)
		{
			UpdateMinMaxFlags(newData);

			if (clearData)
			{
				ClearData();
			}

			// base.Redraw does the view adjustment and painting
			// since EcoLibrary 100.8.2 is a Control there is no need to call Invalidate() afterwards
			base.Redraw(newData);
		}
		#endregion

		#region Show Coordinates
		/// <summary>
		/// True, if the view of the Tooltip with coordinates of the actual point below the mouse should be shown, else false is returned.
		/// </summary>
		public bool ShowCoordinates
		{
			get
			{
				return this.Coordinates.Active;
			}
			set
			{
				// Coordinates.Active itself is the stored state. The early return also stops
				// ShowCoordinates and ShowPositioningLines from toggling each other in a loop.
				if (this.Coordinates.Active == value)
					return;

				this.Coordinates.Active = value;

				if (value)
				{
					_interactionShowCoordinates = new ShowCoordinates(this);
					this.AddInteraction(_interactionShowCoordinates);
				}
				else
				{
					this.RemoveInteraction(_interactionShowCoordinates);
				}
				OnSettingChanged(new KeyValueEventArgs("ShowCoordinates", value));

				// They will disable (but not necessarily reset) PositioningLines when turned on
				if (Coordinates.Active)
					ShowPositioningLines = false;
			}
		}
		#endregion

		#region Show Positioning Lines
		public bool ShowPositioningLines
		{
			get
			{
				return _showPositioningLines;
			}
			set
			{
				// The early return on an equal value ends the mutual switching with
				// ShowCoordinates after one step.
				if (_showPositioningLines == value)
					return;
				_showPositioningLines = value;

				if (value)
				{
					_interactionShowPositioningLines = new ShowPositioningLines();
					AddInteraction(_interactionShowPositioningLines);
				}
				else
				{
					RemoveInteraction(_interactionShowPositioningLines);
				}
				OnSettingChanged(new KeyValueEventArgs("ShowPositioningLines", value));

				// They will disable ShowCoordinates when turned on
				if (_showPositioningLines)
					ShowCoordinates = false;
			}
		}
		#endregion

		public ToolTip Coordinates
		{
			get;
			private set;
		}

		#region RightMouseMenu
		protected override void ShowApplicableContextMenu(System.Drawing.Point here, IList objects)
		{
			// Until the surface has been drawn once the physical axes are missing, and objects
			// cannot be mapped to axes yet.
			if (InnerPlotSurface2D.PhysicalXAxisCache == null ||
				InnerPlotSurface2D.PhysicalYAxisCache == null)
				return;

			// While a multi-point line is being drawn, the right click is left to that interaction
			// and no menu opens.
			if (!(EnableMultiPointLine && _interactionMultiLine.SelectionInitiated))
			{
				base.Refresh();

				ContextMenuStrip menu = null;
				if (RightMouseMenuEnable)
				{
					EcoImagelist list = new EcoImagelist();

					foreach (object obj in objects)
					{
						if (obj == null)
						{
							continue;
						}

						if (obj is ControlOnNPlot)
						{
							menu = ((ControlOnNPlot)obj).ContextMenuStrip;
							if (menu is NPlotContextMenuStripObject)
							{
								((NPlotContextMenuStripObject)menu).ControlOnNPlot = (ControlOnNPlot)obj;
							}
						}

						if (menu == null)
						{
							if (obj is PlotSurface2D)
							{
								// We have a valid dataset item
								if (SelectedDatasets.Count > 0)
								{
									menu = _contextMenuDataset;
								}
								else
								{
									menu = _contextMenuChart;
								}
							}
							else if (obj is Axis)
							{
								Axis axis = (Axis)obj;
								AxisIndex axisIndex;
								if (InnerPlotSurface2D.XAxis == axis ||
									InnerPlotSurface2D.XAxis2 == axis)
								{
									axisIndex = AxisIndex.X;
								}
								else if (InnerPlotSurface2D.YAxis == axis)
								{
									axisIndex = AxisIndex.Y;
								}
								else if (InnerPlotSurface2D.YAxis2 == axis)
								{
									axisIndex = AxisIndex.Y;
									if (Axes.Length > 2)
									{
										axisIndex = AxisIndex.Z;
									}
								}
								else
								{
									throw new Exception("Unknown axis");
								}
								menu = _contextMenuAxis[(Int32)axisIndex];
							}
							else if (obj is TextItem)
							{
								menu = new NPlotContextMenuStripTextItem(this, (Drawable)obj);
							}
							else if (obj is ArrowTextItem)
							{
								menu = new NPlotContextMenuStripArrowItem(this, (Drawable)obj);
							}
						}
						
						// Show the dynamic menu strip
						if (menu != null)
						{
							menu.Show(this, here);
						}
					} // End iteration over all objects
				} // end if RightMouseMenuEnable
				else
				{
					// Show hint to enable MouseMenu
					ShowToolTipMessage(Resource.MenuDisabled);
				}
			}
		}
		#endregion

		#region Interaction Modes
		public InteractionMode InteractionMode
		{
			get
			{
				return GetInteractionMode();
			}
			set
			{
				SetInteractionMode(value);
			}
		}
		#endregion

		/// <summary>
		/// When more than one flag is set, the first in this order wins.
		/// </summary>
		private InteractionMode GetInteractionMode()
		{
			if (EnableZoom)
			{
				return InteractionMode.ZoomOrRotate;
			}

			if (EnableSinglePoint)
			{
				return InteractionMode.Point;
			}

			if (EnableLine)
			{
				return InteractionMode.Line;
			}

			if (EnableMultiPointLine)
			{
				return InteractionMode.MultiPointLine;
			}

			if (EnableDataLine)
			{
				return InteractionMode.DataLine;
			}

			if (EnableRange)
			{
				return InteractionMode.Range;
			}

			if (base.EnableDatasetSelection)
			{
				return InteractionMode.DatasetSelection;
			}

			if (EnableStepThroughData)
			{
				return InteractionMode.StepThroughData;
			}

			return InteractionMode.None;
		}

		/// <summary>
		/// Every mode is switched off before exactly one is switched on, so at most one left-mouse
		/// interaction is registered at a time. An unknown mode throws only after all modes are
		/// already off.
		/// </summary>
		private void SetInteractionMode(InteractionMode mode)
		{
			// This return also means the cursor is not reset and no LeftMouseModeChanged event is
			// raised.
			if (mode == GetInteractionMode())
				return;

			if (EnableZoom)
			{
				EnableZoom = false;
			}

			if (base.EnableSinglePoint)
			{
				base.EnableSinglePoint = false;
			}

			if (EnableLine)
			{
				EnableLine = false;
			}

			if (EnableMultiPointLine)
			{
				EnableMultiPointLine = false;
			}

			if (EnableDataLine)
			{
				EnableDataLine = false;
			}

			if (EnableStepThroughData)
			{
				EnableStepThroughData = false;
			}

			if (EnableRange)
			{
				EnableRange = false;
			}

			if (base.EnableDatasetSelection)
			{
				base.EnableDatasetSelection = false;
			}

			switch (mode)
			{
				case InteractionMode.None:
					Cursor = Cursors.Default;
					break;

				case InteractionMode.ZoomOrRotate:
					EnableZoom = true;
					Cursor = Cursors.Default;
					break;

				case InteractionMode.Point:
					EnableSinglePoint = true;
					Cursor = Cursors.Cross;
					break;

				case InteractionMode.Line:
					EnableLine = true;
					Cursor = Cursors.Default;
					break;

				case InteractionMode.MultiPointLine:
					EnableMultiPointLine = true;
					Cursor = Cursors.Default;
					break;

				case InteractionMode.DataLine:
					EnableDataLine = true;
					Cursor = Cursors.Default;
					break;

				case InteractionMode.Range:
					EnableRange = true;
					Cursor = Cursors.Default;
					break;

				case InteractionMode.DatasetSelection:
					base.EnableDatasetSelection = true;
					Cursor = Cursors.Hand;
					break;

				case InteractionMode.StepThroughData:
					EnableStepThroughData = true;
					Cursor = Cursors.Hand;
					break;

				default:
					throw new Exception("Unknown InteractionMode.");
			}
			OnLeftMouseModeChanged(EventArgs.Empty);
		}

		#region EnableZoom
		private bool EnableZoom
		{
			get
			{
				return _allowZoom;
			}
			set
			{
				// Each off-to-on change creates a new interaction instance, and removal uses the
				// stored one. Setting the same value twice adds or removes nothing. Zoom also
				// registers a middle-button drag for panning.
				if (value == true && _allowZoom == false)
				{
					_interactionZoom = new ZoomThreePossibleWays();
					_interactionDragGraphic = new DragGraphic();
					_interactionDragGraphic.MouseButtonResponse = MouseButtons.Middle;
					AddInteraction(_interactionZoom);
					AddInteraction(_interactionDragGraphic);
				}

				if (value == false && _allowZoom == true)
				{
					RemoveInteraction(_interactionZoom);
					RemoveInteraction(_interactionDragGraphic);
				}
				_allowZoom = value;
			}
		}
		#endregion

		#region MenuItem - ContinuousLine
		private void mnuLineContinuous_Click(object sender, EventArgs e)
		{
			EnableMultiPointLine = !EnableMultiPointLine;
		}

		public bool EnableMultiPointLine
		{
			get
			{
				return _allowLineContinuous;
			}
			set
			{
				if (value == true && _allowLineContinuous == false)
				{
					_interactionMultiLine = new MultiLineSelection();
					AddInteraction(_interactionMultiLine);
				}

				if (value == false && _allowLineContinuous == true)
				{
					RemoveInteraction(_interactionMultiLine);
				}
				_allowLineContinuous = value;
			}
		}
		#endregion

		#region MenuItem - Line
		public bool EnableLine
		{
			get
			{
				return _allowLine;
			}
			set
			{
				if (value == true && _allowLine == false)
				{
					_interactionLine = new LineSelection();
					AddInteraction(_interactionLine);
				}

				if (value == false && _allowLine == true)
				{
					RemoveInteraction(_interactionLine);
				}
				_allowLine = value;
			}
		}
		#endregion

		#region MenuItem - DataLine
		public bool EnableDataLine
		{
			get
			{
				return _allowDataLine;
			}
			set
			{
				if (value == true && _allowDataLine == false)
				{
					_interactionDataLine = new DataLineSelection();
					AddInteraction(_interactionDataLine);
				}

				if (value == false && _allowDataLine == true)
				{
					RemoveInteraction(_interactionDataLine);
				}
				_allowDataLine = value;
			}
		}
		#endregion

		#region EnableRange
		public bool EnableRange
		{
			get
			{
				return _allowRange;
			}
			set
			{
				if (value == true && _allowRange == false)
				{
					_interactionRange = new HorizontalRangeSelection();
					((HorizontalRangeSelection)_interactionRange).ZoomIntoSelection = false;
					AddInteraction(_interactionRange);
				}

				if (value == false && _allowRange == true)
				{
					RemoveInteraction(_interactionRange);
				}
				_allowRange = value;
			}
		}
		#endregion

		#region Axis Changed Events
		private void NPlotPlot_XAxis_SettingChangedEvent(object sender, KeyValueEventArgs e)
		{
			string keyName = "Axis_X." + e.KeyName;
			OnSettingChanged(new KeyValueEventArgs(keyName, e.Value));
		}

		private void NPlotPlot_YAxis_SettingChangedEvent(object sender, KeyValueEventArgs e)
		{
			string keyName = "Axis_Y." + e.KeyName;
			OnSettingChanged(new KeyValueEventArgs(keyName, e.Value));
		}

		private void NPlotPlot_ZAxis_SettingChangedEvent(object sender, KeyValueEventArgs e)
		{
			string keyName = "Axis_Y." + e.KeyName;
			OnSettingChanged(new KeyValueEventArgs(keyName, e.Value));
		}
		#endregion

		#region IPeldaDor members
		/// <summary>
		/// With newData false the redraw must not change the visible range. The limits are saved as
		/// clones and written back after Redraw.
		/// </summary>
		public override void Refresh(bool newData)
		{
			if (newData == false)
			{
				Axis xAxisCopy = null, xAxis2Copy = null, yAxisCopy = null, yAxis2Copy = null;
				PlotSurface2D ps = InnerPlotSurface2D;
				if (ps.XAxis != null)
				{
					xAxisCopy = (Axis)ps.XAxis.Clone();
				}
				if (ps.YAxis != null)
				{
					yAxisCopy = (Axis)ps.YAxis.Clone();
				}
				if (ps.XAxis2 != null)
				{
					xAxis2Copy = (Axis)ps.XAxis2.Clone();
				}
				if (ps.YAxis2 != null)
				{
					yAxis2Copy = (Axis)ps.YAxis2.Clone();
				}
				
				// Do the redrawing
				Redraw(false);

				if (ps.XAxis != null && xAxisCopy != null)
				{
					ps.XAxis.WorldMin = xAxisCopy.WorldMin;
					ps.XAxis.WorldMax = xAxisCopy.WorldMax;
				}
				if (ps.YAxis != null && yAxisCopy != null)
				{
					ps.YAxis.WorldMin = yAxisCopy.WorldMin;
					ps.YAxis.WorldMax = yAxisCopy.WorldMax;
				}
				if (ps.XAxis2 != null && xAxis2Copy != null)
				{
					ps.XAxis2.WorldMin = xAxis2Copy.WorldMin;
					ps.XAxis2.WorldMax = xAxis2Copy.WorldMax;
				}
				if (ps.YAxis2 != null && yAxis2Copy != null)
				{
					ps.YAxis2.WorldMin = yAxis2Copy.WorldMin;
					ps.YAxis2.WorldMax = yAxis2Copy.WorldMax;
				}
			}
			else
			{
				// Do the redrawing
				Redraw(true);
			}
			Invalidate();
		}

		public override void Refresh(bool newData, Boolean clearData)
		{
			if (newData == false)
			{
				Axis xAxisCopy = null, xAxis2Copy = null, yAxisCopy = null, yAxis2Copy = null;
				PlotSurface2D ps = InnerPlotSurface2D;
				if (ps.XAxis != null)
				{
					xAxisCopy = (Axis)ps.XAxis.Clone();
				}
				if (ps.YAxis != null)
				{
					yAxisCopy = (Axis)ps.YAxis.Clone();
				}
				if (ps.XAxis2 != null)
				{
					xAxis2Copy = (Axis)ps.XAxis2.Clone();
				}
				if (ps.YAxis2 != null)
				{
					yAxis2Copy = (Axis)ps.YAxis2.Clone();
				}

				// Do the redrawing
				Redraw(false, clearData);

				if (ps.XAxis != null && xAxisCopy != null)
				{
					ps.XAxis.WorldMin = xAxisCopy.WorldMin;
					ps.XAxis.WorldMax = xAxisCopy.WorldMax;
				}
				if (ps.YAxis != null && yAxisCopy != null)
				{
					ps.YAxis.WorldMin = yAxisCopy.WorldMin;
					ps.YAxis.WorldMax = yAxisCopy.WorldMax;
				}
				if (ps.XAxis2 != null && xAxis2Copy != null)
				{
					ps.XAxis2.WorldMin = xAxis2Copy.WorldMin;
					ps.XAxis2.WorldMax = xAxis2Copy.WorldMax;
				}
				if (ps.YAxis2 != null && yAxis2Copy != null)
				{
					ps.YAxis2.WorldMin = yAxis2Copy.WorldMin;
					ps.YAxis2.WorldMax = yAxis2Copy.WorldMax;
				}
			}
			else
			{
				// Do the redrawing
				Redraw(true, clearData);
			}
			Invalidate();
		}

		#region SuspendRefresh
		public bool SuspendRefresh
		{
			get
			{
				return _suspendRefresh;
			}
			set
			{
				_suspendRefresh = value;
			}
		}
		#endregion

		/// <summary>
		/// Its allowed to call Refresh(true) only once after the initialization. That is done in the inherited method!
		/// Afterwards use always RefreshRealTime(bool newData).
		/// </summary>
		public void RefreshRealTime(bool newData)
		{
			// While suspended, the existing drawing is only repainted. Data, axes and arrows are
			// not recalculated.
			if (SuspendRefresh)
			{
				// [230687] Wenn alle markierten Messungen gelöscht werden, wird das Chart nicht aktualisiert
				Invalidate();
				return;
			}
			
			// The view counts as user-set while any zoom step can be undone or after a wheel zoom
			// or pan. New data must then not move the axes, so the range is saved around the
			// redraw below. The flag stays set until Clear, OriginalDimensions or ZoomBackOneStep
			// resets it.
			bool lockAxes = ((NrZoomStepsBackLeft > 0) || _isMouseWheelZoomedOrMoved);

			InnerPlotSurface2D.LockAxes = lockAxes;

			// Only WorldMin and WorldMax of the clones are written back. Any other axis setting
			// the redraw changes is kept. An axis that is null before or after the redraw is
			// skipped.
			if (newData == false || lockAxes)
			{
				Axis xAxisCopy = null, xAxis2Copy = null, yAxisCopy = null, yAxis2Copy = null;
				PlotSurface2D ps = InnerPlotSurface2D;
				if (ps.XAxis != null)
				{
					xAxisCopy = (Axis)ps.XAxis.Clone();
				}
				if (ps.YAxis != null)
				{
					yAxisCopy = (Axis)ps.YAxis.Clone();
				}
				if (ps.XAxis2 != null)
				{
					xAxis2Copy = (Axis)ps.XAxis2.Clone();
				}
				if (ps.YAxis2 != null)
				{
					yAxis2Copy = (Axis)ps.YAxis2.Clone();
				}

				// Do the redrawing
				Redraw(false);

				if (ps.XAxis != null && xAxisCopy != null)
				{
					ps.XAxis.WorldMin = xAxisCopy.WorldMin;
					ps.XAxis.WorldMax = xAxisCopy.WorldMax;
				}
				if (ps.YAxis != null && yAxisCopy != null)
				{
					ps.YAxis.WorldMin = yAxisCopy.WorldMin;
					ps.YAxis.WorldMax = yAxisCopy.WorldMax;
				}
				if (ps.XAxis2 != null && xAxis2Copy != null)
				{
					ps.XAxis2.WorldMin = xAxis2Copy.WorldMin;
					ps.XAxis2.WorldMax = xAxis2Copy.WorldMax;
				}
				if (ps.YAxis2 != null && yAxis2Copy != null)
				{
					ps.YAxis2.WorldMin = yAxis2Copy.WorldMin;
					ps.YAxis2.WorldMax = yAxis2Copy.WorldMax;
				}
			}
			else
			{
				// Both branches call Redraw(false). They differ only in whether the previous axis
				// range is restored afterwards.
				Redraw(false);
			}
			Invalidate();

			// LockAxes is true only for the length of this call, so Refresh and Redraw called from
			// elsewhere are not locked.
			if (InnerPlotSurface2D.LockAxes)
			{
				InnerPlotSurface2D.LockAxes = false;
			}
		}

		public override void Refresh()
		{
			Redraw(true);
			Invalidate();
		}

		public void Clear()
		{
			OnControlsCleared();

			Datasets.Clear();
			DrawableItems.Clear();
			DrawableItemsAdditional.Clear();

			// The history is emptied and the wheel flag is reset before Refresh(true), so the
			// final redraw scales to the data again.
			this.Controls.Clear();
			ClearData();

			foreach (IEcoAxis axis in Axes)
			{
				NPlotAxis nAxis = (NPlotAxis)axis;
				nAxis.ScaleMinValueExpand = nAxis.ScaleMinValue;
				nAxis.ScaleMaxValueExpand = nAxis.ScaleMaxValue;
			}

			_xAxisZoomHistoryQueue.Clear();
			_xAxis2ZoomHistoryQueue.Clear();
			_yAxisZoomHistoryQueue.Clear();
			_yAxis2ZoomHistoryQueue.Clear();
			_isMouseWheelZoomedOrMoved = false;

			// Redraw everything
			Refresh(true);
		}
		#endregion

		public bool ShowOrigin
		{
			get
			{
				return _showOrigin;
			}
			set
			{
				if (value == _showOrigin)
					return;

				_showOrigin = value;
				Refresh(true);
				OnSettingChanged(new KeyValueEventArgs("ShowOrigin", value));
			}
		}

		/// <summary>
		/// Gibt an ob die Z-Richtung sichtbar ist oder ob alle Datasets auf XY projeziert werden.
		/// </summary>
		public bool ShowZ
		{
			get
			{
				return _show2ndYAxis;
			}
			set
			{
				if (_show2ndYAxis == value)
					return;
				_show2ndYAxis = value;

				// Markiere alle Datasets entsprechend
				foreach (Dataset ds in Datasets)
				{
					ds.ZUse = value;
				}

				// With Z hidden both secondary axes are dropped from the surface. They are not
				// restored when ShowZ is turned on again.
				if (_show2ndYAxis == false)
				{
					// Lösche die beiden nicht verwendeten Achsen, da PropertySelector die Objekte nicht updatet.
					InnerPlotSurface2D.XAxis2 = null;
					InnerPlotSurface2D.YAxis2 = null;
				}

				OnSettingChanged(new KeyValueEventArgs("ShowZ", value));
			}
		}

		public override ContextMenuStrip RightMouseMenu
		{
			get
			{
				return _contextMenuChart;
			}
		}

		public bool ShowMinMax
		{
			get
			{
				return _showMinMax;
			}
			set
			{
				if (value == _showMinMax)
					return;

				_showMinMax = value;

				// Clear old MinMaxFlags
				if (_showMinMax == false)
				{
					foreach (Dataset ds in Datasets)
					{
						if (ds.DrawableItemsAdditional != null)
							ds.DrawableItemsAdditional.Clear(TagNameMinMax);
					}
				}

				// This forces a full refresh
				Refresh(false);
			}
		}
		
		public bool MinMaxAutoAdjust
		{
			get
			{
				return _minMaxAutoAdjust;
			}
			set
			{
				if (_minMaxAutoAdjust == value)
					return;

				_minMaxAutoAdjust = value;

				// This forces a full refresh
				Refresh(false);
			}
		}

		/// <summary>
		/// Synchronisiert die Achsen miteinander. Dies wird benötigt wenn XY gleich skaliert werden muss.
		/// </summary>
		public AxesCoupling AxesCoupled
		{
			get
			{
				return InnerPlotSurface2D.AxesCoupled;
			}
			set
			{
				// Only the mode is stored. The limits are adjusted later by AdjustIsoMetricAxis.
				InnerPlotSurface2D.AxesCoupled = value;
				OnSettingChanged(new KeyValueEventArgs("AxesCoupled", value));
			}
		}

		/// <summary>
		/// Properties to trick the IDE PropertySelector.
		/// </summary>
		public LanvaVan.NPlot.P3D.ProjectionType ProjectionType
		{
			// Always Orthogonal, and the setter ignores its value.
			get
			{
				return LanvaVan.NPlot.P3D.ProjectionType.Orthogonal;
			}
			set
			{
				// Do nothing
			}
		}

		/// <summary>
		/// This method SHOULD be the standard method to adjust axises in a NPlot-Plot. 
		/// However, the given rules represent the logic well.
		/// </summary>
		/// <param name="plot"></param>
		/// <param name="newConstraintNecessary"></param>
		/// <param name="axisAdjustRule">
		/// Nur verwendet falls der Plot den kompletten Bereich ausfüllt.
		/// TakeOuterValues wird z.B. sinnvoll für den PrintPlot angewendet, da dieser 
		/// sicherstellt, dass alle Messpunkte angezeigt werden
		/// </param>
		static public void AdjustIsoMetricAxis(NPlot2DPlot plot, Boolean newConstraintNecessary, AdjustAxisRule axisAdjustRule)
		{
			// the axes will be manipulated
			PlotSurface2D ps = plot.InnerPlotSurface2D;
			// Only linear and Pi axes on both X and Y are coupled. For any other axis type the
			// method returns before it clears constraints or touches limits.
			if (plot.Axes[0].AxisType != AxisType.Linear &&
				plot.Axes[0].AxisType != AxisType.Pi)
			{
				return;
			}
			if (plot.Axes[1].AxisType != AxisType.Linear &&
				plot.Axes[1].AxisType != AxisType.Pi)
			{
				return;
			}

			if (ps.XAxis != null && ps.YAxis != null)
			{
				// save the original axes settings to be able to work with them
				double xMin = ps.XAxis.WorldMin;
				double xMax = ps.XAxis.WorldMax;
				double yMin1 = ps.YAxis.WorldMin;
				double yMax1 = ps.YAxis.WorldMax;

				switch (plot.AxesCoupled)
				{
					// Independent removes the constraints but leaves the current limits as they
					// are.
					case AxesCoupling.Independent:
						plot.InnerPlotSurface2D.ClearAxesConstraints();
						return;

					case AxesCoupling.IsoMetric:
						// The constraint is only replaced when the caller asks for it. Otherwise
						// the existing aspect constraint stays, and only the limits below are
						// adjusted.
						if (newConstraintNecessary)
						{
							plot.InnerPlotSurface2D.ClearAxesConstraints();
						}

						// Worked example: x 0..10 and y 0..4 give xWidth 10, yWidth 4 and diff 3.
						// TakeOuterValues widens y to -3..7. TakeInnerValues narrows x to 3..7.
						// YAxisFollowsXAxis always gives y the width of x, and XAxisFollowsYAxis
						// gives x the width of y. With equal widths diff is 0 and nothing moves.
						double xWidth = Math.Abs(xMax - xMin);
						double yWidth = Math.Abs(yMax1 - yMin1);
						double diff = Math.Abs(xWidth - yWidth) / 2;

						switch (axisAdjustRule)
						{
							case AdjustAxisRule.TakeOuterValues:
								// Take the axis values, which wraps over all other borders
								if (xWidth < yWidth)
								{
									xMin -= diff;
									xMax += diff;
								}
								else
								{
									yMin1 -= diff;
									yMax1 += diff;
								}
								break;

							case AdjustAxisRule.TakeInnerValues:
								// Take the axis values, which can't be enclosed by all other plots
								if (xWidth > yWidth)
								{
									xMin += diff;
									xMax -= diff;
								}
								else
								{
									yMin1 += diff;
									yMax1 -= diff;
								}
								break;

							case AdjustAxisRule.YAxisFollowsXAxis:
								// The Y axis is dependent from the X-axis
								if (xWidth > yWidth)
								{
									yMin1 -= diff;
									yMax1 += diff;
								}
								else
								{
									yMin1 += diff;
									yMax1 -= diff;
								}
								break;

							case AdjustAxisRule.XAxisFollowsYAxis:
								// The X axis is dependent from the Y-axis
								if (xWidth > yWidth)
								{
									xMin += diff;
									xMax -= diff;
								}
								else
								{
									xMin -= diff;
									xMax += diff;
								}
								break;

							default:
								throw new Exception("Not supported for IsoMetric mode");
						}
						if (newConstraintNecessary)
						{
							// Set Aspectration of 1:1
							plot.InnerPlotSurface2D.AddAxesConstraint(new AspectRatio(1, PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Left));
						}
						break;

					case AxesCoupling.IsoTropic:
						if (newConstraintNecessary)
						{
							plot.InnerPlotSurface2D.ClearAxesConstraints();
						}
						// Here the limits themselves are copied, not only the widths. Example:
						// with x 0..10 and y 2..6, TakeOuterValues gives both 0..10 and
						// TakeInnerValues gives both 2..6.
						switch (axisAdjustRule)
						{
							case AdjustAxisRule.YAxisFollowsXAxis:
								// The Y-axis is dependent from the X axis
								yMax1 = xMax;
								yMin1 = xMin;
								break;

							case AdjustAxisRule.XAxisFollowsYAxis:
								// The X-axis is dependent from the Y-axis
								xMax = yMax1;
								xMin = yMin1;
								break;

							case AdjustAxisRule.TakeOuterValues:
								// Take the axis values, which wraps over all other borders
								if (yMin1 > xMin)
									yMin1 = xMin;
								else
									xMin = yMin1;
								if (yMax1 < xMax)
									yMax1 = xMax;
								else
									xMax = yMax1;
								break;

							case AdjustAxisRule.TakeInnerValues:
								// Take the axis values, which can't be enclosed by all other plots
								if (yMin1 < xMin)
									yMin1 = xMin;
								else
									xMin = yMin1;
								if (yMax1 > xMax)
									yMax1 = xMax;
								else
									xMax = yMax1;
								break;
						}
						if (newConstraintNecessary)
						{
							// Set Aspectration of 1:1
							plot.InnerPlotSurface2D.AddAxesConstraint(new AspectRatio(1, PlotSurface.XAxisPosition.Top, PlotSurface.YAxisPosition.Left));
						}
						break;

					default:
						throw new Exception("Unknown AxesCoupling value");
				}

				// manipulate the original axis settings
				ps.XAxis.WorldMin = xMin;
				ps.XAxis.WorldMax = xMax;
				ps.YAxis.WorldMin = yMin1;
				ps.YAxis.WorldMax = yMax1;
				// The physical axis caches are pointed at the current logical axes, so the new
				// limits are used without a full layout pass.
				if (ps.PhysicalXAxisCache != null)
				{
					ps.PhysicalXAxisCache.Axis = ps.XAxis;
				}
				if (ps.PhysicalXAxis2Cache != null)
				{
					ps.PhysicalXAxis2Cache.Axis = ps.XAxis2;
				}
				if (ps.PhysicalYAxisCache != null)
				{
					ps.PhysicalYAxisCache.Axis = ps.YAxis;
				}
				if (ps.PhysicalYAxis2Cache != null)
				{
					ps.PhysicalYAxis2Cache.Axis = ps.YAxis2;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DefaultDataStore
		{
			// Each read creates a new plot, so the store describes default settings, not this
			// instance.
			get
			{
				return new NPlotStoreObject(new NPlot2DPlot());
			}
		}

		public void CacheAxes(bool saveHistory)
		{
			// With saveHistory false the view is only copied by the base class, not pushed. The
			// wheel flag then keeps RefreshRealTime from rescaling.
			if (saveHistory)
			{
				CacheAxes();
			}
			else
			{
				// Just inherit a copy of the current plot
				base.CacheAxes();
				_isMouseWheelZoomedOrMoved = true;
			}
		}

		public bool IsMouseWheelZoomedOrMoved
		{
			get
			{
				return _isMouseWheelZoomedOrMoved;
			}
		}

		/// <summary>
		/// Saves the current axes limits so that in can be used by the calls ZoomBackOneStep() and OriginalDimensions().
		/// </summary>
		public override void CacheAxes()
		{
			if (InnerPlotSurface2D.XAxis != null)
			{
				_xAxisZoomHistoryQueue.Push((Axis)InnerPlotSurface2D.XAxis.Clone());
			}
			if (InnerPlotSurface2D.YAxis != null)
			{
				_yAxisZoomHistoryQueue.Push((Axis)InnerPlotSurface2D.YAxis.Clone());
			}
			if (InnerPlotSurface2D.XAxis2 != null)
			{
				_xAxis2ZoomHistoryQueue.Push((Axis)InnerPlotSurface2D.XAxis2.Clone());
			}
			if (InnerPlotSurface2D.YAxis2 != null)
			{
				_yAxis2ZoomHistoryQueue.Push((Axis)InnerPlotSurface2D.YAxis2.Clone());
			}
		}

		public int NrZoomStepsBackLeft
		{	
			get
			{
				// Only the Y stacks are counted, taking the larger of the two. The X stacks do not
				// influence this count or the axis lock in RefreshRealTime.
				int zoomSteps = 0;
				if (_yAxisZoomHistoryQueue != null)
					zoomSteps = _yAxisZoomHistoryQueue.Count;
				if (_yAxis2ZoomHistoryQueue != null)
					zoomSteps = Math.Max(zoomSteps, _yAxis2ZoomHistoryQueue.Count);
				return zoomSteps;
			}
		}

		// The required method to update the model
		// The given sender may not be the primary control you are interested in at this time
		// Use this handler if you need agressive updates, and the given code may produce to many calls.
		public override void OnInteractionOccured(Object sender)
		{
			// While the arrows follow the visible range, zoom and drag move them to the new view.
			// Every other sender goes to the base handler.
			if (_showMinMax && _minMaxAutoAdjust)
			{
				// If the sender on the PlotSurface is the primary Control this is what should provide MinMax values
				// In all possible cases the PlotSurface is the sender
				if (sender is ZoomSelection || sender is DragGraphic)
				{
					RefreshMinMaxFlags();
					base.Refresh();
				}
				else
				{
					base.OnInteractionOccured(sender);
				}
			}
			else
			{
				base.OnInteractionOccured(sender);
			}
		}

		private void RefreshMinMaxFlags()
		{
			// Zuerst die alten Flags löschen, ansonsten akkumulieren die sich
			foreach (Dataset ds in Datasets)
			{
				foreach (IPlotDrawable di in ds.DrawableItemsAdditional)
				{
					if (di.Name == TagNameMinMax)
					{
						if (InnerPlotSurface2D.Drawables.Contains(di.InternalDrawableObject))
						{
							InnerPlotSurface2D.Remove(((IDrawable2D)(di).InternalDrawableObject), false);
						}
					}
				}
			}

			UpdateMinMaxFlags(false);

			// Jetzt die neuen hinzufügen 
			foreach (Dataset ds in Datasets)
			{
				foreach (IPlotDrawable di in ds.DrawableItemsAdditional)
				{
					if (di.Name == TagNameMinMax)
					{
						if (InnerPlotSurface2D.Drawables.Contains(di.InternalDrawableObject) == false)
						{
							// Each arrow is placed on the bottom X axis and on the dataset's own Y
							// side, so it is drawn in that dataset's coordinates.
							PlotSurface.XAxisPosition position = PlotSurface.XAxisPosition.Bottom;
							PlotSurface.YAxisPosition datasetYAxis = (ds.UseDefaultYAxis) ? PlotSurface.YAxisPosition.Left : PlotSurface.YAxisPosition.Right;
							InnerPlotSurface2D.Add(((IDrawable2D)(di).InternalDrawableObject), position, datasetYAxis);
						}
					}
				}
			}
		}

		/// <summary>
		/// Does not affect other items that are drawn like a tube.
		/// </summary>
		private void UpdateMinMaxFlags(bool newData)
		{
			if (_showMinMax == false)
				return;

			// Sanity
			if (Datasets == null || Datasets.Count == 0)
				return;
			
			foreach (Dataset ds in Datasets)
			{
				if (ds.DrawableItemsAdditional != null)
					ds.DrawableItemsAdditional.Clear(TagNameMinMax);
			}

			// Sentinels: a minimum still at MaxValue, or a maximum still at MinValue, tells
			// ShowMinMaxItems that no point was found for that axis.
			double minValAxis = double.MaxValue;
			double maxValAxis = double.MinValue;

			double minValAxis2 = double.MaxValue;
			double maxValAxis2 = double.MinValue;

			double minXvalMinAxis = double.MaxValue;
			double minXvalMaxAxis = double.MaxValue;

			double maxXvalMinAxis = double.MinValue;
			double maxXvalMaxAxis = double.MinValue;

			IDataset dsXAxis = null;
			IDataset dsXAxis2 = null;
			IDataset dsYAxis = null;
			IDataset dsYAxis2 = null;

			// The extremes are taken across all visible datasets of one Y axis, and one Min and
			// one Max arrow are drawn per axis. Example: A has its minimum 2 at x 5 and B has 1 at
			// x 7. Then only B gets a Min arrow, at (7, 1). With equal values the earlier dataset
			// keeps it. Datasets whose X and Y counts differ are ignored.
			foreach (Dataset ds in Datasets)
			{
				if (ds.Visible && ds.Y != null && ds.X != null &&
					ds.Y.Values != null && ds.X.Values != null &&
					ds.Y.Values.Count > 0 && ds.X.Values.Count > 0 &&
					ds.Y.Values.Count == ds.X.Values.Count)
				{
					int minIndexX = -1;
					int maxIndexX = -1;
					
					// The whole dataset is searched when arrows do not follow the view or when the
					// data is new. Otherwise only points inside the visible X and Y window count.
					if (_minMaxAutoAdjust == false || newData)
					{
						minIndexX = Statistics.GetMinIndex(ds.Y.Values, 0, ds.Y.Values.Count - 1, true);
						maxIndexX = Statistics.GetMaxIndex(ds.Y.Values, 0, ds.Y.Values.Count - 1, true);
					}
					else
					{
						// Find values in current presented range
						double xAxisMin = InnerPlotSurface2D.XAxis.WorldMin;
						double xAxisMax = InnerPlotSurface2D.XAxis.WorldMax;
						Axis yAis = (ds.UseDefaultYAxis) ? InnerPlotSurface2D.YAxis : InnerPlotSurface2D.YAxis2;
						// A dataset on an axis that is not present is left out of the search.
						if (yAis == null)
							continue;
						double yAxisMin = yAis.WorldMin;
						double yAxisMax = yAis.WorldMax;

						minIndexX = GetMinIndex(ds, xAxisMin, xAxisMax, yAxisMin, yAxisMax);
						maxIndexX = GetMaxIndex(ds, xAxisMin, xAxisMax, yAxisMin, yAxisMax);
					}

					// -1 means no point of this dataset lies in the visible window.
					if (minIndexX != -1 && maxIndexX != -1)
					{
						double minValueX = ds.X.Values[minIndexX];
						double maxValueX = ds.X.Values[maxIndexX];

						double minValueY = ds.Y.Values[minIndexX];
						double maxValueY = ds.Y.Values[maxIndexX];

						if (ds.UseDefaultYAxis)
						{
							// Y
							if (minValueY < minValAxis)
							{
								minValAxis = minValueY;

								minXvalMinAxis = minValueX;
								dsYAxis = ds;
							}

							if (maxValueY > maxValAxis)
							{
								maxValAxis = maxValueY;

								maxXvalMinAxis = maxValueX;
								dsYAxis2 = ds;
							}
						}
						else
						{
							// 2ndY
							if (minValueY < minValAxis2)
							{
								minValAxis2 = minValueY;

								minXvalMaxAxis = minValueX;
								dsXAxis = ds;
							}

							if (maxValueY > maxValAxis2)
							{
								maxValAxis2 = maxValueY;

								maxXvalMaxAxis = maxValueX;
								dsXAxis2 = ds;
							}
						}
					}
				}
			}

			// YAxis1
			ShowMinMaxItems(minXvalMinAxis, maxXvalMinAxis, minValAxis, maxValAxis, dsYAxis, dsYAxis2, true);
				
			// YAxis2
			ShowMinMaxItems(minXvalMaxAxis, maxXvalMaxAxis, minValAxis2, maxValAxis2, dsXAxis, dsXAxis2, false);
		}

		/// <summary>
		/// Find the index of the mintial value inside the Array y and a given x-range
		/// </summary>
		private int GetMinIndex(Dataset dataset, double xAxisMin, double xAxisMax, double yAxisMin, double yAxisMax)
		{
			// The comparison is strict, so on equal values the lowest index wins. NaN values never
			// compare true and are never chosen. If no point is inside the window, -1 is returned.
			int resultIndex = -1;

			int length = Math.Min(dataset.X.Values.Count, dataset.Y.Values.Count);

			double minYValue = double.MaxValue;
			for (int i = 0; i < length; i++)
			{
				double xValue = dataset.X.Values[i];
				double yValue = dataset.Y.Values[i];

				if (xValue >= xAxisMin && xValue <= xAxisMax &&
					yValue >= yAxisMin && yValue <= yAxisMax)
				{
					if (yValue < minYValue)
					{
						minYValue = yValue;
						resultIndex = i;
					}
				}
			}
			return resultIndex;
		}

		/// <summary>
		/// Find the index of the maximal value inside the Array y and a given x-range
		/// </summary>
		private int GetMaxIndex(Dataset dataset, double xAxisMin, double xAxisMax, double yAxisMin, double yAxisMax)
		{
			// Same rules as GetMinIndex: the first index wins on ties, NaN is never chosen, and -1
			// is returned when no point is in the window.
			int resultIndex = -1;

			int length = Math.Min(dataset.X.Values.Count, dataset.Y.Values.Count);
			
			double maxYValue = double.MinValue;
			for (int i = 0; i < length; i++)
			{
				double xValue = dataset.X.Values[i];
				double yValue = dataset.Y.Values[i];

				if (xValue >= xAxisMin && xValue <= xAxisMax &&
					yValue >= yAxisMin && yValue <= yAxisMax)
				{
					if (yValue > maxYValue)
					{
						maxYValue = yValue;
						resultIndex = i;
					}
				}
			}
			return resultIndex;
		}

		private void ShowMinMaxItems(Double xMin, Double xMax, Double yMin, Double yMax, IDataset datasetMin, IDataset datasetMax, Boolean defaultYaxis)
		{
			string sMinMaxText;
			string sXValue = string.Empty;
			string sYValue = string.Empty;

			// The text uses the Y axis of the dataset that holds the point, falling back to the
			// other Y axis when that one is missing. A plot axis without a number formatter takes
			// the one from the matching entry in Axes, index 0 for X, 1 for Y and 2 for the second
			// Y.
			if (yMin != double.MaxValue)
			{
				if (InnerPlotSurface2D.XAxis != null)
				{
					if (InnerPlotSurface2D.XAxis.NumberFormatter == null && Axes[0].NumberFormatter != null)
						InnerPlotSurface2D.XAxis.NumberFormatter = Axes[0].NumberFormatter;

					sXValue = InnerPlotSurface2D.XAxis.FormatValue(xMin);

				}
				if (datasetMin.UseDefaultYAxis)
				{
					if (InnerPlotSurface2D.YAxis != null)
					{
						if (InnerPlotSurface2D.YAxis.NumberFormatter == null && Axes[1].NumberFormatter != null)
							InnerPlotSurface2D.YAxis.NumberFormatter = Axes[1].NumberFormatter;

						sYValue = InnerPlotSurface2D.YAxis.FormatValue(yMin);
					}
					else
					{
						if (InnerPlotSurface2D.YAxis2 != null)
						{
							if (InnerPlotSurface2D.YAxis2.NumberFormatter == null && Axes[2].NumberFormatter != null)
								InnerPlotSurface2D.YAxis2.NumberFormatter = Axes[2].NumberFormatter;
							sYValue = InnerPlotSurface2D.YAxis2.FormatValue(yMin);
						}
					}
				}
				else
				{
					if (InnerPlotSurface2D.YAxis2 != null)
					{
						if (InnerPlotSurface2D.YAxis2.NumberFormatter == null && Axes[2].NumberFormatter != null)
							InnerPlotSurface2D.YAxis2.NumberFormatter = Axes[2].NumberFormatter;
						
						sYValue = InnerPlotSurface2D.YAxis2.FormatValue(yMin);
					}
					else
					{
						if (InnerPlotSurface2D.YAxis != null)
						{
							if (InnerPlotSurface2D.YAxis.NumberFormatter == null && Axes[1].NumberFormatter != null)
								InnerPlotSurface2D.YAxis.NumberFormatter = Axes[1].NumberFormatter;

							sYValue = InnerPlotSurface2D.YAxis.FormatValue(yMin);
						}
					}
				}
				sMinMaxText = string.Format("Min=({0}, {1})", sXValue, sYValue);

				datasetMin.DrawableItemsAdditional.AddNew(
					DrawableCollection.DrawableType.ArrowTextVisibleText,
					new XYPosition(-1, xMin, yMin), TagNameMinMax, sMinMaxText, Color.Black, SystemFonts.MessageBoxFont, 90.0, 20f);
			}

			// datasetMax is only dereferenced when a maximum was found, which also guarantees it
			// is set.
			if (yMax != double.MinValue)
			{
				if (InnerPlotSurface2D.XAxis != null)
				{
					sXValue = InnerPlotSurface2D.XAxis.FormatValue(xMax);
				}
				if (datasetMax.UseDefaultYAxis)
				{
					if (InnerPlotSurface2D.YAxis != null)
						sYValue = InnerPlotSurface2D.YAxis.FormatValue(yMax);
					else if (InnerPlotSurface2D.YAxis2 != null)
						sYValue = InnerPlotSurface2D.YAxis2.FormatValue(yMax);
				}
				else
				{
					if (InnerPlotSurface2D.YAxis2 != null)
						sYValue = InnerPlotSurface2D.YAxis2.FormatValue(yMax);
					else if (InnerPlotSurface2D.YAxis != null)
						sYValue = InnerPlotSurface2D.YAxis.FormatValue(yMax);
				}
				sMinMaxText = string.Format("Max=({0}, {1})", sXValue, sYValue);

				datasetMax.DrawableItemsAdditional.AddNew(
					DrawableCollection.DrawableType.ArrowTextVisibleText,
					new XYPosition(-1, xMax, yMax), TagNameMinMax, sMinMaxText, Color.Black, SystemFonts.MessageBoxFont, 270.0, 20f);
			}
		}
		
		/// <summary>
		/// Enlarge graph too all maximal values. This should be used on startup with no data, in order to provide 
		/// a nice graph. Use this call combined with the ResetContent in the ContextMenu.
		/// </summary>
		public override void OriginalDimensions()
		{
			_xAxisZoomHistoryQueue.Clear();
			_xAxis2ZoomHistoryQueue.Clear();
			_yAxisZoomHistoryQueue.Clear();
			_yAxis2ZoomHistoryQueue.Clear();
			_isMouseWheelZoomedOrMoved = false;

			// Reset drawables
			for (int i = Drawables.Count - 1; i >= 0; i--)
			{
				object drawable = Drawables[i];
				if (drawable is BasePlot2D
					|| drawable is LineItem)
					Drawables.Remove(drawable);
			}

			base.OriginalDimensions();
		}

		public void ZoomBackOneStep()
		{
			Axis axis;
			PlotSurface2D ps = InnerPlotSurface2D;

			// Each axis pops its own stack, and only while that axis exists. When the X history is
			// empty, OriginalDimensions clears all four stacks, so the Y pops below find nothing.
			if (ps.XAxis != null)
			{
				if (_xAxisZoomHistoryQueue.Count > 0)
				{
					axis = _xAxisZoomHistoryQueue.Pop();
					InnerPlotSurface2D.XAxis = axis;
				}
				else
				{
					// Restore default view
					OriginalDimensions();
				}
			}

			if (ps.XAxis2 != null)
			{
				if (_xAxis2ZoomHistoryQueue.Count > 0)
				{
					axis = _xAxis2ZoomHistoryQueue.Pop();
					ps.XAxis2 = axis;
				}
			}
			if (ps.YAxis != null)
			{
				if (_yAxisZoomHistoryQueue.Count > 0)
				{
					axis = _yAxisZoomHistoryQueue.Pop();
					ps.YAxis = axis;
				}
			}
			if (ps.YAxis2 != null)
			{
				if (_yAxis2ZoomHistoryQueue.Count > 0)
				{
					axis = _yAxis2ZoomHistoryQueue.Pop();
					ps.YAxis2 = axis;
				}
			}
			// Stepping back counts as leaving the wheel-zoomed state. After this the lock in
			// RefreshRealTime depends only on the remaining history.
			_isMouseWheelZoomedOrMoved = false;
			if (_showMinMax && _minMaxAutoAdjust)
				RefreshMinMaxFlags();

			Invalidate();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlotLibrary PlotLibrary
		{
    		get 
    		{
        		return PlotLibrary.NPlot2D;
    		}
		}

		System.Windows.Forms.Control.ControlCollection IPeldaDor.Controls
		{
    		get 
    		{ 
        		return this.Controls;
    		}
		}

		System.Drawing.Size IPeldaDor.Size
		{
    		get 
    		{ 
        		return this.Size;
    		}
    		set 
    		{
        		this.Size = value;
    		}
		}

		int IPeldaDor.TabIndex
		{
    		get 
    		{ 
        		return this.TabIndex;
    		}
    		set 
    		{
        		this.TabIndex = value;
    		}
		}

		string IPeldaDor.Name
		{
    		get 
    		{ 
        		return this.Name;
    		}
    		set 
    		{ 
        		this.Name = value;
    		}
		}

		System.Drawing.Point IPeldaDor.Location
		{
    		get 
    		{ 
        		return this.Location;
    		}
    		set 
    		{ 
        		this.Location = value;
    		}
		}

		event System.EventHandler IPeldaDor.Load
		{
    		add 
    		{
        		this.Load += value;
    		}
    		remove 
    		{
        		this.Load -= value;
    		}
		}

		#region IPeldaDor Members

		bool IPeldaDor.Focus()
		{
			return this.Focus();
		}
		#endregion
	}
}
