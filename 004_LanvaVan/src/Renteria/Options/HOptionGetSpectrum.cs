using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// TTL pulse that triggers one spectrum on the spectrometer wired to a DIO connector: the
  /// trigger line (bit 0 of port A) goes high for the pulse duration, then low again.
  /// </summary>
  [Serializable]
  public class HOptionGetSpectrum : HOptionGetSetValuesPulse
  {
    /// <summary>
    /// Port value that sets the trigger line.
    /// </summary>
    public const byte TriggerValue = 1;

    /// <summary>
    /// A null card falls back to the default instance's card, as for the pulse option.
    /// </summary>
    public HOptionGetSpectrum(HDio dio)
      : base(dio)
    {
      this.ValueBegin = TriggerValue;
      this.ValueEnd = 0;
    }

    /// <summary>
    /// The DIO connector the spectrometer's trigger input is wired to.
    /// </summary>
    [Category("Pulse")]
    [DisplayName("Connector")]
    public DioGroup Dio48Connector
    {
      get
      {
        return this.Connector;
      }
      set
      {
        this.Connector = value;
      }
    }

    public override string ToString()
    {
      return Properties.Resource.GetSpectrum;
    }
  }
}
