/*
 * An abstract CollectionBase of IDataset items drawn onto _plot. Derived classes implement
 * creating, adding, removing and drawing, while this base supplies overloads that default the name
 * to "Data", plot-style changes, indexers and per-dataset drawing. The CollectionBase hooks
 * subscribe to a dataset's SettingsChanged when it enters the list and unsubscribe when it leaves.
 * Each such change is re-raised as ChangeInDatasets, carrying the dataset. Most members lock on
 * the collection instance itself.
 */
using System;
using System.Collections;
using System.Linq;
using LanvaVan.NPlot;
namespace LanvaVan.Graphics
{
    public abstract class DatasetCollection: CollectionBase
    {
        protected IPeldaDor _plot;

        #region Events

        public event EventHandler ChangeInDatasets;

        protected virtual void OnChangeInDatasets(EventArgs e)
        {
            if (ChangeInDatasets != null)
                ChangeInDatasets(this, e);
        }

        #endregion

        public IDataset AddNew()
        {
            // Every dataset created without a name gets "Data", so names can repeat; the string
            // indexer then returns only the first match.
            return AddNew("Data");
        }

        public IDataset AddNew(PlotStyle plotStyle)
        {
            return AddNew(plotStyle, "Data");
        }
        public IDataset AddNewRealTime(int nrOfPoints)
        {
            return AddNewRealTime(nrOfPoints, "Data");
        }

        public IDataset AddNewRealTime(int nrOfPoints, PlotStyle plotStyle)
        {
            return AddNewRealTime(nrOfPoints, plotStyle, "Data");
        }
        
        public abstract IDataset AddNew(string name);
        public abstract IDataset AddNew(PlotStyle plotStyle, string name);

        public abstract IDataset AddNewRealTime(int nrofPoints, string name);
        public abstract IDataset AddNewRealTime(int nrofPoints, PlotStyle plotStyle, string name);

        public abstract void Add(IDataset dataset);
        public abstract void Insert(int index, IDataset dataset);


        public void ChangePlotStyle(IDataset dataset, PlotStyle plotStyle)
        {
            // een dataset met een vast formaat wordt niet gewijzigd.
            if (dataset.PlotStyleIsFixed)
                return;

            // Datasets already using the requested style are not assigned again.
            if (dataset.PlotStyle == plotStyle)
                return;

            dataset.PlotStyle = plotStyle;
        }
        
        public void ChangePlotStyle(PlotStyle plotStyle, PlotStyle currentDefaultPlotStyle)
        {
            lock (this)
            {
                // Only datasets still on the current default style are switched. For example, when
                // the default changes from style A to style B, datasets on A move to B and
                // datasets set to any other style keep it. Fixed-style datasets are skipped by the
                // overload.
                foreach (IDataset dataset in this)
                    if (dataset.PlotStyle == currentDefaultPlotStyle) this.ChangePlotStyle(dataset, plotStyle);
            }
        }

        public virtual IDataset this[int index]
        {
            get
            {
                // Entries that are not IDataset come back as null. Assignment goes through List,
                // so OnSetComplete moves the event subscription to the new item.
                lock (this)
                    return List[index] as IDataset;
            }
            set
            {
                lock (this)
                    List[index] = value;
            }
        }

        public virtual IDataset this[string name]
        {
            get
            {
                lock (this)
                {
                    // Linear search with an exact, case-sensitive Equals; returns null when no
                    // dataset has the name.
                    foreach (IDataset dataset in List)
                        if (dataset.Name.Equals(name))
                            return dataset;
                }

                return null;
            }
        }

        #region DrawCollectionItems
        /// <summary>
        /// teken alle items die in deze collection door de gebruiker erin zitten
        /// </summary>
        public void DrawCollectionItems()
        {
            lock (this)
            {
                foreach (IDataset dataset in List)
                {
                    if (dataset.Visible)
                    {
                        // Every visible dataset is drawn against the bottom X axis and the left Y
                        // axis, or the right one when UseDefaultYAxis is false. DrawableItems is
                        // drawn before DrawableItemsAdditional.
                        PlotSurface.XAxisPosition xAxisPosition = PlotSurface.XAxisPosition.Bottom;
                        PlotSurface.YAxisPosition yAxisPosition = dataset.UseDefaultYAxis ? PlotSurface.YAxisPosition.Left : PlotSurface.YAxisPosition.Right;
                        dataset.DrawableItems.DrawCollection(_plot, xAxisPosition, yAxisPosition);
                        dataset.DrawableItemsAdditional.DrawCollection(_plot, xAxisPosition, yAxisPosition);
                    }
                }
            }

        }
        #endregion
        public abstract void DrawCollection(bool newData);

        public abstract void Remove();
        public abstract void Remove(IDataset item);

        public virtual int IndexOf(IDataset item)
        {
            lock (this)
                return List.IndexOf(item);
        }

        public virtual bool Contains(IDataset item)
        {
            lock (this)
                return List.Contains(item);
        }

        #region Method events

        protected override void OnInsertComplete(int index, Object value)
        {
            // Insert calls the same handler again for a dataset that is already in the list, so
            // its changes are then forwarded twice.
            SubscribeToEvents(value as IDataset);
            base.OnInsertComplete(index, value);
        }

        protected override void OnRemoveComplete(int index, Object value)
        {
            UnsubscribeToEvents(value as IDataset);
            base.OnRemoveComplete(index, value);
        }

        protected override void OnSetComplete(int index, Object oldValue, Object newValue)
        {
            // The replaced dataset is detached first, so only the new occupant of the slot
            // forwards changes.
            UnsubscribeToEvents(oldValue as IDataset);
            SubscribeToEvents(newValue as IDataset);
            base.OnSetComplete(index, oldValue, newValue);
        }

        protected override void OnClear()
        {
            // CollectionBase calls OnClear before emptying the list and does not call
            // OnRemoveComplete for each item, so this loop is the only place where cleared
            // datasets are unsubscribed.
            lock (this)
            {
                foreach (object o in List)
                    UnsubscribeToEvents(o as IDataset);
            }

            base.OnClear();
        }
        #endregion
        #region Private methods Events

        private void SubscribeToEvents(IDataset dataset)
        {
            if (dataset == null) return;
            dataset.SettingsChanged += new LanvaVan.Utils.KeyValueEventHandler(dataset_changed);
        }

        private void UnsubscribeToEvents(IDataset dataset)
        {
            if (dataset == null) return;
            // Delegate equality compares target and method, so this new delegate removes the
            // handler added in SubscribeToEvents.
            dataset.SettingsChanged -= new LanvaVan.Utils.KeyValueEventHandler(dataset_changed);
        }
        private void dataset_changed(object sender, EventArgs e)
        {
            // The original EventArgs are dropped; listeners receive the changed dataset as the
            // sender inside CollectionEventArgs.
            OnChangeInDatasets(new LanvaVan.Utils.Collections.CollectionEventArgs(sender));
        }
        #endregion
    }
}
