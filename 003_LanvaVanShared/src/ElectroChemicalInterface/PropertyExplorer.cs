/*
 * Shows an instrument's properties in a form. A tree control created in code fills the left panel,
 * and the right side stacks a raw-property grid above a calculated-property grid. The instrument
 * constructor hands the instrument to the tree and listens for selection changes, so picking a
 * PropertyTreenode loads its two property objects into the grids. The Refresh button rebuilds the
 * tree, and the tree is disposed when the form closes, with Dispose tolerating that it is already
 * gone.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Shared.ElectroChemicalInterface
{
	public class PropertyExplorer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelPropertyTreeview;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelPropertyGrids;
		private System.Windows.Forms.Panel panelRawProperty;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panelCalcProperty;
		private System.Windows.Forms.PropertyGrid propertyGridRawProperty;
		private System.Windows.Forms.PropertyGrid propertyGridCalcProperty;
		private System.Windows.Forms.Label labelRawProperty;
		private System.Windows.Forms.Label labelCalcProperty;
		private System.Windows.Forms.Panel panelPropertyTreeviewInside;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnRefresh;

		private readonly System.ComponentModel.Container components = null;
		private EIsoTreeview _eisoTreeview;

		public PropertyExplorer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent, because the panel the tree is added to is
			// created there.
			InitializeComponentInCode();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the tree exists before its Instrument
		/// is set. Only this constructor subscribes to selection changes.
		/// </summary>
		public PropertyExplorer(LanvaVan.Renteria.Instrument instrument) : this()
		{
			_eisoTreeview.Instrument = instrument;
			_eisoTreeview.SelectedNodeChanged += new ValueChangeEventHandler(EisoTreeview_SelectedNodeChanged);
		}

		private void InitializeComponentInCode()
		{
			_eisoTreeview = new EIsoTreeview();
			_eisoTreeview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPropertyTreeviewInside.Controls.Add(_eisoTreeview);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// OnClosed may already have disposed and nulled the tree, so the null check avoids
				// a NullReferenceException here.
				if(_eisoTreeview != null)
				{
					_eisoTreeview.Dispose();
				}
				_eisoTreeview = null;

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Releases the tree as soon as the window closes rather than waiting for Dispose; nulling
		/// the field lets Dispose skip it later.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if(_eisoTreeview != null)
			{
				_eisoTreeview.Dispose();
			}
			_eisoTreeview = null;
			base.OnClosed (e);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelPropertyTreeview = new System.Windows.Forms.Panel();
			this.btnAdd = new System.Windows.Forms.Button();
			this.panelPropertyTreeviewInside = new System.Windows.Forms.Panel();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelPropertyGrids = new System.Windows.Forms.Panel();
			this.panelCalcProperty = new System.Windows.Forms.Panel();
			this.propertyGridCalcProperty = new System.Windows.Forms.PropertyGrid();
			this.labelCalcProperty = new System.Windows.Forms.Label();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panelRawProperty = new System.Windows.Forms.Panel();
			this.propertyGridRawProperty = new System.Windows.Forms.PropertyGrid();
			this.labelRawProperty = new System.Windows.Forms.Label();
			this.panelPropertyTreeview.SuspendLayout();
			this.panelPropertyGrids.SuspendLayout();
			this.panelCalcProperty.SuspendLayout();
			this.panelRawProperty.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPropertyTreeview
			// 
			this.panelPropertyTreeview.Controls.Add(this.btnAdd);
			this.panelPropertyTreeview.Controls.Add(this.panelPropertyTreeviewInside);
			this.panelPropertyTreeview.Controls.Add(this.btnRemove);
			this.panelPropertyTreeview.Controls.Add(this.btnRefresh);
			this.panelPropertyTreeview.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelPropertyTreeview.Location = new System.Drawing.Point(0, 0);
			this.panelPropertyTreeview.Name = "panelPropertyTreeview";
			this.panelPropertyTreeview.Size = new System.Drawing.Size(304, 566);
			this.panelPropertyTreeview.TabIndex = 0;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.Location = new System.Drawing.Point(13, 499);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(77, 35);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add";
			// 
			// panelPropertyTreeviewInside
			// 
			this.panelPropertyTreeviewInside.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panelPropertyTreeviewInside.Location = new System.Drawing.Point(0, 0);
			this.panelPropertyTreeviewInside.Name = "panelPropertyTreeviewInside";
			this.panelPropertyTreeviewInside.Size = new System.Drawing.Size(304, 487);
			this.panelPropertyTreeviewInside.TabIndex = 0;
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRemove.Location = new System.Drawing.Point(102, 499);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(90, 35);
			this.btnRemove.TabIndex = 1;
			this.btnRemove.Text = "Remove";
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRefresh.Location = new System.Drawing.Point(205, 499);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(89, 35);
			this.btnRefresh.TabIndex = 1;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitter1.Location = new System.Drawing.Point(304, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(6, 566);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panelPropertyGrids
			// 
			this.panelPropertyGrids.Controls.Add(this.panelCalcProperty);
			this.panelPropertyGrids.Controls.Add(this.splitter2);
			this.panelPropertyGrids.Controls.Add(this.panelRawProperty);
			this.panelPropertyGrids.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPropertyGrids.Location = new System.Drawing.Point(310, 0);
			this.panelPropertyGrids.Name = "panelPropertyGrids";
			this.panelPropertyGrids.Size = new System.Drawing.Size(218, 566);
			this.panelPropertyGrids.TabIndex = 2;
			// 
			// panelCalcProperty
			// 
			this.panelCalcProperty.Controls.Add(this.propertyGridCalcProperty);
			this.panelCalcProperty.Controls.Add(this.labelCalcProperty);
			this.panelCalcProperty.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCalcProperty.Location = new System.Drawing.Point(0, 415);
			this.panelCalcProperty.Name = "panelCalcProperty";
			this.panelCalcProperty.Size = new System.Drawing.Size(218, 151);
			this.panelCalcProperty.TabIndex = 2;
			// 
			// propertyGridCalcProperty
			// 
			this.propertyGridCalcProperty.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGridCalcProperty.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGridCalcProperty.Location = new System.Drawing.Point(0, 23);
			this.propertyGridCalcProperty.Name = "propertyGridCalcProperty";
			this.propertyGridCalcProperty.Size = new System.Drawing.Size(218, 128);
			this.propertyGridCalcProperty.TabIndex = 0;
			// 
			// labelCalcProperty
			// 
			this.labelCalcProperty.BackColor = System.Drawing.SystemColors.Highlight;
			this.labelCalcProperty.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelCalcProperty.Location = new System.Drawing.Point(0, 0);
			this.labelCalcProperty.Name = "labelCalcProperty";
			this.labelCalcProperty.Size = new System.Drawing.Size(218, 23);
			this.labelCalcProperty.TabIndex = 2;
			this.labelCalcProperty.Text = "Calc property data";
			this.labelCalcProperty.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter2
			// 
			this.splitter2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 409);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(218, 6);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			// 
			// panelRawProperty
			// 
			this.panelRawProperty.Controls.Add(this.propertyGridRawProperty);
			this.panelRawProperty.Controls.Add(this.labelRawProperty);
			this.panelRawProperty.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelRawProperty.Location = new System.Drawing.Point(0, 0);
			this.panelRawProperty.Name = "panelRawProperty";
			this.panelRawProperty.Size = new System.Drawing.Size(218, 409);
			this.panelRawProperty.TabIndex = 0;
			// 
			// propertyGridRawProperty
			// 
			this.propertyGridRawProperty.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGridRawProperty.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGridRawProperty.Location = new System.Drawing.Point(0, 23);
			this.propertyGridRawProperty.Name = "propertyGridRawProperty";
			this.propertyGridRawProperty.Size = new System.Drawing.Size(218, 386);
			this.propertyGridRawProperty.TabIndex = 0;
			// 
			// labelRawProperty
			// 
			this.labelRawProperty.BackColor = System.Drawing.SystemColors.Highlight;
			this.labelRawProperty.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelRawProperty.Location = new System.Drawing.Point(0, 0);
			this.labelRawProperty.Name = "labelRawProperty";
			this.labelRawProperty.Size = new System.Drawing.Size(218, 23);
			this.labelRawProperty.TabIndex = 1;
			this.labelRawProperty.Text = "Raw property data";
			this.labelRawProperty.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PropertyExplorer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.ClientSize = new System.Drawing.Size(528, 566);
			this.Controls.Add(this.panelPropertyGrids);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelPropertyTreeview);
			this.Name = "PropertyExplorer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Signals explorer and editor.";
			this.panelPropertyTreeview.ResumeLayout(false);
			this.panelPropertyGrids.ResumeLayout(false);
			this.panelCalcProperty.ResumeLayout(false);
			this.panelRawProperty.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Any node that is not a PropertyTreenode is ignored, so the grids keep showing the
		/// previous selection.
		/// </summary>
		private void EisoTreeview_SelectedNodeChanged(object sender, LanvaVan.Utils.ValueChangeEventArgs e)
		{
			PropertyTreenode propTreenode = e.Value as PropertyTreenode;

			if (propTreenode == null)
			{
				return;
			}

			this.propertyGridRawProperty.SelectedObject = propTreenode.HProperty;
			// A node built with the single-argument constructor has no calculated property, so
			// this grid then shows nothing.
			this.propertyGridCalcProperty.SelectedObject = propTreenode.HCalcProperty;
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			_eisoTreeview.RefreshTree();
		}
	}

	/// <summary>
	/// A tree node that carries a raw property and an optional calculated property for the
	/// explorer's two grids.
	/// </summary>
	public class PropertyTreenode : System.Windows.Forms.TreeNode
	{
		private HProperty _rawProperty;
		private HCalcProperty _calcProperty;

		/// <summary>
		/// The node's text is the property's Name. A null hProperty therefore throws in the base
		/// call, before the body runs.
		/// </summary>
		public PropertyTreenode(HProperty hProperty) : base(hProperty.Name)
		{
			this.HProperty = hProperty;
		}

		/// <summary>
		/// Chains to the single-property constructor, so the node text and HProperty both come from
		/// rawProperty.
		/// </summary>
		public PropertyTreenode(HRawProperty rawProperty, HCalcProperty calcProperty) : this(rawProperty)
		{
			this.HCalcProperty = calcProperty;
		}

		#region Properties

		public HProperty HProperty
		{
			get { return  _rawProperty; }
			set { _rawProperty = value; }
		}

		public HCalcProperty HCalcProperty
		{
			get { return _calcProperty; }
			set { _calcProperty = value; }
		}

		#endregion
	}
}
