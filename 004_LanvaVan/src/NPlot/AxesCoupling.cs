/*
 * Axis coupling is independent, isometric or isotropic; Independent is the zero default.
 */
namespace LanvaVan.NPlot
{
    public enum AxesCoupling { Independent, IsoMetric, IsoTropic }
}
