/*
 * Delegates for functions of one double, two doubles, or any number of doubles.
 */
namespace LanvaVan.Maths
{
    public delegate double DoubleFunction2D(double x);

    public delegate double DoubleFunction3D(double x, double y);

    public delegate double DoubleFunction(params double[] arg);
}
