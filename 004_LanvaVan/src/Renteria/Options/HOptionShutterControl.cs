using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Sets the spectrometer's shutter line (bit 1 of port A on the chosen DIO connector): both
  /// writes of the pulse carry the same level, high to open the shutter, low to close it.
  /// </summary>
  [Serializable]
  public class HOptionShutterControl : HOptionGetSetValuesPulse
  {
    /// <summary>
    /// Port value that opens the shutter.
    /// </summary>
    public const byte ShutterOpenValue = 2;

    /// <summary>
    /// A null card falls back to the default instance's card, as for the pulse option.
    /// </summary>
    public HOptionShutterControl(HDio dio)
      : base(dio)
    {
      this.ShutterOpen = false;
    }

    [Category("Pulse")]
    [DisplayName("Shutter open")]
    [Description("Opens the shutter when set, closes it otherwise")]
    public bool ShutterOpen
    {
      get
      {
        return (this.ValueEnd & ShutterOpenValue) != 0;
      }
      set
      {
        byte level = value ? ShutterOpenValue : (byte) 0;
        this.ValueBegin = level;
        this.ValueEnd = level;
      }
    }

    public override string ToString()
    {
      return Properties.Resource.ShutterControl + " " + (this.ShutterOpen ? Properties.Resource.Open : Properties.Resource.Closed);
    }
  }
}
