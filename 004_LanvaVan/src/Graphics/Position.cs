/*
 * Names thirteen placement choices: the four edges, then a three-by-three grid of positions.
 */
namespace LanvaVan.Graphics
{
    public enum Position
    {
        Top, Bottom, Left, Right, TopLeft, TopCenter, TopRight, CenterLeft,
        CenterCenter, CenterRight, BottomLeft, BottomCenter, BottomRight
    }
}
