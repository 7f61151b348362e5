/*
 * A TreeView that fills itself with PropertyTreenode nodes, for an instrument's raw signal
 * properties followed by its calculated ones, or that clears and rebuilds itself from an HEI
 * through the overridable CreateEiTree hook. Each selection change is passed on as
 * SelectedNodeChanged, with the selected node as the new value. RefreshTree picks between the two
 * paths: with no HEI stored but an instrument set, it reapplies the Instrument setter; otherwise
 * it rebuilds from the stored HEI.
 */
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Shared.ElectroChemicalInterface
{
    /// <summary>
    /// A basic treeview that displays an EIso structure.
    /// </summary>
    public class EIsoTreeview : TreeView
    {
        public event ValueChangeEventHandler SelectedNodeChanged;
        private System.ComponentModel.IContainer components;

        #region constructors&destructors

        public EIsoTreeview()
        {
            InitializeComponent();
            // Keeps the selected node highlighted while the tree does not have focus, so the
            // current choice stays visible next to the grids.
            HideSelection = false;
        }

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
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region methods

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            // Raised after the base handler, so AfterSelect subscribers run before
            // SelectedNodeChanged subscribers; the node itself is the value passed on.
            OnSelectedNodeChanged(new ValueChangeEventArgs(e.Node));
        }

        protected virtual void OnSelectedNodeChanged(ValueChangeEventArgs e)
        {
            if (SelectedNodeChanged != null)
                SelectedNodeChanged(this, e);
        }

        /// <summary>
        /// The base version adds no nodes; a derived tree overrides this to build nodes for the
        /// given HEI, which is never null when called from Treeview_RebuildEi.
        /// </summary>
        protected virtual void CreateEiTree(HEI ei)
        {

        }

        /// <summary>
        /// Clears before building so nodes from an earlier HEI or instrument never stay; with a
        /// null HEI the tree is left empty and only repainted.
        /// </summary>
        private void Treeview_RebuildEi(HEI ei)
        {
            this.Nodes.Clear();
            if (ei != null)
                this.CreateEiTree(ei);
            this.Invalidate();
        }

        #endregion

        #region properties

        private Instrument _instrument;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Instrument Instrument
        {
            get { return this._instrument; }
            set
            {
                // Old nodes are removed before the field changes, so the tree never mixes nodes
                // from two instruments.
                this.Nodes.Clear();
                this.Invalidate();
                this._instrument = value;
                // Raw properties are added first, then calculated ones, so calculated nodes always
                // come after all raw nodes.
                foreach (HProperty property in Instrument.Signals.RawProperties)
                {
                    this.Nodes.Add(new PropertyTreenode(property));
                }
                // A calculated property's node carries it for the calculated grid and its raw
                // property for the raw grid.
                foreach (HCalcProperty calculatedProperty in Instrument.Signals.CalcProperties)
                {
                    this.Nodes.Add(new PropertyTreenode(calculatedProperty) { HProperty = calculatedProperty.HRawProperty, HCalcProperty = calculatedProperty });
                }
            }
        }

        private HEI _ei;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private HEI HEi
        {
            get { return this._ei; }
            set
            {
                this._ei = value;
                this.Treeview_RebuildEi(this._ei);
            }
        }

        public void RefreshTree()
        {
            // Example: an instrument set but no HEI gives the property list again; once an HEI is
            // set, the HEI path wins even when an instrument is also set.
            if (this._ei == null && this._instrument != null)
                this.Instrument = this._instrument;
            else
                this.Treeview_RebuildEi(this._ei);
        }

        private void HRawPropertyCollection_Changed(object sender, CollectionEventArgs e)
        {
            // Any change in the watched collection triggers a full rebuild from the stored HEI
            // rather than an update of single nodes.
            this.Treeview_RebuildEi(this._ei);
        }

        #endregion
    }
}
