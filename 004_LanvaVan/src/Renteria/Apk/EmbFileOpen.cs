/*
 * File open flags. ReadWrite is ReadOnly|WriteOnly, which is 6.
 */
namespace LanvaVan.Renteria.Apk
{
    public enum EmbFileOpen
    {
        Create=1,
        ReadOnly=2,
        WriteOnly=4,
        ReadWrite=ReadOnly|WriteOnly
    }
}
