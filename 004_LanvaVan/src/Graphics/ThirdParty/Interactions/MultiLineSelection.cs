/*
 * Builds a polyline selection on a 2D plot from successive clicks of the response button. Each
 * click strictly inside the plot area appends its pixel point and two world positions to three
 * index-aligned lists. The two world positions share the X value but read Y from the left and from
 * the right Y axis. From the second click on, a reversible segment joins the last two points. The
 * end button or the Return key passes both world lists to the plot's continuous-select event and
 * then resets.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class MultiLineSelection : ExtendedInteraction
   {
      /// <summary>
      /// Pixel points of the clicks, kept only for drawing segments; entry i matches entry i of
      /// both world lists.
      /// </summary>
      List<Point> _continuousPointList;
      List<XYPosition> _continuousPhysicalListLeftYAxis;
      List<XYPosition> _continuousPhysicalListRightYAxis;

      /// <summary>
      /// Drops all three lists so the next click starts a new selection; the base reset runs after
      /// them.
      /// </summary>
      public override void Reset()
      {
         _continuousPointList = null;
         _continuousPhysicalListLeftYAxis = null;
         _continuousPhysicalListRightYAxis = null;
         base.Reset();
      }

      public override void DoMouseUp( MouseEventArgs e, Control ctr )
      {
         if( e.Button == MouseButtonResponse )
         {
            var surface2d = ((NPlotSurface2D) ctr).InnerPlotSurface2D;

            Rectangle rect = surface2d.PlotAreaBoundingBoxCache;

            // The strict comparisons reject clicks on the border of the plot area as well as
            // outside it. Such clicks are ignored without ending the selection.
            if( e.X > rect.Left && e.X < rect.Right && e.Y > rect.Top && e.Y < rect.Bottom )
            {
               var hold = new Point( e.X, e.Y );
               var np1 = new XYPosition( -1, surface2d.PhysicalXAxisCache.PhysicalToWorld( hold, true ), surface2d.PhysicalYAxisCache.PhysicalToWorld( hold, true ) );
               var np2 = new XYPosition( -1, surface2d.PhysicalXAxisCache.PhysicalToWorld( hold, true ), surface2d.PhysicalYAxis2Cache.PhysicalToWorld( hold, true ) );

               // The first click creates the lists and records a point but draws nothing, because
               // a segment needs two points.
               if( !SelectionInitiated )
               {
                  _selectionInitiated = true;
                  _continuousPointList = new List<Point>();
                  _continuousPhysicalListLeftYAxis = new List<XYPosition>();
                  _continuousPhysicalListRightYAxis = new List<XYPosition>();

                  _continuousPointList.Add( hold );
                  _continuousPhysicalListLeftYAxis.Add( np1 );
                  _continuousPhysicalListRightYAxis.Add( np2 );
               }
               else
               {
                  _continuousPointList.Add( hold );
                  _continuousPhysicalListLeftYAxis.Add( np1 );
                  _continuousPhysicalListRightYAxis.Add( np2 );
                  // Count is at least 2 here, since the first click always added one point before
                  // this branch can run.
                  DrawReversibleLine( _continuousPointList[_continuousPointList.Count - 2], _continuousPointList[_continuousPointList.Count - 1], ctr );
               }
            }
         }

         else if( e.Button == MouseButtonResponseEnd )
         {
            EndResponse( ctr );
         }
      }

      private void EndResponse( Control ctr )
      {
         // Without a started selection an end request does nothing, so no event fires for an empty
         // selection.
         if( SelectionInitiated )
         {
            ((NPlot2DPlot) ctr).OnLineContinuousSelect(
               new SelectPointsEventArgs( _continuousPhysicalListLeftYAxis, _continuousPhysicalListRightYAxis ) );

            // Reset sets the fields to null instead of clearing the lists, so the lists handed to
            // the event keep their points.
            Reset();
         }
      }

      public override void DoKeyUp( KeyEventArgs ke, UserControl ctr )
      {
         var key = ke.KeyCode;
         switch( key )
         {
            case Keys.Return:
               EndResponse( ctr );
               break;

         }
         base.DoKeyUp( ke, ctr );
      }

      private void DrawReversibleLine( Point start, Point end, Control ctr )
      {
         var npSurface = ((NPlotSurface2D) ctr).InnerPlotSurface2D;
         // The plot area is converted to screen coordinates because
         // ControlPaint.DrawReversibleLine works in screen space.
         Rectangle rect = ctr.RectangleToScreen( new Rectangle( npSurface.PlotAreaBoundingBoxCache.X,
            npSurface.PlotAreaBoundingBoxCache.Y,
            npSurface.PlotAreaBoundingBoxCache.Width,
            npSurface.PlotAreaBoundingBoxCache.Height ) );

         start = ctr.PointToScreen( start );
         end = ctr.PointToScreen( end );

         // Only the end point is clamped to the plot area; the start is an earlier click that
         // already passed the inside test.
         if( end.X > rect.X + rect.Width ) end.X = rect.X + rect.Width;
         if( end.X < rect.X ) end.X = rect.X;

         if( end.Y > rect.Y + rect.Height ) end.Y = rect.Y + rect.Height;
         if( end.Y < rect.Y ) end.Y = rect.Y;
         ControlPaint.DrawReversibleLine( start, end, Color.White );
      }
   }
}
