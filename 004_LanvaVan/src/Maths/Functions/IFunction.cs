using System;
using System.Collections.Generic;
using System.Collections;

namespace LanvaVan.Maths.Functions
{
    /// <summary>
    /// Marks every function and relation, whatever its input and output types.
    /// </summary>
    public interface IFunction
    {
    }

    /// <summary>
    /// y = f(x)
    ///
    /// With (nearly) all functions also x = f(y)
    /// <example>
    ///   y = ax + b 
    /// <para>x = y/a - (b/a) // that is <b>what</b> Reverse would do, but its not always as simple as dividing by a.</para>
    /// </example>
    /// </summary>
    public interface IFunction<Tin, Tout> : IFunction
    {
        #region Public methods and properties

        /// <summary>
        /// Several Value overloads take one input or many; Reverse gives x for a given y.
        /// </summary>
        Tout Value(params Tin[] x);

        Tout Value(IList<Tin> x);

        Tout Value(Tin x);

        List<Tout> Values(IList<Tin> xList);
        List<Tout> Values(params Tin[] xParams);
        Tout Reverse(Tin x);

        new List<double> Coefficients { get; set; }

        [Obsolete("some1 uses this?", false)]
        string ToString(string format);

        #endregion
    }

    /// <summary>
    /// Unlike IFunction, one input can map to several outputs, so Value returns a list.
    /// </summary>
    public interface IRelation<Tin, Tout> : IFunction
    {
        List<Tout> Value(Tin x);

        List<List<Tout>> Values(params Tin[] xParams);
        List<List<Tout>> Values(List<Tin> xList);
        new List<double> Coefficients
        {
            get;
            set;
        }
        string ToString();
        string ToString(string format);
    }
}
