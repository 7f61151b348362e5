/*
 * Gives typed access to an ADC10M module's EEPROM: the module-specific bytes go to the
 * EEPromModule base, and one EEPromTrimdac8 is built over the same array. The layout version can
 * only be set to Version_0. Adc10MDescriptions supplies eight display labels for the trim DACs.
 */
using System;


namespace LanvaVan.Renteria.Ats
{
   public class EEPromAdc10M : EEPromModule
   {
      #region Constructors
      public EEPromAdc10M(byte[] specificData)
         : base(specificData)
      {
         // Built over the same specificData array that the base receives, with the argument 2, so
         // base and trimdac work on one buffer rather than separate copies.
         _trimdac81_8    = new EEPromTrimdac8(specificData, 2);
         
      }
      #endregion // Constructors

      readonly EEPromTrimdac8 _trimdac81_8;
      public EEPromTrimdac8 Trimdacs1_8
      {
         get
         {
            return _trimdac81_8;
         }
      }
      

      #region Overrides

      public override LayoutVersion Version
      {
         get
         {
            return base.Version;
         }

         set
         {
            // Only Version_0 is accepted. Any other value throws before base.Version is assigned,
            // so the stored version is left unchanged.
            if (value == LayoutVersion.Version_0)
            {
               base.Version = value;
            }
            else
            {
               throw new NotSupportedException(String.Format("EEPromADC10M.set_Version: " +
                                                              "Layout version {0}, not supported",
                                                              value));
            }
         }
      }
      #endregion // Overrides
   }

   public class Adc10MDescriptions
   {
      public Adc10MDescriptions()
      {
      }

      public static string[] TrimdacDescriptions()
      {
         // A new array is built on each call, so a caller may change its copy without affecting
         // later callers.
         string[] descArr = new String[] 
            {
               "[A] AD1 High range positive",
               "[B] AD1 High range negative",
               "[C] AD1 Low range positive",
               "[D] AD1 Low range negative",
               "[E] AD2 High range positive",
               "[F] AD2 High range negative",
               "[G] AD2 Low range positive",
               "[H] AD2 Low range negative"
            };
         return descArr;
      }
   }
}
