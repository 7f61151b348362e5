/*
 * Routes every read and write for one analyzer input to the channel-1 or channel-2 members of the
 * shared IA instrument object. Channel chooses the side: 1 selects channel 1 and any other value
 * selects channel 2. Gain is exposed as the VGA gain divided by the attenuator divider, and
 * setting it picks an attenuator first and then the VGA gain for that attenuator. The class also
 * gives statistics and data streams from the averaged and raw buffers, plus a clamped gain
 * prediction from an expected BNC voltage.
 */
using System;
using System.Linq;

namespace LanvaVan.Renteria.FIA.IA
{
   [
      System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )
   ]
   public class ImpedanceChannelIA : ImpedanceChannel
   {
      private LanvaVan.Renteria.IA _ia;
      private int                  _channel;

      private readonly double _gainLastOverload = double.PositiveInfinity;
      private readonly double _gainLastUnderload = double.NegativeInfinity;

      public ImpedanceChannelIA( LanvaVan.Renteria.IA ia, int channel )
      {
         IA = ia;
         Channel = channel;
      }

      public LanvaVan.Renteria.IA IA
      {
         get
         {
            return this._ia;
         }
         private set
         {
            this._ia = value;
         }
      }

      internal int Channel
      {
         get
         {
            return this._channel;
         }
         set
         {
            this._channel = value;
         }
      }

      /// <summary>
      /// The time argument goes unchanged to the instrument's bias measurement for the selected
      /// channel.
      /// </summary>
      public double MeasureADCBias( double t )
      {
         if ( this.Channel == 1 )
            return IA.MeasureADCBiasChannel1( t );
         else
            return IA.MeasureADCBiasChannel2( t );
      }

      /// <summary>
      /// The instrument stores this value in single precision, so a value read back may differ
      /// slightly from the double that was set.
      /// </summary>
      public double DCBiasOffset
      {
         get
         {
            if ( this.Channel == 1 )
               return Convert.ToDouble( IA.DCBiasChannel1 );
            else
               return Convert.ToDouble( IA.DCBiasChannel2 );
         }
         set
         {
            if ( this.Channel == 1 )
               IA.DCBiasChannel1 = Convert.ToSingle( value );
            else
               IA.DCBiasChannel2 = Convert.ToSingle( value );
         }
      }

      public double Gain
      {
         get
         {
            // Example: a VGA gain of 10 with an attenuator divider of 5 reads as a gain of 2.
            if ( this.Channel == 1 )
               return IA.VGAGainChannel1 / IA.GetAttenuatorDivider( IA.InputAttenuationChannel1 );
            else
               return IA.VGAGainChannel2 / IA.GetAttenuatorDivider( IA.InputAttenuationChannel2 );
         }
         set
         {
            // The attenuator is chosen first because DetermineGain takes the selected attenuator
            // as input. The resulting VGA gain is stored in single precision.
            var attSel = IA.DetermineAttenuator( value );
            var gv = IA.DetermineGain( value, attSel );

            if ( this.Channel == 1 )
            {
               IA.InputAttenuationChannel1 = attSel;
               IA.VGAGainChannel1 = Convert.ToSingle( gv );
            }
            else
            {
               IA.InputAttenuationChannel2 = attSel;
               IA.VGAGainChannel2 = Convert.ToSingle( gv );
            }
         }
      }

      public bool Overload_Occured
      {
         get
         {
            int status;
            if ( this.Channel == 1 )
               status = IA.GetOverLoadChannel1;
            else
               status = IA.GetOverLoadChannel2;

            // Only the two lowest status bits count: a status of 4 reports no overload, while 1, 2
            // or 3 report one.
            return ( status & 0x03 ) != 0;
         }
      }

      #region Adc-Volt members

      public IASingleFloatReadMemoryStream GetAveragedDataStreamer()
      {
         if ( this.Channel == 1 )
            return IA.GetAveragedDataChannel1( 4096 );
         else
            return IA.GetAveragedDataChannel2( 4096 );
      }

      public IADoubleReadMemoryStream GetCompleteFFTStreamer()
      {
         if ( this.Channel == 1 )
            return IA.GetFFTArrayChannel1();
         else
            return IA.GetFFTArrayChannel2();
      }

      public IADoubleReadMemoryStream GetInterestFFTStreamer()
      {
         if ( this.Channel == 1 )
            return IA.GetFFTResultsChannel1();
         else
            return IA.GetFFTResultsChannel2();
      }

      /// <summary>
      /// The Adc properties read the averaged buffer and the RawAdc properties below read the raw
      /// buffer, each for the selected channel.
      /// </summary>
      public double AdcVoltageMean
      {
         get
         {
            if ( Channel == 1 )
               return IA.AvgBufferChannel1Average;
            else
               return IA.AvgBufferChannel2Average;
         }
      }

      public double AdcVoltageMinimum
      {
         get
         {
            if ( Channel == 1 )
               return IA.AvgBufferChannel1Minimum;
            else
               return IA.AvgBufferChannel2Minimum;
         }
      }

      public double AdcVoltageMaximum
      {
         get
         {
            if ( Channel == 1 )
               return IA.AvgBufferChannel1Maximum;
            else
               return IA.AvgBufferChannel2Maximum;
         }
      }

      public double RawAdcVoltageMean
      {
         get
         {
            if ( Channel == 1 )
               return IA.RawBufferChannel1Average;
            else
               return IA.RawBufferChannel2Average;
         }
      }

      public double RawAdcVoltageMinimum
      {
         get
         {
            if ( Channel == 1 )
               return IA.RawBufferChannel1Minimum;
            else
               return IA.RawBufferChannel2Minimum;
         }
      }

      public double RawAdcVoltageMaximum
      {
         get
         {
            if ( Channel == 1 )
               return IA.RawBufferChannel1Maximum;
            else
               return IA.RawBufferChannel2Maximum;
         }
      }
      #endregion

      #region Adjusting Gain  members

      public void GainReset()
      {
         this.GainLastOverload  = this.GainMaximum * 2.0; 
         this.GainLastUnderload = this.GainMinimum / 2.0;
      }

      public double GainLastOverload
      {
         get
         {
            return this._gainLastOverload;
         }
         set
         {
         }
      }

      public double GainLastUnderload
      {
         get
         {
            return this._gainLastUnderload;
         }
         set
         {
         }
      }


      private double GainRound( double gain )
      {
         // Clamps the gain to the range 0.2 to 100 given by GainMinimum and GainMaximum.
         return Math.Max( Math.Min( GainMaximum, gain ), this.GainMinimum );
      }

      public double GainPredict( double expectedBncVoltage, double preferedResolution )
      {
         // The floor of 1e-7 keeps a zero or negative expected voltage from dividing by zero or
         // giving a negative gain. Example: 0.001 V with a resolution of 1 gives 0.01 / 0.001 =
         // 10. 0.5 V gives 0.02, which is raised to 0.2. 0 V gives 100000, which is cut to 100.
         expectedBncVoltage = Math.Max( 1e-7, expectedBncVoltage );
         return GainRound( 0.01 * preferedResolution / expectedBncVoltage );
      }

      public double GainMaximum
      {
         get
         {
            return 100.0;
         }
      }

      public double GainMinimum
      {
         get
         {
            return 0.2;
         }
      }

      #endregion
   }
}
