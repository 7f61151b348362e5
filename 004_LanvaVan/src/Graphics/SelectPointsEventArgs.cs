/*
 * Carries selected points to event handlers as positions against the left and right Y axes and,
 * for a single point, a physical and an optional relative position. Each constructor sets only the
 * arrays it has data for and leaves the rest null; the two-pair constructor puts each pair in
 * ascending order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.Utils;

namespace LanvaVan.Graphics
{
    public class SelectPointsEventArgs : EventArgs
    {
        public XYPosition[] ListLeftYAxis;
        public XYPosition[] ListRightYAxis;
        public XYPosition[] ListPhysical;
        public XYPosition[] ListRelative;

        /// <summary>
        /// ToArray copies each list into a new array, so later changes to the lists do not reach
        /// these arguments; ListPhysical and ListRelative stay null.
        /// </summary>
        public SelectPointsEventArgs(List<XYPosition> worldListLeftYAxis, List<XYPosition> worldListRightYAxis)
        {
            ListLeftYAxis = worldListLeftYAxis.ToArray();
            ListRightYAxis = worldListRightYAxis.ToArray();
        }

        public SelectPointsEventArgs(XYPosition aLeftYAxis, XYPosition bLeftYAxis, XYPosition aRightYAxis, XYPosition bRightYAxis)
        {
            XYPosition[] XyPos = new XYPosition[2];
            // sort
            if (aLeftYAxis.Index >= 0 && bLeftYAxis.Index >= 0)
            {
                if (aLeftYAxis.Index > bLeftYAxis.Index)
                {
                    XyPos[0] = bLeftYAxis;
                    XyPos[1] = aLeftYAxis;
                }
                else
                {
                    XyPos[0] = aLeftYAxis;
                    XyPos[1] = bLeftYAxis;
                }
            }
            else
            {
                if (aLeftYAxis.X > bLeftYAxis.X)
                {
                    XyPos[0] = bLeftYAxis;
                    XyPos[1] = aLeftYAxis;
                }
                else
                {
                    XyPos[0] = aLeftYAxis;
                    XyPos[1] = bLeftYAxis;
                }
            }

            ListLeftYAxis = XyPos;

            // A fresh array is needed here, because ListLeftYAxis still references the first one
            // and writing into it would overwrite the left pair.
            XyPos = new XYPosition[2];

            if (aRightYAxis.Index >= 0 && bRightYAxis.Index >= 0)
            {
                if (aRightYAxis.Index > bRightYAxis.Index)
                {
                    XyPos[0] = bRightYAxis;
                    XyPos[1] = aRightYAxis;
                }
                else
                {
                    XyPos[0] = aRightYAxis;
                    XyPos[1] = bRightYAxis;
                }
            }
            else
            {
                if (aRightYAxis.X > bRightYAxis.X)
                {
                    XyPos[0] = bRightYAxis;
                    XyPos[1] = aRightYAxis;
                }
                else
                {
                    XyPos[0] = aRightYAxis;
                    XyPos[1] = bRightYAxis;
                }
            }

            ListRightYAxis = XyPos;
        }

        public SelectPointsEventArgs(XYPosition worldLeftAxis, XYPosition worldRightAxis, Point physical)
        {
            ListLeftYAxis = new XYPosition[] { worldLeftAxis };
            ListRightYAxis = new XYPosition[] { worldRightAxis };
            ListPhysical = new XYPosition[1];
            ListPhysical[0].X = physical.X;
            ListPhysical[0].Y = physical.Y;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, so both axis arrays and ListPhysical are
        /// set before ListRelative is added.
        /// </summary>
        public SelectPointsEventArgs(XYPosition worldLeftAxis, XYPosition worldRightAxis, XYPosition relative, Point physical)
            : this(worldLeftAxis, worldRightAxis, physical)
        {
            ListRelative = new XYPosition[] { relative };
        }

    }
}
