/*
 * Accumulates charge from a shared list of current samples, multiplying each sample by a fixed
 * interval time. Positive products go to QPlus and zero or negative ones to QMin. UpdateData uses
 * _currentIndex as a cursor, so each call adds only the samples appended since the previous call,
 * and the list may grow between calls. Reset clears the totals and rewinds the cursor, while
 * ResetQ clears only the totals. CalcQ recomputes the same split over an index range without
 * touching the running state.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Shared.ExperimentMonitor
{
    class QPlusQMinCalculator
    {
        private double _qPlus;
        private double _qMin;
        private readonly double _intervalTime;
        private readonly List<double> _current;
        private int _currentIndex;

        internal QPlusQMinCalculator(double intervalTime, List<double> current)
        {
            _intervalTime = intervalTime;
            _current = current;
        }

        public double QPlus
        {
            get { return _qPlus; }
        }

        public double QMin
        {
            get { return _qMin; }
        }

        public void Reset()
        {
            ResetQ();
            _currentIndex = 0;
        }


        public void ResetQ()
        {
            _qPlus = _qMin = 0;
        }

        public bool UpdateData()
        {
            // The guard reduces to a cursor past Count, which happens if the list is shortened
            // after samples were consumed; call Reset before reusing a shortened list.
            if (_current == null || _currentIndex > 0 && _currentIndex > _current.Count)
                throw new Exception("QplusQminCalculator in invalid state.");

            while (_currentIndex < _current.Count)
            {
                var valueQ = _current[_currentIndex] * _intervalTime;
                if (Math.Sign(valueQ) == 1)
                    _qPlus += valueQ;
                else
                    _qMin += valueQ;
                _currentIndex++;
            }
            return true;
        }

        /// <summary>
        /// Start is inclusive and end exclusive; raw currents are summed first and scaled once, so
        /// currents 2, -1, 3 with interval 0.5 give [2.5, -0.5], positives in slot 0 and the rest
        /// in slot 1.
        /// </summary>
        public double[] CalcQ(int start, int end)
        {
            double[] q = new double[2];

            for (var i = start; i < end; i++)
            {
                if (Math.Sign(_current[i]) == 1)
                    q[0] += _current[i];
                else
                    q[1] += _current[i];
            }
            q[0] *= _intervalTime;
            q[1] *= _intervalTime;
            return q;
        }
    }
}
