/*
 * A real-time array of doubles built on GenericQueueList, with the maximum size passed to the base
 * constructor. The adding methods here take a lock on LockObject and pass each value through
 * ValidateValues, which turns infinities and DBNull into NaN. Values exposes the instance itself,
 * and assigning it replaces the contents.
 */
using System.Collections.Generic;

namespace LanvaVan.Graphics
{
    public class DataArrayRT : LanvaVan.Utils.Collections.GenericQueueList<double>, IDataArray<double>
    {
        object _lockObject;
        public DataArrayRT(int maxSize)
            : base(maxSize)
        { 
        }

        public IList<double> Values
        {
            // Returns this same object, not a snapshot, so callers see every later change.
            get { return this as IList<double>; }
            set
            {
                // The value is an IList<double>, so the generic AddRange overload is used and each
                // value is validated.
                this.Clear();
                this.AddRange(value);
            }
        }

        #region IDataArray Members

        public override void Clear()
        {
            lock (LockObject)
            {
                base.Clear();
            }
        }

        public void AddFromTable(System.Data.DataTable table, string columnName)
        {
            lock (LockObject)
            {
                // Clear takes the same lock again; Monitor locks are re-entrant on one thread, so
                // this does not block.
                Clear();

                foreach (System.Data.DataRow row in table.Rows)
                {
                    // The cell comes in as object and uses the object overload, so a DBNull cell
                    // becomes NaN.
                    Add(ValidateValues(row[columnName]));
                }
            }
        }
        public void AddRange(IList<double> dataRange)
        {
            this.AddRange(dataRange, dataRange.Count);
        }

        /// <summary>
        /// Reads d[0] through d[count - 1], so count must not exceed d.Count; fewer items than d
        /// holds may be added on purpose.
        /// </summary>
        public void AddRange(IList<double> d, int count)
        {
            lock (LockObject)
            {
                for (int i = 0; i < count; i++)
                {
                    Add(ValidateValues(d[i]));
                }
            }
        }

        public void AddRange(System.Collections.IList dataRange)
        {
            this.AddRange(DataArray.MakeList(dataRange, dataRange.Count));
        }

        private double ValidateValues(object input)
        {
            if (input is System.DBNull)
                return double.NaN;

            var value = System.Convert.ToDouble(input);
            if (double.IsInfinity(value))
                return double.NaN;

            return value;
        }

        private double ValidateValues(double input)
        {
            if (double.IsInfinity(input))
                return double.NaN;

            return input;
        }

        public void AddPoint(double v)
        {
            lock (LockObject)
            {
                Add(ValidateValues(v));
            }
        }

        public object LockObject
        {
            get
            {
                // Created on first access and then reused, so every lock in this class uses one
                // shared object.
                if (_lockObject == null)
                    _lockObject = new object();

                return _lockObject;
            }
        }
        #endregion
    }
}
