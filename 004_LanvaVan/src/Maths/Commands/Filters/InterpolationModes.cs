/*
 * Chooses whether interpolation finds a Y for a given X, or the reverse.
 */
namespace LanvaVan.Maths.Commands.Filters
{
    public enum InterpolationModes { FindY, FindX }
}
