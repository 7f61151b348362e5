/*
 * Keeps the sampler's edit items in an ordered list and, when built with a panel, mirrors each
 * add, remove and clear into that panel's controls. Every item passed to Add is hooked to
 * item_DataChanged. That handler spreads a Sample toggle to related items through their source
 * properties, ties Ddt to the time item, and then raises the collection's own DataChanged. The
 * filtering properties build a new list or panel-less collection on each read, holding only
 * sampled items that pass a property-type or flag test.
 */
using System.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.SamplerEditor;

namespace LanvaVan.Renteria.SamplerEditor
{
    public class SamplerEditItemCollection : CollectionBase
    {
        /// <summary>
        /// Null when built with the parameterless constructor, as the filtered views are; then Add,
        /// Remove and clear touch only the list.
        /// </summary>
        readonly Panel _panelItems;

        public event EventHandler DataChanged;

        internal SamplerEditItemCollection()
        {

        }

        internal SamplerEditItemCollection(Panel panelItems)
        {
            _panelItems = panelItems;
        }

        public int Add(HProperty p)
        {
            return Add(new SamplerEditItem(p));
        }

        public int Add(HProperty p, HRawPropertyIntegrator.CalcTypes calcix)
        {
            return Add(new SamplerEditItem(p, calcix));
        }

        /// <summary>
        /// WinForms docks controls from the back of the z-order to the front, so bringing each new
        /// item to the front places it below the earlier ones; returns the item's list index.
        /// </summary>
        public int Add(SamplerEditItem item)
        {
            if (_panelItems != null)
            {
                item.Dock = DockStyle.Top;
                _panelItems.Controls.Add(item);
                item.BringToFront();

            }
            // Only items added here report changes back to this collection; items copied into
            // filtered views through List.Add are not hooked.
            item.DataChanged += new EventHandler(item_DataChanged);
            return List.Add(item);
        }

        /// <summary>
        /// Returns the first item in list order whose property RoleUri equals the name and whose
        /// CalcIx matches, or null; the string-only indexer ignores CalcIx.
        /// </summary>
        public SamplerEditItem this[string propertyName, HRawPropertyIntegrator.CalcTypes calcIx]
        {
            get
            {
                foreach (SamplerEditItem item in this)
                    if (item.HProperty.RoleUri.Equals(propertyName) && item.CalcIx == calcIx) return item;
                return null;
            }
        }

        public SamplerEditItem this[string propertyName]
        {
            get
            {
                foreach (SamplerEditItem item in this)
                    if(item.HProperty.RoleUri.Equals(propertyName)) return item;
                return null;
            }
        }

        public SamplerEditItem this[int index]
        {
            get { return List[index] as SamplerEditItem; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Unhooks the handler and removes the control as well, so the removed item no longer
        /// drives propagation.
        /// </summary>
        public void Remove(SamplerEditItem item)
        {
            List.Remove(item);
            item.DataChanged -= new EventHandler(item_DataChanged);
            if (_panelItems != null) _panelItems.Controls.Remove(item);
        }

        protected override void OnClearComplete()
        {
            foreach (SamplerEditItem item in this)
            {
                item.DataChanged -= new EventHandler(item_DataChanged);
            }
            base.OnClearComplete();
            // Empties the whole panel, including any control in it that did not come from this
            // collection.
            if (_panelItems != null) _panelItems.Controls.Clear();
        }

        public IList<SamplerEditItem> ItemsGetValues
        {
            get
            {
                List<SamplerEditItem> items = new List<SamplerEditItem>();
                foreach (SamplerEditItem item in this)
                    if (item.HProperty is HRawPropertyGetValue && item.Sample) 
                        items.Add(item);
                return items;
            }
        }

        public SamplerEditItemCollection ItemsAdc164
        {
            get
            {
                // Filled through List.Add rather than Add, so no second DataChanged handler is
                // attached to the items.
                SamplerEditItemCollection items = new SamplerEditItemCollection();
                foreach (SamplerEditItem item in this)
                    if (item.Sample && item.HProperty is HRawPropertyAdc164) items.List.Add(item);
                return items;
            }
        }

        public SamplerEditItemCollection ItemsAdc164Optimized
        {
            get
            {
                SamplerEditItemCollection items = new SamplerEditItemCollection();
                // Starts from the sampled ADC164 items, so an unsampled item is in neither the
                // optimized nor the non-optimized view.
                foreach (SamplerEditItem item in this.ItemsAdc164)
                    if (item.Optimized) items.List.Add(item);
                return items;
            }
        }

        public SamplerEditItemCollection ItemsAdc164NonOptimized
        {
            get
            {
                SamplerEditItemCollection items = new SamplerEditItemCollection();
                foreach (SamplerEditItem item in this.ItemsAdc164)
                    if (!item.Optimized) items.List.Add(item);
                return items;
            }
        }

        public SamplerEditItemCollection ItemsCalcOnly
        {
            get
            {
                SamplerEditItemCollection items = new SamplerEditItemCollection();
                foreach (SamplerEditItem item in this)
                    if (item.Sample && item.HProperty is HCalcProperty) items.List.Add(item);
                return items;
            }
        }

        public SamplerEditItemCollection ItemsDerivative
        {
            get
            {
                SamplerEditItemCollection items = new SamplerEditItemCollection();
                foreach (SamplerEditItem item in this)
                    if (item.Sample && item.Ddt) items.List.Add(item);
                return items;
            }
        }

        public SamplerEditItem Time
        {
            get
            {
                foreach (SamplerEditItem item in this)
                    if (item.Sample && item.HProperty is HRawPropertyTime) return item;
                return null;
            }
        }

        private void item_DataChanged(object sender, EventArgs e)
        {
            SamplerEditItem item = (SamplerEditItem)sender;

            // Sampling an item also samples what it is computed from: if A's SourceProperties hold
            // B's property, or the CalcProperty of B's raw property, checking A sets B.Sample to
            // true.
            if (item.Sample)
            {
                var items = from i in this.Cast<SamplerEditItem>().Select(sei => new {
                    sei,
                    raw = sei.HProperty as HRawProperty
                })
                where item.HProperty.SourceProperties.Contains(i.sei.HProperty)
                || i.raw != null && item.HProperty.SourceProperties.Contains(i.raw.CalcProperty)
                select i.sei;
                foreach (SamplerEditItem testItem in items) testItem.Sample = true;
            }
            else
            {
                // Unsampling goes the other way: every item whose SourceProperties hold this
                // item's property, or its CalcProperty when it is raw, is unsampled, so unchecking
                // B clears A.
                var items = from i in this.Cast<SamplerEditItem>().Select(sei => new
                {
                    sei,
                    raw = item.HProperty as HRawProperty
                })
                where i.sei.HProperty.SourceProperties.Contains(item.HProperty)
                || i.raw != null && i.sei.HProperty.SourceProperties.Contains(i.raw.CalcProperty) 
                select i.sei;

                foreach (SamplerEditItem testItem in items) testItem.Sample = false;
                // Unsampling the time item clears Ddt on every item.
                if (item.HProperty is HRawPropertyTime)
                    foreach (SamplerEditItem testItem in this) testItem.Ddt = false;
            }

            // Runs after either branch: any change on an item with Ddt set turns Sample on for the
            // time items.
            if (item.Ddt)
                foreach (SamplerEditItem testItem in this)
                    if (testItem.HProperty is HRawPropertyTime) testItem.Sample = true;
            OnDataChanged(e);
        }

        protected void OnDataChanged(EventArgs e)
        {
            if (DataChanged != null)
                DataChanged(this, e);
        }
    }
}
