using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Renteria.EI.EIProperties;

namespace LanvaVan.Renteria.SamplerEditor
{
	/// <summary>
	/// Sampler editor: one SamplerEditItem row per signal of the instrument on the left, the
	/// configuration the rows make on the right. Sampler hands back a sampler built from the rows:
	/// time, a non-optimized and an optimized ADC segment, a get-value segment and a calculated
	/// segment for the calculated signals and the d/dt derivatives.
	/// </summary>
	public class SamplerEditControlExtended : UserControl
	{
		private readonly Panel panelItems;
		private readonly Panel panelHeader;
		private readonly Label lblSignal;
		private readonly Label lblSample;
		private readonly Label lblOptimized;
		private readonly Label lblDdt;
		private readonly Splitter splitter;
		private readonly SamplerEditTreeControl samplerEditTreeControl;
		private readonly SamplerEditItemCollection _items;

		private Instrument _instrument;
		private HEISampler _sampler;
		private Color _borderColor = Color.Black;
		private bool _loading;

		public SamplerEditControlExtended()
		{
			this.panelItems = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.ControlLightLight };
			this.panelHeader = new Panel { Dock = DockStyle.Top, Height = 16, BackColor = SystemColors.ControlLight };
			this.lblSignal = new Label { Dock = DockStyle.Fill, Text = "Signal", TextAlign = ContentAlignment.MiddleLeft };
			this.lblSample = new Label { Dock = DockStyle.Right, Width = 47, Text = "Sample", TextAlign = ContentAlignment.MiddleCenter };
			this.lblOptimized = new Label { Dock = DockStyle.Right, Width = 39, Text = "Opt.", TextAlign = ContentAlignment.MiddleCenter };
			this.lblDdt = new Label { Dock = DockStyle.Right, Width = 21, Text = "d/dt", TextAlign = ContentAlignment.MiddleCenter };
			this.panelHeader.Controls.Add(this.lblSignal);
			this.panelHeader.Controls.Add(this.lblSample);
			this.panelHeader.Controls.Add(this.lblOptimized);
			this.panelHeader.Controls.Add(this.lblDdt);

			this.samplerEditTreeControl = new SamplerEditTreeControl { Dock = DockStyle.Right, Width = 240 };
			this.splitter = new Splitter { Dock = DockStyle.Right };

			this.SuspendLayout();
			this.Controls.Add(this.panelItems);
			this.Controls.Add(this.panelHeader);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.samplerEditTreeControl);
			this.Padding = new Padding(1);
			this.Name = "SamplerEditControlExtended";
			this.Size = new Size(545, 278);
			this.ResumeLayout(false);

			_items = new SamplerEditItemCollection(this.panelItems);
			_items.DataChanged += new EventHandler(this.items_DataChanged);
		}

		/// <summary>
		/// Colour of the one-pixel frame around the control.
		/// </summary>
		public Color BorderColor
		{
			get { return _borderColor; }
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Pen pen = new Pen(_borderColor))
			{
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}

		/// <summary>
		/// The instrument whose signals are offered; setting it rebuilds the rows and marks those
		/// the present sampler holds.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Instrument Instrument
		{
			get { return _instrument; }
			set
			{
				_instrument = value;
				FillItems();
				LoadSampler();
			}
		}

		/// <summary>
		/// The sampler edited. Reading it with an instrument set gives a sampler built from the
		/// rows; without one the sampler given is handed back.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HEISampler Sampler
		{
			get
			{
				if (_instrument == null)
				{
					return _sampler;
				}
				return BuildSampler();
			}
			set
			{
				_sampler = value;
				LoadSampler();
			}
		}

		/// <summary>
		/// One row per raw signal (an integrator gets a charge and an integrated-current row), then
		/// one per calculated signal that no raw signal stands for.
		/// </summary>
		private void FillItems()
		{
			_loading = true;
			try
			{
				_items.Clear();
				if (_instrument == null)
				{
					return;
				}
				foreach (HRawProperty raw in _instrument.Signals.RawProperties)
				{
					if (raw is HRawPropertyIntegrator)
					{
						_items.Add(raw, HRawPropertyIntegrator.CalcTypes.Charge);
						_items.Add(raw, HRawPropertyIntegrator.CalcTypes.IntegratedCurrent);
					}
					else
					{
						_items.Add(raw);
					}
				}
				foreach (HCalcProperty calc in _instrument.Signals.CalcProperties)
				{
					bool ofRaw = false;
					foreach (HRawProperty raw in _instrument.Signals.RawProperties)
					{
						HRawPropertyIntegrator integrator = raw as HRawPropertyIntegrator;
						if (calc.Equals(raw.CalcProperty) || (integrator != null && calc.Equals(integrator.CalcICProperty)))
						{
							ofRaw = true;
							break;
						}
					}
					if (!ofRaw && !(calc is HCalcDerivativeProperty))
					{
						_items.Add(calc);
					}
				}
			}
			finally
			{
				_loading = false;
			}
		}

		/// <summary>
		/// Marks the rows of the signals the sampler holds, with their optimized and d/dt state.
		/// </summary>
		private void LoadSampler()
		{
			_loading = true;
			try
			{
				foreach (SamplerEditItem item in _items)
				{
					item.Sample = false;
				}
				if (_sampler != null)
				{
					if (_sampler.HTimeProperty != null)
					{
						SamplerEditItem timeItem = _items[_sampler.HTimeProperty.RoleUri];
						if (timeItem != null)
						{
							timeItem.Sample = true;
						}
					}
					foreach (ISampleSegment segment in _sampler.SampleSegments)
					{
						SampleSegmentAdc164 adcSegment = segment as SampleSegmentAdc164;
						foreach (ISampleSegmentItem segmentItem in segment.Items)
						{
							if (segmentItem.Property == null)
							{
								continue;
							}
							if (segmentItem.Property is HCalcDerivativeProperty)
							{
								// The derivative's role URI is "yRole'xRole"; the row of y gets d/dt.
								SamplerEditItem yItem = FindItem(segmentItem.Property.RoleUri.Split('\'')[0]);
								if (yItem != null)
								{
									yItem.Sample = true;
									yItem.Ddt = true;
								}
								continue;
							}
							HRawPropertyIntegrator.CalcTypes calcIx = segmentItem is HSampleSegmentItem
								? ((HSampleSegmentItem)segmentItem).CalcIx
								: HRawPropertyIntegrator.CalcTypes.NotUsed;
							SamplerEditItem item = _items[segmentItem.Property.RoleUri, calcIx];
							if (item == null)
							{
								continue;
							}
							item.Sample = true;
							if (adcSegment != null)
							{
								item.Optimized = adcSegment.Optimized;
							}
						}
					}
				}
			}
			finally
			{
				_loading = false;
			}
			ShowSampler();
		}

		/// <summary>
		/// The row of a signal by role URI, also matching a raw row through its calculated signal.
		/// </summary>
		private SamplerEditItem FindItem(string roleUri)
		{
			foreach (SamplerEditItem item in _items)
			{
				HRawProperty raw = item.HProperty as HRawProperty;
				if (item.HProperty.RoleUri.Equals(roleUri)
					|| (raw != null && raw.CalcProperty != null && raw.CalcProperty.RoleUri.Equals(roleUri)))
				{
					return item;
				}
			}
			return null;
		}

		private HEISampler BuildSampler()
		{
			HEISampler sampler = new HEISampler();

			SamplerEditItem time = _items.Time;
			if (time != null)
			{
				sampler.HTimeProperty = (HRawPropertyTime)time.HProperty;
			}

			SamplerEditItemCollection nonOptimized = _items.ItemsAdc164NonOptimized;
			if (nonOptimized.Count > 0)
			{
				// Single samples without averaging time; gain switching needs a sample time, so
				// the gain is fixed as for the charge segment.
				SampleSegmentAdc164 segment = new SampleSegmentAdc164(0, true);
				segment.SampleTechnique = SampleTechnique.FixedAutoGain;
				AddAdcItems(segment, nonOptimized);
				segment.SetOptimized(false);
				sampler.SampleSegments.Add(segment);
			}

			SamplerEditItemCollection optimized = _items.ItemsAdc164Optimized;
			if (optimized.Count > 0)
			{
				SampleSegmentAdc164 segment = new SampleSegmentAdc164();
				AddAdcItems(segment, optimized);
				segment.SetOptimized(true);
				sampler.SampleSegments.Add(segment);
			}

			if (_items.ItemsGetValues.Count > 0)
			{
				SampleSegmentGetValues segment = new SampleSegmentGetValues();
				foreach (SamplerEditItem item in _items.ItemsGetValues)
				{
					segment.SampleSegmentGetValueItems.Add(new HSampleSegmentGetValueItem((HRawPropertyGetValue)item.HProperty));
				}
				sampler.SampleSegments.Add(segment);
			}

			SampleSegmentCalcOnly calcSegment = new SampleSegmentCalcOnly();
			foreach (SamplerEditItem item in _items.ItemsCalcOnly)
			{
				calcSegment.CalcOnlySegmentItems.Add(new HSampleSegmentItem((HCalcProperty)item.HProperty));
			}
			if (sampler.HTimeProperty != null && sampler.HTimeProperty.CalcProperty != null)
			{
				foreach (SamplerEditItem item in _items.ItemsDerivative)
				{
					HCalcDerivativeProperty derivative = GetDerivative(item, sampler.HTimeProperty.CalcProperty);
					if (derivative != null)
					{
						calcSegment.CalcOnlySegmentItems.Add(new HSampleSegmentItem(derivative));
					}
				}
			}
			if (calcSegment.Items.Count > 0)
			{
				sampler.SampleSegments.Add(calcSegment);
			}

			return sampler;
		}

		private static void AddAdcItems(SampleSegmentAdc164 segment, SamplerEditItemCollection items)
		{
			foreach (SamplerEditItem item in items)
			{
				HSampleSegmentItem segmentItem = new HSampleSegmentItem((HRawPropertyAdc164)item.HProperty);
				segmentItem.CalcIx = item.CalcIx;
				segment.Adc164SegmentItems.Add(segmentItem);
			}
		}

		/// <summary>
		/// The d/dt of a row's signal: role URI "yRole'timeRole", unit "&lt;y unit&gt;/s", reused
		/// when the instrument already holds it, as the standard procedures build it.
		/// </summary>
		private HCalcDerivativeProperty GetDerivative(SamplerEditItem item, HCalcProperty timeCalc)
		{
			HRawProperty raw = item.HProperty as HRawProperty;
			HCalcProperty y = raw != null ? raw.CalcProperty : item.HProperty as HCalcProperty;
			if (y == null)
			{
				return null;
			}
			string roleUri = y.RoleUri + "'" + timeCalc.RoleUri;
			TheRenteria renteria = TheRenteria.FindInstance(y) ?? TheRenteria.DefaultInstance;
			if (renteria.ContainsObjectWithRoleUri(roleUri))
			{
				return renteria.FindObjectWithRoleUri(roleUri) as HCalcDerivativeProperty;
			}
			HCalcDerivativeProperty derivative = new HCalcDerivativeProperty(y, timeCalc, roleUri, y.Unit + "/s");
			renteria.RegisterObject(derivative);
			return derivative;
		}

		private void items_DataChanged(object sender, EventArgs e)
		{
			if (!_loading)
			{
				ShowSampler();
			}
		}

		private void ShowSampler()
		{
			this.samplerEditTreeControl.HEISampler = this.Sampler;
			this.samplerEditTreeControl.ExpandAll();
		}
	}
}
