/*
 * Direction written as a sign: Reverse is -1, All is 0, Forward is 1.
 */
namespace LanvaVan.Maths
{
    public enum Direction
    {
        Reverse = -1,
        All = 0,
        Forward = 1
    }

}
