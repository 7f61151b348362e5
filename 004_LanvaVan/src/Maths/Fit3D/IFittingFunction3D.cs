/*
 * Surface f(x, y) with NrOfFitParameters parameters, exposing its values, per-parameter
 * derivatives, and ApplyDelta to adjust them.
 */
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths.Fit3D
{
    public interface IFittingFunction3D
    {
        int NrOfFitParameters { get; }

        void InitializeData(XYZ[] data);

        double Derivative(int parameter, double x, double y);

        double Value(double x, double y);
        
        void ApplyDelta(double[] delta);
    }
}
