/*
 * Fits the free parameters of a circuit to measured complex data points with the
 * Levenberg–Marquardt method. The constructor negates the measured imaginary parts and, when data
 * and fit format differ, passes every point through Complex.GetInverseComplexList, storing the
 * targets index-aligned with the frequencies. Each pass of Iterate builds weighted normal
 * equations from the circuit's derivative methods, damps their diagonal by 1 + lambda, solves for
 * a step, and scores it on a copy of the circuit. An accepted step is applied and lambda divided
 * by ten; a rejected one multiplies lambda by ten. On convergence the undamped AlphaMatrix is
 * inverted to give percent error estimates, and Abort and NextIteration let the caller stop and
 * follow the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;
using LanvaVan.Maths.LinearAlgebra;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    public class LevenbergMarquardt
    {
        /// <summary>
        /// _zI and _zII hold target real and imaginary parts in the same order as _frequencies.
        /// </summary>
        private readonly List<double> _zI;
        private readonly List<double> _zII;
        private readonly List<double> _frequencies;
        /// <summary>
        /// Chooses whether model values and derivatives come from the admittance or the impedance
        /// methods of Connection; _aborted is set by Abort and checked before each pass.
        /// </summary>
        private readonly Boolean _admittance;
        private readonly Boolean _useWeight;
        private readonly int _maxNumberOfIterations;
        private readonly double _maxChangeChiSquare;
        private readonly int _maxNumberOfIterationNoImprovement;
        private Boolean _aborted;

        public LevenbergMarquardt(Connection circuitConnection,
            List<double> zI, List<double> zII, List<double> frequencies,
            bool isAdmittanceFit, bool isAdmittanceData, bool weightFactor,
            int maxNumberOfIterations, double maxChangeChiSquare,
            int maxNumberOfIterationNoImprovement)
        {
            CircuitConnection = circuitConnection;
            var zI1 = zI;
            // The imaginary parts compared against the model are the negated inputs, whichever
            // branch below runs.
            var zII1 = ChangeSignInList(zII);
            _frequencies = frequencies;
            _admittance = isAdmittanceFit;
            _useWeight = weightFactor;
            _maxNumberOfIterations = maxNumberOfIterations;
            _maxChangeChiSquare = maxChangeChiSquare;
            _maxNumberOfIterationNoImprovement= maxNumberOfIterationNoImprovement;
            _zI = new List<double>();
            _zII = new List<double>();

            // Conversion runs only when data and fit formats differ; with equal formats the values
            // are copied as they are.
            if (isAdmittanceData != isAdmittanceFit)
            {
                // 1/ complex number conversion
                List<Complex> zValues;
                zValues = Complex.GetInverseComplexList(zI1, zII1);
                _zI.AddRange(zValues.Select(item => item.Real));
                _zII.AddRange(zValues.Select(item => item.Imaginary));
            }
            else
            {
                _zI.AddRange(zI1);
                _zII.AddRange(zII1);
            }
        }

        /// <summary>
        /// Builds a new list, leaving the caller's list unchanged.
        /// </summary>
        private static List<double> ChangeSignInList(List<double> list)
        {
            var newList = new List<double>();
            foreach (var item in list)
            {
                newList.Add(-item);
            }
            return newList;
        }

        public Connection CircuitConnection { set; get; }
        public double ChiSquareFinal { set; get; }

        public bool NoConvergence { set; get; }

        public List<xElement> ElementsOfCircuit(Connection connection)
        {
            var list = new List<xElement>();
            // Reduce is called on the connection passed in, before its elements are gathered.
            connection.Reduce();
            foreach (var element in connection.OutElements)
            {
                list.AddRange(element.GetElements());
            }
            return list;
        }

        /// <summary>
        /// Collects only non-fixed parameters, in element order then parameter order; this order
        /// defines the row and column indices of the matrices and step vectors, and the list is
        /// rebuilt on every call.
        /// </summary>
        private List<FitParameter> ParameterList(Connection connection)
        {
            var list = new List<FitParameter>();
            foreach (var element in connection.GetElements())
            {
                foreach (var p in element.FitParameters)
                {
                    if (!p.Fixed)
                        list.Add(p);
                }
            }
            return list;
        }

        private void SetParameters(Vector estimatedParameters, Connection connection)
        {
            // Adds step i to the i-th free parameter; a step longer than the free-parameter list
            // makes the list indexer throw ArgumentOutOfRangeException.
            for (var i = 0; i < estimatedParameters.RowDimension; i++)
            {
                ParameterList(connection)[i].Value += estimatedParameters[i];
            }
        }

        /// <summary>
        /// Mean squared magnitude per real component: e.g. points 3+4i and 0+2i give (25 + 4) / 4 =
        /// 7.25. With no points this is 0.0 / 0, which is NaN.
        /// </summary>
        private double GetMean()
        {
            var result = 0.0;
            for (var col = 0; col < _zI.Count; col++)
            {
                result += _zI[col] * _zI[col] + _zII[col] * _zII[col];
            }
            return result / (_zI.Count*2);
        }

        /// <summary>
        /// Squared magnitude of the measured point at the first index holding this frequency, so
        /// duplicate frequencies all use the first point, and a zero point gives 0 and an infinite
        /// weight.
        /// </summary>
        private double GetVariance(double frequency)
        {
            var index = _frequencies.IndexOf(frequency);
            var real = _zI[index];
            var imag = _zII[index];
            return real * real + imag * imag;
        }

        /// <summary>
        /// Sums each point's squared residual magnitude divided by its own variance, or by the mean
        /// when weighting is off; e.g. residual 1+2i with variance 25 adds 5 / 25 = 0.2.
        /// </summary>
        public double ChiSquare(Connection connection)
        {
            var result = 0.0;
            {
                Complex residual;
                for (var k = 0; k < _frequencies.Count; k++)
                {
                    var frequency = _frequencies[k];
                    var variance = GetVariance(frequency);
                    Complex z;
                    if (_admittance)
                        z = connection.GetZAdmittance(frequency);
                    else
                        z = connection.GetZImpedance(frequency);

                    // The target is taken by position k, while the variance above is found through
                    // IndexOf.
                    residual = new Complex(_zI[k], _zII[k]) - z;
                    if (_useWeight)
                        result += (Math.Pow(residual.Real, 2) + Math.Pow(residual.Imaginary, 2)) / variance;
                    else
                        result += (Math.Pow(residual.Real, 2) + Math.Pow(residual.Imaginary, 2)) / GetMean();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the undamped normal matrix for CircuitConnection: for every frequency, weight
        /// times the real dot product of the derivatives for parameters i and j. Iterate uses it
        /// only for the error estimates after convergence.
        /// </summary>
        public Matrix AlphaMatrix(int numberOfParameters)
        {
            var alphaMatrix = new Matrix(numberOfParameters, numberOfParameters);
            foreach (var frequency in _frequencies)
            {
                var weightFactor = GetWeightFactor(frequency);
                for (var i = 0; i < numberOfParameters; i++)
                {
                    var parameter = ParameterList(CircuitConnection)[i];

                    Complex diZdp;
                    if (_admittance)
                        diZdp = CircuitConnection.GetDZAdmittance(frequency, parameter);
                    else
                        diZdp = CircuitConnection.GetDZImpedance(frequency, parameter);

                    var wiZj = diZdp*weightFactor;
                    for (var j = 0; j < numberOfParameters; j++)
                    {
                        var pJ = ParameterList(CircuitConnection)[j];

                        Complex dZdpJ;
                        if (_admittance)
                            dZdpJ = CircuitConnection.GetDZAdmittance(frequency, pJ);
                        else
                            dZdpJ = CircuitConnection.GetDZImpedance(frequency, pJ);

                        alphaMatrix[i, j] += (wiZj.Real*dZdpJ.Real + wiZj.Imaginary*dZdpJ.Imaginary);
                    }
                }
            }
            return alphaMatrix;
        }

        /// <summary>
        /// Weight is 1 / |z|² of the measured point when weighting is on, otherwise 1 / GetMean()
        /// for every point.
        /// </summary>
        private double GetWeightFactor(double frequency)
        {
            double weightFactor;
            if (_useWeight)
                weightFactor = 1.0 / GetVariance(frequency);
            else
                weightFactor = 1.0 / GetMean();
            return weightFactor;
        }

        /// <summary>
        /// Abort iteration as soon as possible
        /// </summary>
        public void Abort()
        {
            // Only sets a flag: the current pass finishes, the loop exits before the next one, and
            // ChiSquareFinal is still computed.
            _aborted = true;
        }
        
        /// <summary>
        /// Returns the number of counted iterations; rejected steps are counted too, while the pass
        /// that hits a limit is not.
        /// </summary>
        public int Iterate()
        {
            // Starting damping; lambda changes by a factor of ten per pass.
            var lambda = 0.001;
            var iterate = true;
            var numberIter = 0;
            var notImproveIter = 0;
            NoConvergence = false;
            // The number of free parameters is fixed here, so parameters must not be fixed or
            // freed during a run.
            var numPar = ParameterList(CircuitConnection).Count;
            _aborted = false;

            while (iterate && !_aborted)
            {
                var alphaMatrix = new Matrix(numPar, numPar);
                var rhsMatrix = new Vector(numPar);
                foreach (var frequency in _frequencies)
                {
                    var index = _frequencies.IndexOf(frequency);
                    var weightFactor = GetWeightFactor(frequency);
                    Complex z;
                    if (_admittance)
                        z = CircuitConnection.GetZAdmittance(frequency);
                    else
                        z = CircuitConnection.GetZImpedance(frequency);

                    // Residual between measured and model value at the current parameters.
                    var dI = new Complex(_zI[index], _zII[index]) - z;
                    for (var i = 0; i < numPar; i++)
                    {
                        var parameter = ParameterList(CircuitConnection)[i];

                        Complex diZdp;
                        if (_admittance)
                            diZdp = CircuitConnection.GetDZAdmittance(frequency, parameter);
                        else
                            diZdp = CircuitConnection.GetDZImpedance(frequency, parameter);

                        var wiZj = diZdp*weightFactor;
                        for (var j = 0; j < numPar; j++)
                        {
                            var pJ = ParameterList(CircuitConnection)[j];

                            Complex dZdpJ;
                            if (_admittance)
                                dZdpJ = CircuitConnection.GetDZAdmittance(frequency, pJ);
                            else
                                dZdpJ = CircuitConnection.GetDZImpedance(frequency, pJ);

                            // Accumulates alpha[i,j] = sum of w·(Re dZ/dpi·Re dZ/dpj + Im
                            // dZ/dpi·Im dZ/dpj).
                            alphaMatrix[i, j] += (wiZj.Real*dZdpJ.Real + wiZj.Imaginary*dZdpJ.Imaginary);
                        }

                        // Right-hand side is the weighted residual projected on each derivative,
                        // the direction that lowers chi-square.
                        rhsMatrix[i] += (dI.Real*wiZj.Real + dI.Imaginary*wiZj.Imaginary);
                    }
                }
                for (var j = 1; j < numPar; j++)
                {
                    for (var i = 0; i < j - 1; i++)
                    {
                        alphaMatrix[i, j] = alphaMatrix[j, i];
                    }
                }
                // Damping: e.g. a diagonal of 4 with lambda 0.001 becomes 4.004; a larger lambda
                // shortens the step.
                for (var i = 0; i < Math.Min(alphaMatrix.RowDimension, alphaMatrix.ColumnDimension); i++)
                {
                    alphaMatrix[i, i] *= (1 + lambda);
                }
                // Chi-square at the unchanged parameters, the reference for accepting the step.
                var chiSquarePrevious = ChiSquare(CircuitConnection);
                var deltaParameter = new Vector(numPar);
                // Preset to MaxValue so that a singular matrix leaves the step scored as worse,
                // which raises lambda in the branch below.
                var chiSquareCurrent = double.MaxValue;
                try
                {
                    deltaParameter = alphaMatrix.Solve_GaussJordan(rhsMatrix);
                    // The step is tried on the object returned by SerializeHelper.Clone;
                    // CircuitConnection receives it only in the acceptance branch.
                    Connection current = SerializeHelper.Clone(CircuitConnection);
                    SetParameters(deltaParameter, current);
                    chiSquareCurrent = ChiSquare(current);
                }
                catch (SingularMatrixException)
                {
                    // just catch the exception, when the matrix is singular. Do nothing else
                }

                // Limits are checked before the step is judged: once numberIter reaches the
                // maximum, or rejections in a row exceed their limit, the else branch ends the
                // loop.
                if ((numberIter < _maxNumberOfIterations) && (notImproveIter <= _maxNumberOfIterationNoImprovement))
                {
                    // A step that leaves chi-square equal is accepted.
                    if (chiSquareCurrent > chiSquarePrevious)
                    {
                        lambda *= 10;
                        notImproveIter++;
                    }
                    else
                    {
                        lambda /= 10;
                        SetParameters(deltaParameter, CircuitConnection);
                        notImproveIter = 0;

                        // Relative convergence: e.g. previous 50, current 49.99 and threshold
                        // 0.001 give 0.01 < 0.05, so the loop stops after this pass.
                        if (Math.Abs(chiSquarePrevious - chiSquareCurrent) < _maxChangeChiSquare * chiSquarePrevious)
                        {
                            if (chiSquareCurrent <= chiSquarePrevious)
                                iterate = false;

                            Matrix invAlpha;
                            try
                            {
                                // Error estimates use the undamped matrix at the newly applied
                                // parameters.
                                invAlpha = AlphaMatrix(numPar).Inverse();
                                // Degrees of freedom are points minus free parameters minus one;
                                // e.g. 20 points and 3 parameters give 16.
                                double degreeFreedom = _frequencies.Count - invAlpha.ColumnDimension - 1;
                                for (var i = 0; i < invAlpha.ColumnDimension; i++)
                                {
                                    var parameter = ParameterList(CircuitConnection)[i];
                                    if (degreeFreedom != 0)
                                    {
                                        // A negative ratio, as with a negative degree of freedom,
                                        // leaves the previous estimate in place.
                                        if (invAlpha[i, i] * chiSquareCurrent / degreeFreedom >= 0)
                                        {
                                            parameter.EstimatedError = Math.Sqrt(invAlpha[i, i]*chiSquareCurrent/degreeFreedom);
                                            // Converts to percent of the parameter value; a value
                                            // of zero gives an infinite or NaN percentage.
                                            parameter.EstimatedError = (parameter.EstimatedError/parameter.Value)*100;
                                        }
                                    }
                                    else
                                        parameter.EstimatedError = 0.0;
                                }
                            }
                            catch (SingularMatrixException)
                            {
                                foreach (var parameter in ParameterList(CircuitConnection))
                                {
                                    // NaN marks every error estimate as unavailable when the
                                    // matrix cannot be inverted.
                                    parameter.EstimatedError = double.NaN;
                                }
                            }
                        }
                    }
                    numberIter++;

                    if (NextIteration != null)
                    {
                        // Raised on the thread running Iterate, after each counted pass, with the
                        // count so far.
                        NextIteration(this, new ValueEventArgs<int>(numberIter));
                    }
                }
                else
                {
                    // Once the limits are exceeded, the last computed step is applied before
                    // stopping only if it did not raise chi-square.
                    iterate = false;
                    NoConvergence = true;
                    if (chiSquareCurrent <= chiSquarePrevious)
                        SetParameters(deltaParameter, CircuitConnection);
                }
            }
            // Recomputed at the final parameters whether the loop converged, hit a limit or was
            // aborted.
            ChiSquareFinal = ChiSquare(CircuitConnection);

            return numberIter;
        }

        public event ValueEventHandler<int> NextIteration;
    }
}
