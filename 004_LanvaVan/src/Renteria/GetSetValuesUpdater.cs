/*
 * Keeps a lock-guarded list of GetSetValue items and, in the OnUpdate override of UpdaterBase,
 * executes each item's embedded call, copies the result to the host side and passes it to its
 * instance's simulator. Items join through AddGetSetValue, which first creates or references their
 * embedded object, and leave through RemoveGetSetValue or ClearGetSetValue, which release the
 * connection before dropping them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// This class is responsible for updating getsetvalues
    /// </summary>
    public class GetSetValuesUpdater : UpdaterBase
    {
        #region private members

        private List<GetSetValue> _getSetValues = new List<GetSetValue>();
        /// <summary>
        /// Guards every read and change of the list, since OnUpdate iterates it while callers may
        /// add or remove items, and changing a List during foreach throws.
        /// </summary>
        private readonly object _lockItem = new object();

        #endregion

        #region constructor

        public GetSetValuesUpdater()
            :
            base(1000)
        {

        }
        public GetSetValuesUpdater(double pollTime)
            :
            base(pollTime)
        {

        }

        public GetSetValuesUpdater(double pollTime, bool systemTimer)
            :
            base(pollTime, systemTimer)
        {

        }

        #endregion

        #region properties

        private List<GetSetValue> GetSetValues
        {
            get { return _getSetValues; }
            set { _getSetValues = value; }
        }

        private object LockItem { get { return _lockItem; } }

        #endregion

        #region public methods

        public void AddGetSetValue(GetSetValue gs, EmbObjectBase target)
        {
            lock (LockItem)
            {
                // Duplicates are ignored, so each listed item gets its embedded object created or
                // referenced once; the target only supplies its FunctionCallLayer.
                if (!GetSetValues.Contains(gs))
                {
                    gs.CreateOrAddRefEmbObject(true, target.FunctionCallLayer);

                    GetSetValues.Add(gs);
                }
            }
        }

        public void RemoveGetSetValue(GetSetValue gs)
        {
            lock (LockItem)
            {
                // Items not in the list are left alone, so removing an unknown or already removed
                // item releases nothing.
                if (GetSetValues.Contains(gs))
                {
                    gs.ReleaseConnection();
                    GetSetValues.Remove(gs);
                }
            }
        }

        public void ClearGetSetValue()
        {
            lock (LockItem)
            {
                foreach (var item in GetSetValues)
                {
                    item.ReleaseConnection();
                }

                GetSetValues.Clear();
            }
        }

        #endregion

        #region UpdaterBase overrides

        protected override void OnUpdate()
        {
            lock (LockItem)
            {
                // The lock is held for the whole pass, so add, remove and clear calls wait until
                // every item has been processed.
                foreach (GetSetValue item in GetSetValues)
                {
                    try
                    {
                        item.GetSetValueEmb.Execute();
                        item.SyncEmbeddedToHost();

                        // Only HEIObjectBase targets reach the simulator; other items are still
                        // executed and synced.
                        HEIObjectBase target = item.Target as HEIObjectBase;
                        if (target != null)
                            TheRenteria.FindInstance(target).Simulator.SimulateGetSetValue(item);
                    }
                    catch (USBTimeoutException)
                    {
                        // On a USB timeout the loop pauses for a tenth of the interval, at least
                        // 100: an interval of 500 gives 50, raised to 100, then the next item
                        // runs.
                        System.Threading.Thread.Sleep(
                            Math.Max((int)(this.IntervalTime / 10), 100)
                            );
                    }
                }
            }
        }

        #endregion
    }
}
