/*
 * Zooms a 3D plot by multiplying its ScaleMatrix by a scale matrix whose factor is 1.01 per step,
 * then refreshing. For the mouse wheel, each object hit at the cursor adds its own scale. A hit
 * axis scales only along that axis, and any other hit scales all three directions. The Add and
 * Subtract keys always scale uniformly, and modifier keys enlarge the step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.NPlot.MathExtra;
using LanvaVan.NPlot.P3D;
using LanvaVan.Graphics.ThirdParty;
using LanvaVan.Graphics.ThirdParty.NPlot3DChart;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    /// <summary>
    /// Summary description for MouseWheelZoom.
    /// </summary>
    public class MouseWheelZoom3D : ExtendedInteraction
    {
        /// <summary>
        /// Per-step scale factor; 10 steps give 1.01^10, about 1.105.
        /// </summary>
        private const double ratio = 1.01;

        public override void DoMouseWheel(MouseEventArgs e, UserControl ctr)
        {
            NPlot3DPlot plot = (NPlot3DPlot)ctr;
            // Wheel deltas come in units of 120 per notch. Integer division makes smaller deltas 0
            // steps, so val is 1 and nothing changes; -240 gives -2 steps and val of about 0.980.
            int numberOfZoomSteps = e.Delta / 120;
            double val = Math.Pow(ratio, numberOfZoomSteps);
            Point movePoint = new Point(e.X, e.Y);
            Matrix3 relMat;
            // Each hit object multiplies in its own scale, so several hits compound the zoom. An
            // empty hit list leaves the matrix as it was but still refreshes.
            foreach (object ob in plot.InnerPlotSurface.HitTest(movePoint))
            {
                if (ob is Axis)
                {
                    Axis ax = (Axis)ob;
                    if (ax == plot.InnerPlotSurface3D.XAxis)
                    {
                        relMat = Matrix3.ScaleXYZ(val, 1, 1);
                    }
                    else if (ax == plot.InnerPlotSurface3D.YAxis)
                    {
                        relMat = Matrix3.ScaleXYZ(1, val, 1);
                    }
                    else
                    {
                        // Any hit axis that is neither the X nor the Y axis is scaled as the Z
                        // axis.
                        relMat = Matrix3.ScaleXYZ(1, 1, val);
                    }
                }
                else
                {
                    relMat = Matrix3.ScaleXYZ(val, val, val);
                }
                // The new scale is multiplied onto the existing matrix, so successive zooms
                // accumulate.
                plot.ScaleMatrix = Matrix3.Multiply(plot.ScaleMatrix, relMat);
            }
            plot.Refresh(false);
        }

        public override void DoKeyDown(KeyEventArgs ke, UserControl ctr)
        {
            int steps;
            if (ke.KeyCode == Keys.Add)
            {
                steps = +1;
            }
            else if (ke.KeyCode == Keys.Subtract)
            {
                steps = -1;
            }
            else
            {
                base.DoKeyDown(ke, ctr);
                return;
            }
            NPlot3DPlot plot = (NPlot3DPlot)ctr;
            // Ctrl doubles and Shift triples the step, so Ctrl+Shift+Add scales by 1.01^6, about
            // 1.0615.
            if (plot.IsControlKeyDown)
            {
                steps = steps * 2;
            }
            if (plot.IsShiftKeyDown)
            {
                steps = steps * 3;
            }
            double val = Math.Pow(ratio, steps);
            Matrix3 relMat = Matrix3.ScaleXYZ(val, val, val);
            plot.ScaleMatrix = Matrix3.Multiply(plot.ScaleMatrix, relMat);
            plot.Refresh(false);
        }
    }
}
