using System;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A base line which represents a zero line (y = 0).
    /// </summary>
    [Serializable]
    public class BaseLineZero : BaseLineLinear
    {
        /// <summary>
        /// Set the left and right point of the baseline and forces it to 0.
        /// </summary>
        /// <param name="basepointList"></param>
        public override void SetBasePoints(XYPosition[] basepointList)
        {
            base.SetBasePoints(basepointList);
            // Both ends are forced to zero after the base assignment, so the fitted line is y = 0
            // whatever heights were given.
            Left.Y = 0;
            Right.Y = 0;
        }
    }
}
