/*
 * A cloneable segment of sample items with a start time, a duration and a read-only software
 * overhead time.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    public interface ISampleSegment
    {
        IList<ISampleSegmentItem> Items { get; }
        ISampleSegment Clone();

        int Duration { get; set; }
        int StartTime { get; set; }

        int SoftwareOverheadTime { get; }
    }
}
