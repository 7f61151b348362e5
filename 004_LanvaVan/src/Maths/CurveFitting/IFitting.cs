using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using System.Collections.Generic;

namespace LanvaVan.Maths.CurveFitting
{
    /// <summary>
    /// This interface is implemented by classes which can fit a function y(x) to data.
    /// </summary>
    public interface IFitting
    {
        /// <summary>
        /// Performs a fit based on values given via SetAndValidateFittingData().
        /// After the fit is performed a new Function is available that has its 
        ///YDataIsHandlingSeperateDataset property set to true. In this way LINA datasets will 
        /// be generated when the Value() or Values() funtions are called.
        /// </summary>
        void DetermineFunction();

        /// <summary>
        /// Gets the function of the fitted function.
        /// </summary>
        Function<double, double> Function { get; }

        /// <summary>
        /// Sets and validates the userData that will be used in fitting a function y(x) to that 
        /// data if possible. Whether the userdata can be fitted needs to be determined in this function.
        /// </summary>
        /// <remarks>It is always advised to use a try-catch block when calling this method because this fits an inner function 
        /// that can throw exceptions.</remarks>
        /// <param name="userSelectedData">The user selected data it the XY input for the curve to be fitted</param>
        /// <returns><c>True</c> if the fitting succeeded, otherwise <c>False</c></returns>
        bool SetAndValidateFittingData(List<XYPosition> userSelectedData);

        /// <summary>
        /// Gets a value indicating whether fitting is successful.
        /// </summary>
        bool FittingSuccessful { get; }
    }
}
