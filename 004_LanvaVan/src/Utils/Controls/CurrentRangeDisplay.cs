using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Stacks one LedCheckBox per range in CurrentRangeCollection, top to bottom in list order. A
	/// click or the wheel selects a range, and MultiSelect leaves earlier checks lit.
	/// </summary>
	public class CurrentRangeDisplay : UserControl
	{
		#region Constructor
		public CurrentRangeDisplay()
		{
			InitializeComponent();

			// Starts with no labels, since _visibleCurrentRanges is an empty list until
			// CurrentRangeCollection is set.
			ReCreateLedCollection();
			DrawCurrentRanges();
		}
		#endregion

		private readonly System.ComponentModel.Container components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.Name = "CurrentRangeDisplay";
			this.Size = new Size(168, 176);
		}

		private int _totalVisibleLabels = 0;

		private int TotalVisibleLabels
		{
			get { return _totalVisibleLabels; }
		}

		private void ReCalcTotalVisibleLabels()
		{
			_totalVisibleLabels = 0;
			foreach (LedCheckBox cb in _ledCheckBoxCollection)
			{
				if (cb.Visible)
					_totalVisibleLabels++;
			}
		}

		/// <summary>
		/// Lines up the visible Leds and arranges their size.
		/// </summary>
		private void ResizeLedLabels()
		{
			// Guards the division below; with no visible labels nothing is laid out.
			if (TotalVisibleLabels == 0)
				return;

			int totalDisplay = TotalVisibleLabels;
			int defaultHeight;
			int yLocation = 0;

			// Integer split: a height of 176 with three labels gives 58 each and leaves 2 pixels
			// unused at the bottom.
			defaultHeight = this.Size.Height / totalDisplay;
			foreach (LedCheckBox led in _ledCheckBoxCollection)
			{
				if (led.Visible)
				{
					led.Size = new Size(this.Width, defaultHeight);
					led.Location = new Point(0, yLocation);
					yLocation += defaultHeight;
				}
                
			}
		}

		/// <summary>
		/// Removes all LedCheckBoxes from the control's collection.
		/// </summary>
		private void RemoveAllVisibleCurrentRange()
		{
			// Walks backwards because RemoveAt shifts the later indices. Only LedCheckBoxes are
			// removed; other child controls stay.
			int i = this.Controls.Count;
			while (--i >= 0)
			{
				if (this.Controls[i] is LedCheckBox)
				{
					this.Controls.RemoveAt(i);
				}
			}  
		}

		private void ReCreateLedCollection()
		{
			// Labels for ranges still listed are reused and keep their Checked state and Click
			// handler. Only new ranges get fresh labels, and the order follows the range list.
			LedCheckBoxCollection col = new LedCheckBoxCollection();
			foreach (CurrentRange cr in _visibleCurrentRanges)
			{
				if (_ledCheckBoxCollection.ContainsCurrentRange(cr))
					col.Add(_ledCheckBoxCollection[cr]);
				else
					col.Add(CreateLedLabel(cr));
			}
			_ledCheckBoxCollection.Clear();
			_ledCheckBoxCollection = col;
			ReCalcTotalVisibleLabels();
		}

		/// <summary>
		/// Creates an LedCheckBox with textproperty.
		/// </summary>
		private LedCheckBox CreateLedLabel(CurrentRange cr)
		{
			// Tag carries the range back to Led_Click. Color and alignment are copied from the
			// current settings so new labels match the existing ones.
			LedCheckBox led = new LedCheckBox()
			                  	{
			                  		Text = EcoConvert.ConvertToString<CurrentRange>(cr),
			                  		AutoCheck = AutoActivate,
			                  		ActivatedColor = ActivatedColor,
			                  		Tag = cr,
			                  		TextAlign = TextAlign
			                  	};
			led.Click += Led_Click;
			return led;
		}

		/// <summary>
		/// Calls the ResizeLedLabels-Method to line up the LEDS and redraws these to the control.
		/// </summary>
		private void DrawCurrentRanges()
		{
			// Sizes are set before the labels are added back, so each one appears already in
			// place.
			RemoveAllVisibleCurrentRange();		
			ResizeLedLabels();
			foreach (LedCheckBox ledCheckBox in _ledCheckBoxCollection)
			{
				this.Controls.Add(ledCheckBox);
			}
		}

		/// <summary>
		/// When a led is chantged visibility.
		/// </summary>
		/// <param name="sender"> LedCheckbox</param>
		/// <param name="e">EventArgs</param>
		private void Led_VisibleChanged(object sender, EventArgs e)
		{
			DrawCurrentRanges();
		}

		/// <summary>
		/// When a led is clicked.
		/// </summary>
		/// <param name="sender"> LedCheckBox</param>
		/// <param name="e">EventArgs</param>
		private void Led_Click(object sender, EventArgs e)
		{
			LedCheckBox ledCb = (LedCheckBox) sender;
			CurrentRange curRange = (CurrentRange) ledCb.Tag;
			
			// Click is raised before any selection change, so handlers still read the previous
			// SelectedCurrentRange.
			this.OnCurrentRangeClick(this, new CurrentRangeClickEventArgs( curRange ) );
			
			if (this.AutoSelect)
				this.SelectedCurrentRange = curRange;

		
			// Taking focus lets the control receive the wheel messages that OnMouseWheel uses to
			// step the selection.
			this.Focus();
		}

		/// <summary>
		/// Event handler which is used to handle the mouseclick a currentrange.
		/// </summary>
		private CurrentRangeClickEventHandler _currentRangeClickEventHandler;
		/// <summary>
		/// Declared on this type, so code subscribing through a CurrentRangeDisplay reference gets
		/// this event rather than Control.Click.
		/// </summary>
		public event CurrentRangeClickEventHandler Click
		{
			add { _currentRangeClickEventHandler += value; }
			remove { _currentRangeClickEventHandler -= value; }
		}
		protected void OnCurrentRangeClick(object sender, CurrentRangeClickEventArgs e)
		{
			if (_currentRangeClickEventHandler != null)
				_currentRangeClickEventHandler.Invoke(sender, e);
		}

		/// <summary>
		/// Event handler which is used to handle the change a currentrange.
		/// </summary>
		private EventHandler _currentRangeChangeEventHandler;

		public event EventHandler CurrentRangeChanged
		{
			add { _currentRangeChangeEventHandler += value; }
			remove { _currentRangeChangeEventHandler -= value; }
		}
		protected void OnCurrentRangeChanged(object sender, EventArgs e)
		{
			if (_currentRangeChangeEventHandler != null)
				_currentRangeChangeEventHandler.Invoke(sender, e);
		}

		#region Properties

		private CurrentRange _selectedCurrentRange = CurrentRange.CR10_1mA;
		/// <summary>
		/// Gets or sets the currentrange, and sets it active in the LedCollection.
		/// </summary>
		[Category("Data"),
		Description("The selected currentrange in the control.")]
		public CurrentRange SelectedCurrentRange
		{
			get { return _selectedCurrentRange; }
			set
			{
				// CurrentRangeChanged is raised only on a real change; setting the same range just
				// re-checks its label. A range with no label is still stored and reported, with
				// nothing lit.
				if (_selectedCurrentRange != value)
				{
					// Single selection clears every check first. With MultiSelect, earlier checks
					// stay lit.
					if (!MultiSelect)
					{
						foreach (LedCheckBox led in _ledCheckBoxCollection)
							led.Checked = false;  
					}
					
					_selectedCurrentRange = value;
					
					if (this.LedCheckBoxCollection.ContainsCurrentRange(_selectedCurrentRange))
						_ledCheckBoxCollection[_selectedCurrentRange].Checked = true;

					OnCurrentRangeChanged(this, EventArgs.Empty);
				}
				else
				{
					if (this.LedCheckBoxCollection.ContainsCurrentRange(_selectedCurrentRange))
						_ledCheckBoxCollection[_selectedCurrentRange].Checked = true;
				}
				
			}
		}

		private IEnumerable<CurrentRange> _visibleCurrentRanges = new List<CurrentRange>();
		/// <summary>
		/// Gets or sets the visible currentranges, and recreates the LedCheckBoxCollection to contain only the visible one.
		/// </summary>
		[Category("Data"), Description("The current ranges visible in the control.")]
		public IEnumerable<CurrentRange> CurrentRangeCollection
		{
			get { return _visibleCurrentRanges; }
			set 
			{
				// The enumerable is kept by reference and enumerated again on every rebuild. A
				// null value throws during the rebuild.
				_visibleCurrentRanges = value;
				OnVisableCurrentRangesChange();
			}
		}

		private ContentAlignment _alignment = ContentAlignment.MiddleLeft;
		/// <summary>
		/// Gets or sets the ContentAlignment for all Leds.
		/// </summary>
		[Category("Appearance"), Description("Determines the position of the led-text.")]
		public ContentAlignment TextAlign
		{
			get { return _alignment; }
			set
			{
				_alignment = value;
				// Only existing labels are updated here; labels created later take the value in
				// CreateLedLabel.
				foreach (LedCheckBox cb in _ledCheckBoxCollection)
				{
					cb.TextAlign = _alignment;
				}
			}
		}

		private LedCheckBoxCollection _ledCheckBoxCollection = new LedCheckBoxCollection();
		/// <summary>
		/// A list of all LedCheckBoxes.
		/// </summary>
		[Category("Data"), Description("The collection of LedLabels.")]
		public LedCheckBoxCollection LedCheckBoxCollection
		{
			get { return _ledCheckBoxCollection; }
		}

		private Color _activatedColor = Color.Yellow;
		/// <summary>
		/// Gets or sets the activatedcolor for all Leds.
		/// </summary>
		[Category("Appearance"), Description("Color used to display the text when leds are activated.")]
		public Color ActivatedColor
		{
			get { return _activatedColor; }
			set
			{
				_activatedColor = value;
				foreach (LedCheckBox cb in _ledCheckBoxCollection)
				{
					cb.ActivatedColor = _activatedColor;
				}
			}
		}

		private bool _autoActivate = false;

		/// <summary>
		/// Gets or sets whether the leds change their checked state when the user clicks on them.
		/// </summary>
		[Category("Behavior"), Description("Change CurrentRange active-state when user clicks on currentrange. (Value overriden by AutoSelect)")]
		public bool AutoActivate
		{
			get { return _autoActivate; }
			set
			{
				_autoActivate = value;
				foreach (LedCheckBox cb in _ledCheckBoxCollection)
				{
					cb.AutoCheck = _autoActivate;
				}
			}
		}


		private bool _autoSelect;

		[Category("Behavior"), Description("Select automatically the user clicked currentrange.")]
		public bool AutoSelect
		{
			get { return _autoSelect; }
			set 
			{
				// Turning AutoSelect on or off re-checks the label of the selected range.
				if (_autoSelect != value)
				{
					_autoSelect = value;
					if (_ledCheckBoxCollection.ContainsCurrentRange(SelectedCurrentRange))
						_ledCheckBoxCollection[SelectedCurrentRange].Checked = true;
				}
			}
		}

		private bool _multiSelect = false;
		/// <summary>
		/// Indicates if it's alowed to select multiple ranges. If true *AutoSelect* must also be TRUE.
		/// </summary>
		[Category("Behavior"), Description("Indicated if it is possible to select multiple current ranges.")]
		public bool MultiSelect
		{
			get { return _multiSelect; }
			set { _multiSelect = value; }
		}
		#endregion


		#region Mousewheel Action redefined
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (_autoSelect)
			{
				// The selection moves only to the adjacent enum value, and only if that range has
				// a label. A gap or the end of the enum leaves the selection unchanged rather than
				// skipping ahead.
				CurrentRange nextCurrentRange = this.SelectedCurrentRange;
				if (e.Delta > 0 )
				{
					if (_ledCheckBoxCollection.ContainsCurrentRange(++nextCurrentRange))
						this.SelectedCurrentRange = nextCurrentRange;
				}
				else if (e.Delta < 0)
				{
					if (_ledCheckBoxCollection.ContainsCurrentRange(--nextCurrentRange))
						this.SelectedCurrentRange = nextCurrentRange;
				}
			}
			// The base call runs whether or not AutoSelect is on, so MouseWheel subscribers still
			// see every notch.
			base.OnMouseWheel(e);
		}
		#endregion

		#region Redefined Events

		protected void OnVisableCurrentRangesChange()
		{
			ReCreateLedCollection();
			DrawCurrentRanges();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Labels are re-split over the new height.
			ResizeLedLabels();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
		}
		#endregion

	}
}
