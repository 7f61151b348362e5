/*
 * 3D projection choice, orthogonal or perspective; Orthogonal is the zero default value.
 */
namespace LanvaVan.NPlot.P3D
{
    public enum ProjectionType { Orthogonal, Perspective }
}
