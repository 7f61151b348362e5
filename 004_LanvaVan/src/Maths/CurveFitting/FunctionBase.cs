/*
 * Common base for the fitting types. A subclass stores points through SetAndValidateFittingData,
 * builds Function in DetermineFunction and sets FittingSuccessful. ToString stays empty until a
 * Function exists and the flag is set.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.CurveFitting
{
    [Serializable]
    public abstract class FunctionBase : IFitting
    {
        private Function<double, double> _function;
        private bool _fittingSuccessful;
        protected List<XYPosition> _userData = new List<XYPosition>();

        public abstract List<double> ValidArguments(List<double> xValues, bool includeNaN);

        public abstract void DetermineFunction();

        /// <summary>
        /// Clears only the flag; Function and the stored points remain.
        /// </summary>
        public void ClearData()
        {
            FittingSuccessful = false;
        }

        /// <summary>
        /// Assigns the list directly, bypassing the checks in SetAndValidateFittingData.
        /// </summary>
        public List<XYPosition> UserData
        {
            set { _userData = value; }
        }

        public abstract bool SetAndValidateFittingData(List<XYPosition> userSelectedData);

        public Function<double, double> Function
        {
            get { return _function; }
            protected set { _function = value; }
        }

        public bool FittingSuccessful
        {
            get { return _fittingSuccessful; }
            protected set { _fittingSuccessful = value; }
        }

        public override string ToString()
        {
            if (Function == null || !FittingSuccessful)
            {
                return string.Empty;
            }            
            return Function.ToString();
        }
    }
}
