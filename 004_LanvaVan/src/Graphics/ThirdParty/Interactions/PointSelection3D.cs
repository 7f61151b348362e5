/*
 * Reports a clicked point on a 3D plot the same way as the 2D version, but computes no world
 * coordinates. Only the position normalized to the 3D plot area and the pixel point carry data.
 */
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot.P3D;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class PointSelection3D : ExtendedInteraction
   {

      public override void DoMouseUp( MouseEventArgs e, Control ctr )
      {
         Rectangle rect = (((PlotSurface3D) ((ctr as NPlot3DPlot).InnerPlotSurface)).PlotAreaBoundingBoxCache);

         if( e.X > rect.Left && e.X < rect.Right && e.Y > rect.Top && e.Y < rect.Bottom )
         {
            IPeldaDor nplot = (IPeldaDor) ctr;

            if( e.Button == MouseButtonResponse )
            {
               var hold = new Point( e.X, e.Y );

               // NaN fills both world-position slots of the event, marking them as unavailable.
               var np2 = Utils.XYPosition.NaN;

               var np = new Utils.XYPosition( -1, Math.Abs( Convert.ToDouble( e.X - rect.Left ) / Convert.ToDouble( rect.Left - rect.Right ) ),
                  Math.Abs( Convert.ToDouble( e.Y - rect.Top ) / Convert.ToDouble( rect.Top - rect.Bottom ) ) ); //normalized values

               nplot.OnPointSelect( new SelectPointsEventArgs( np2, np2, np, hold ) );
            }
         }
      }
   }
}
