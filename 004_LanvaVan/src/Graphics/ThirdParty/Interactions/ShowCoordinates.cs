/*
 * Shows the world coordinates under the mouse in a tooltip on a 2D plot. The constructor keeps the
 * plot and its inner surface and sets the tooltip style. Each mouse move to a new pixel inside the
 * plot area converts the position through the X axis and both Y axes and builds the tip text.
 * Moves outside the plot area clear the tip.
 */
using System;
using System.Linq;
using System.Drawing;
using LanvaVan.Utils;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class ShowCoordinates : ExtendedInteraction
   {
      private readonly NPlot2DPlot _nplot;
      private readonly PlotSurface2D _surface2d;

      /// <summary>
      /// Last handled pixel; repeated move events at the same pixel are skipped so the tip is not
      /// rebuilt.
      /// </summary>
      Point _previousHere = Point.Empty;

      public ShowCoordinates( NPlot2DPlot nplot )
      {
         _nplot = nplot;
         _surface2d = _nplot.InnerPlotSurface2D;

         nplot.Coordinates.IsBalloon = false;
         nplot.Coordinates.UseAnimation = true;
         nplot.Coordinates.UseFading = true;
         nplot.Coordinates.ReshowDelay = 0;//v1.6.5 TESTED. No more tooltip "jump" effect with zero ReshowDelay!
      }

      public override void DoMouseMove( MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs )
      {
         var here = new Point( e.X, e.Y );
         if( here.Equals( _previousHere ) ) return;
         _previousHere = here;

         if( _surface2d.PlotAreaBoundingBoxCache.Contains( here ) )
         {
            var xAxis1 = (NPlotAxis) _nplot.Axes[0];
            var yAxis1 = (NPlotAxis) _nplot.Axes[1];
            // With fewer than three axes, the second Y value is formatted with the first Y axis.
            var yAxis2 = yAxis1;
            if( _nplot.Axes.Length > 2 ) yAxis2 = (NPlotAxis) _nplot.Axes[2];

            _nplot.Coordinates.ShowAlways = true;

            double x = _surface2d.PhysicalXAxisCache.PhysicalToWorld( here, true );
            double y = _surface2d.PhysicalYAxisCache.PhysicalToWorld( here, true );
            double y2 = _surface2d.PhysicalYAxis2Cache.PhysicalToWorld( here, true );

            string strTip = string.Empty;

            if( _nplot.DateTimeToolTip == false )
            {
               string xy = NPlotAxis.GetFormattedStringWithTrailingZeroes( xAxis1, x );
               if( double.IsNaN( y ) == false )
               {
                  string y1strFormat = NPlotAxis.GetFormattedStringWithTrailingZeroes( yAxis1, y );
                  strTip = string.Format( "({0}, {1})", xy, y1strFormat );
               }
               // The second line appears only when y2 differs from y, so equal values are shown
               // once. If y is NaN and y2 is 3, the tip holds only the y2 line, with no leading
               // line break.
               if( double.IsNaN( y2 ) == false && y2 != y )
               {
                  if( String.IsNullOrEmpty( strTip ) == false ) strTip += System.Environment.NewLine;
                  string y2strFormat = NPlotAxis.GetFormattedStringWithTrailingZeroes( yAxis2, y2 );
                  strTip += string.Format( "({0}, {1})", xy, y2strFormat );
               }
            }
            else
            {
               // In date-time mode x is read as a DateTime tick count, and only y is shown, with
               // four decimals.
               var date = new DateTime( (long) x );
               strTip = date.ToShortDateString() + " " + date.ToLongTimeString() +
                  System.Environment.NewLine +
                  (y).ToString( "f4" );
            }

            _nplot.Coordinates.SetToolTip( _nplot, strTip );
         }
         else
         {
            _nplot.Coordinates.SetToolTip( _nplot, string.Empty );
         }
      }
   }
}
