/*
 * Header revisions. The value 0 means error, and Revision_0 is coded as 18.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum HeaderRevision
    {
        Revision_Error = 0,
        Revision_0 = 18,
    }
}
