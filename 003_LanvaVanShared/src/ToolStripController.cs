/*
 * ToolStrip and MenuStrip subclasses whose items respond to the click that activates an inactive
 * window. Each one post-processes WM_MOUSEACTIVATE and changes "activate and eat the click" to
 * plain "activate", and ClickThrough turns this off.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.Shared
{
  public class ToolStripClickThroughController : ToolStrip
  {
    private bool _clickThrough = true;

    public bool ClickThrough
    {
      get
      {
        return _clickThrough;
      }
      set
      {
        _clickThrough = value;
      }
    }

    protected override void WndProc(ref Message m)
    {
      // The base handler runs first so that m.Result holds its answer before it is rewritten.
      base.WndProc(ref m);
      if (ClickThrough &&
          m.Msg == NativeConstants.WM_MOUSEACTIVATE)
      {
        // Only the eating reply is changed, so the activating click is passed on to the item under
        // the mouse.
        if (m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT)
          m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
      }
    }
  }

  public class MenuStripClickThroughController : MenuStrip
  {
    private bool _clickThrough = true;

    public bool ClickThrough
    {
      get
      {
        return _clickThrough;
      }
      set
      {
        _clickThrough = value;
      }
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      if (ClickThrough &&
          m.Msg == NativeConstants.WM_MOUSEACTIVATE)
      {
        if (m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT)
          m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
      }
    }
  }

  /// <summary>
  /// Win32 message and mouse-activation reply codes used by the WndProc overrides above.
  /// </summary>
  internal sealed class NativeConstants
  {
    public NativeConstants() { }

    internal const uint WM_MOUSEACTIVATE = 0x0021;
    internal const uint MA_ACTIVATE = 1;
    internal const uint MA_ACTIVATEANDEAT = 2;
    internal const uint MA_NOACTIVATE = 3;
    internal const uint MA_NOACTIVATEANDEAT = 4;
  }
}
