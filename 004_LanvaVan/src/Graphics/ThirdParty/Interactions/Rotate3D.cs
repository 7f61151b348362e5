/*
 * Rotates a 3D plot by mouse drag or by keys. A response-button drag turns the view around the Y
 * and X axes, or around Z if Shift is held at press time. A middle-button drag turns around Z, and
 * pressing or releasing Shift mid-drag swaps these modes. A fine grid is switched to coarse for
 * the drag and restored on release. Each step premultiplies a rotation onto the plot's
 * RotationMatrix and refreshes the plot.
 */
using LanvaVan.NPlot.MathExtra;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using System;
using System.Windows.Forms;
using LanvaVan.NPlot.P3D;
using System.Drawing;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
   public class Rotate3D : ExtendedInteraction
   {
      /// <summary>
      /// Last mouse position as boxed ints; null means there is no reference point yet, so the next
      /// move only records one.
      /// </summary>
      object _prevX, _prevY;
      private bool _mouseResponseDown;
      /// <summary>
      /// _circular selects Z rotation. _origFine remembers that the grid was fine before the drag,
      /// so DoMouseUp can restore it.
      /// </summary>
      bool _mouseMiddleDown, _circular, _origFine;

      public override void Reset()
      {
         _prevX = null;
         _prevY = null;
         _mouseMiddleDown = false;
         _mouseResponseDown = false;
         _origFine = false;

         base.Reset();
      }

      public override void DoMouseDown( MouseEventArgs e, Control ctr )
      {
         var ch3d = ctr as NPlot3DPlot;

         if( e.Button == MouseButtonResponse )
         {
            if( ch3d.IsShiftKeyDown )
            {
               ctr.Cursor = Cursors.NoMoveHoriz;
               _circular = true;
            }
            else
            {
               ctr.Cursor = Cursors.NoMove2D;
               _circular = false;
            }
            _mouseResponseDown = true;
            _prevX = null;
            _prevY = null;
         }

         else if( e.Button == MouseButtons.Middle )
         {
            ctr.Cursor = Cursors.NoMoveHoriz;
            _mouseMiddleDown = true;
            _prevX = null;
            _prevY = null;
            _circular = true;
         }

         // Once a drag starts, a fine grid is swapped for a coarse one and redrawn at once, and
         // _origFine records the swap.
         if( _mouseMiddleDown || _mouseResponseDown )
         {
            if( ch3d.GridType == GridType.Fine )
            {
               _origFine = true;
               ((PlotSurface3D) ch3d.InnerPlotSurface).FastDraw = false;
               ch3d.SetGridType( GridType.Coarse );
               ch3d.Refresh( false );
            }
         }
      }

      public override void DoMouseMove( MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs )
      {
         if( !(_mouseMiddleDown || _mouseResponseDown) )
            return;

         // take first point as previous, don't rotate
         if( _prevX == null )
         {
            _prevX = e.X;
            _prevY = e.Y;
            return;
         }

         // delta x,y
         var dx = e.X - (int) _prevX;
         var dy = e.Y - (int) _prevY;

         var ch3d = ctr as NPlot3DPlot;

         // Example: a 10-pixel move right gives dx 10 and an angle of 10 times PI/360, about 0.087
         // radian. In circular mode only dx counts, so vertical motion is ignored.
         if( _circular )
         {
            var dz = dx; var rot = Matrix3.RotationZ( (Math.PI / 360.0) * dz );
            ch3d.RotationMatrix = Matrix3.Multiply( rot, ch3d.RotationMatrix );
         }
         else
         {
            Matrix3 rotY = Matrix3.RotationY( (Math.PI / 360.0) * dx );
            Matrix3 rotX = Matrix3.RotationX( (Math.PI / 360.0) * -dy );
            // Y rotation is applied first, then X, each premultiplied onto the current view.
            // Moving the mouse down gives a positive dy and therefore a negative X angle.
            ch3d.RotationMatrix = Matrix3.Multiply( rotY, ch3d.RotationMatrix );
            ch3d.RotationMatrix = Matrix3.Multiply( rotX, ch3d.RotationMatrix );
         }

         _prevX = e.X;
         _prevY = e.Y;
         ch3d.Refresh( false );
      }


      public override void DoMouseUp( MouseEventArgs e, Control ctr )
      {
         // Cleanup happens only after an active drag; the grid returns to fine only if DoMouseDown
         // coarsened it.
         if( _mouseMiddleDown || _mouseResponseDown )
         {
            if( _origFine )
            {
               _origFine = false;
               var ch3d = ctr as NPlot3DPlot;
               ch3d.SetGridType( GridType.Fine );
               ((PlotSurface3D) ch3d.InnerPlotSurface).FastDraw = false;
               ch3d.Refresh( false );
            }
            ctr.Cursor = Cursors.Default;
            Reset();
         }
      }

      public override void DoKeyDown( KeyEventArgs ke, UserControl ctr )
      {
         const double R_QUAD = 0.008726646259971648;//rotation key (in radian)
         var nplotChart = (NPlot3DPlot) ctr;

         var rotQuad = R_QUAD;
         if( nplotChart.IsControlKeyDown ) rotQuad *= 5;

         var key = ke.KeyCode;
         // Home resets the view. Up and Down turn around X, Left and Right around Y, and PageUp
         // and PageDown around Z, each by rotQuad. End and unlisted keys return before the refresh
         // and leave the event unhandled.
         switch( key )
         {
            case Keys.Home:
               nplotChart.ResetViewMatrix();
               break;

            case Keys.Up:
               var mUp = Matrix3.RotationX( rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mUp, nplotChart.RotationMatrix );
               break;

            case Keys.Down:
               var mDown = Matrix3.RotationX( -rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mDown, nplotChart.RotationMatrix );
               break;

            case Keys.Left:
               var mLeft = Matrix3.RotationY( -rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mLeft, nplotChart.RotationMatrix );
               break;

            case Keys.Right:
               var mRight = Matrix3.RotationY( rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mRight, nplotChart.RotationMatrix );
               break;

            case Keys.PageDown:
               var mPgDown = Matrix3.RotationZ( rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mPgDown, nplotChart.RotationMatrix );
               break;

            case Keys.PageUp:
               var mPgUp = Matrix3.RotationZ( -rotQuad );
               nplotChart.RotationMatrix = Matrix3.Multiply( mPgUp, nplotChart.RotationMatrix );
               break;

            case Keys.ShiftKey:
               //v1.6.5:  for both mmb and lmb mode
               if( _mouseMiddleDown )
               {
                  _circular = false;
                  ctr.Cursor = Cursors.NoMove2D;
               }
               else if( _mouseResponseDown )
               {
                  _circular = true;
                  ctr.Cursor = Cursors.NoMoveHoriz;
               }
               break;

            case Keys.End:
               return;

            default:
               return;
         }
         nplotChart.Refresh( false );
         ke.Handled = true;
      }

      public override void DoKeyUp( KeyEventArgs ke, UserControl ctr )
      {
         var nplotChart = (NPlot3DPlot) ctr;

         var key = ke.KeyCode;
         switch( key )
         {
            // Releasing Shift restores each button's default mode; any other key returns without
            // refreshing.
            case Keys.ShiftKey:
               if( _mouseMiddleDown )
               {
                  _circular = true;
                  ctr.Cursor = Cursors.NoMoveHoriz;
               }
               else if( _mouseResponseDown )
               {
                  _circular = false;
                  ctr.Cursor = Cursors.NoMove2D;
               }
               break;

            default:
               return;
         }
         nplotChart.Refresh( false );
         ke.Handled = true;
      }
   }
}
