/*
 * Draws crosshair lines through the mouse position over a 2D plot using reversible screen drawing,
 * where drawing the same line twice erases it. On each move to a new pixel inside the plot area,
 * the old pair is drawn again to erase it, the endpoints move to the cursor and the new pair is
 * drawn. A pressed button, leaving the plot area or a repaint of the control removes the lines
 * through Reset.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Utils;
using System.Drawing;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class ShowPositioningLines : ExtendedInteraction
   {
      /// <summary>
      /// Endpoints of the horizontal and vertical lines in control pixels. When _minHorizontalPoint
      /// holds the unset marker, no lines are on screen.
      /// </summary>
      Point _minHorizontalPoint = new Point( -1, -1 );
      Point _maxHorizontalPoint = new Point( -1, -1 );
      Point _minVerticalPoint = new Point( -1, -1 );
      Point _maxVerticalPoint = new Point( -1, -1 );

      private Control _control;

      Point _previousHere = Point.Empty;

      public override void DoMouseMove( MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs )
      {
         var here = new Point( e.X, e.Y );
         if( here.Equals( _previousHere ) ) return;
         _previousHere = here;

         // Removing before adding keeps a single Paint handler even though this runs on every
         // move. Reset unsubscribes, so the next move subscribes again.
         if( _control != null ) _control.Paint -= _control_Paint;
         _control = ctr;
         _control.Paint += _control_Paint;

         if( e.Button != MouseButtons.None )
         {
            Reset();
            return;
         }

         var nplot = (NPlotSurface2D) ctr;
         var rectScreen = ctr.RectangleToScreen( new Rectangle( nplot.InnerPlotSurface2D.PlotAreaBoundingBoxCache.X,
               nplot.InnerPlotSurface2D.PlotAreaBoundingBoxCache.Y,
               nplot.InnerPlotSurface2D.PlotAreaBoundingBoxCache.Width,
               nplot.InnerPlotSurface2D.PlotAreaBoundingBoxCache.Height ) );

         var xy = here;

         var combo = (NPlot2DPlot) _control;
         if( combo.InnerPlotSurface2D.PlotAreaBoundingBoxCache.Contains( xy ) )
         {
            // Drawing the old pair again erases it before the endpoints move.
            DrawLines();

            // The horizontal line spans the X axis pixel range at the cursor Y; the vertical line
            // spans the Y axis pixel range at the cursor X.
            _minHorizontalPoint = new Point( combo.InnerPlotSurface2D.PhysicalXAxisCache.PhysicalMin.X, xy.Y );
            _maxHorizontalPoint = new Point( combo.InnerPlotSurface2D.PhysicalXAxisCache.PhysicalMax.X, xy.Y );

            _minVerticalPoint = new Point( xy.X, combo.InnerPlotSurface2D.PhysicalYAxisCache.PhysicalMin.Y );
            _maxVerticalPoint = new Point( xy.X, combo.InnerPlotSurface2D.PhysicalYAxisCache.PhysicalMax.Y );

            DrawLines();
         }
         else
         {
            Reset();
         }
      }

      private void _control_Paint( object sender, PaintEventArgs e )
      {
         // A repaint has already wiped the lines from the screen, so marking them unset first
         // stops Reset from drawing them again onto the fresh image.
         _minHorizontalPoint = _unset;
         Reset();
      }

      public override void Reset()
      {
         // Erases any lines still on screen before the endpoints are cleared.
         DrawLines();

         _minHorizontalPoint = _unset;
         _maxHorizontalPoint = _unset;
         _minVerticalPoint = _unset;
         _maxVerticalPoint = _unset;

         if( _control != null )
         {
            _control.Paint -= _control_Paint;
            _control = null;
         }

         base.Reset();
      }

      // Draw reversible line(s) function
      private void DrawLines()
      {
         if( _minHorizontalPoint != _unset )
         {
            DrawReversibleLine( _minHorizontalPoint, _maxHorizontalPoint, _control );
            DrawReversibleLine( _minVerticalPoint, _maxVerticalPoint, _control );
         }
      }

      // Draw reversible line function
      protected void DrawReversibleLine( Point start, Point end, Control ctr )
      {
         // Points are converted to screen coordinates because ControlPaint.DrawReversibleLine
         // works in screen space.
         start = ctr.PointToScreen( start );
         end = ctr.PointToScreen( end );
         ControlPaint.DrawReversibleLine( start, end, Color.Green );
      }
   }
}
