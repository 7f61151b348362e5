/*
 * Turns a running count of stop-value crossings into a 1-based scan number and reports when that
 * number changes, for a "MeasuringScan n" status text. The first scan takes three crossings when a
 * FHCyclicVoltammetry2 steps from its start value toward its stop value, and two otherwise.
 */
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.ExperimentMonitor
{
    class ScanNumberCalculator
    {
        private const int CrossingsFirstScan = 2;
        private int _currentScanCounter;
        private readonly int _crossingsFirstScan = CrossingsFirstScan;

        public ScanNumberCalculator(FunctionHandler functionHandler)
        {
            var cvh = functionHandler as FHCyclicVoltammetry2;
            if (cvh != null)
            {
                var step = System.Math.Sign(cvh.Step);
                if ((step > 0 && cvh.StartValue < cvh.StopValue) ||
                    (step < 0 && cvh.StartValue > cvh.StopValue))
                {
                    _crossingsFirstScan = 3;
                }
            }
        }

        /// <summary>
        /// In three-crossing mode one crossing is discounted first: a count of 3 becomes 2, giving
        /// scan 2/2+1 = 2. In two-crossing mode a count of 3 also gives scan 2. The method returns
        /// true only when the scan number differs from the last stored one.
        /// </summary>
        public bool Calculate(int stopCrossCounter)
        {
            if (_crossingsFirstScan == 3)
            {
                stopCrossCounter = System.Math.Max(0, stopCrossCounter - 1);
            }

            int scanCounter = stopCrossCounter / 2 + 1;

            if (_currentScanCounter != scanCounter)
            {
                _currentScanCounter = scanCounter;
                return true;
            }

            return false;
        }

        public string GetText()
        {
            return $"{Resources.MeasuringScan} {_currentScanCounter}";
        }
    }
}
