/*
 * Reports a single clicked point on a 2D plot. A response-button release strictly inside the plot
 * area becomes world coordinates against the left and right Y axes plus a position normalized to
 * the plot area. All of these and the pixel point go to the plot's point-select event.
 */
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class PointSelection2D : ExtendedInteraction
   {
      public override void DoMouseUp( MouseEventArgs e, Control ctr )
      {
         var surface2d = ((NPlotSurface2D) ctr).InnerPlotSurface2D;
         Rectangle rect = surface2d.PlotAreaBoundingBoxCache;

         if( e.X > rect.Left && e.X < rect.Right && e.Y > rect.Top && e.Y < rect.Bottom )
         {
            IPeldaDor nplot = (IPeldaDor) ctr;

            if( e.Button == MouseButtonResponse )
            {
               var hold = new Point( e.X, e.Y );
               var xy = new Utils.XYPosition( -1, surface2d.PhysicalXAxisCache.PhysicalToWorld( hold, true ), surface2d.PhysicalYAxisCache.PhysicalToWorld( hold, true ) );

               var np2 = new Utils.XYPosition( -1, surface2d.PhysicalXAxisCache.PhysicalToWorld( hold, true ), surface2d.PhysicalYAxis2Cache.PhysicalToWorld( hold, true ) );

               // Dividing by Left minus Right gives a negative ratio that Math.Abs turns into the
               // fraction from the left edge. For example, Left 50, Right 250 and X 100 give 0.25.
               // The strict inside test keeps the width above zero, and Y is measured from the top
               // in the same way.
               var np = new Utils.XYPosition( -1,
                  Math.Abs( Convert.ToDouble( e.X - rect.Left ) / Convert.ToDouble( rect.Left - rect.Right ) ),

                  Math.Abs( Convert.ToDouble( e.Y - rect.Top ) / Convert.ToDouble( rect.Top - rect.Bottom ) ) ); //normalized values

               nplot.OnPointSelect( new SelectPointsEventArgs( xy, np2, np, hold ) );
            }
           
         }
      }
   }
}
