/*
 * Gives typed access to an ADC750r5 module's EEPROM. It builds two EEPromTrimdac8 blocks over the
 * specific-data array that is also passed to the EEPromModule base, and allows only layout
 * Version_0. Adc750r5Descriptions returns sixteen labels, eight per converter, with the unused
 * positions marked "not used".
 */
using System;


namespace LanvaVan.Renteria.Ats
{
   public class EEPromAdc750r5 : EEPromModule
   {
      #region Constructors
      public EEPromAdc750r5(byte[] specificData)
         : base(specificData)
      {
         // Both blocks share the caller's specificData array with the base. The second block uses
         // argument 10, eight past the first block's 2, so each block can be read or changed
         // without the other.
         _trimdac81_8  = new EEPromTrimdac8(specificData, 2);
         _trimdac89_16 = new EEPromTrimdac8(specificData,10);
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
      readonly EEPromTrimdac8 _trimdac89_16;
      public EEPromTrimdac8 Trimdacs9_16
      {
         get
         {
            return _trimdac89_16;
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
            // Any version other than Version_0 throws NotSupportedException, and base.Version is
            // not called, so the earlier value stays.
            if (value == LayoutVersion.Version_0)
            {
               base.Version = value;
            }
            else
            {
               throw new NotSupportedException(String.Format("EEPromADC750r5.set_Version: " +
                                                              "Layout version {0}, not supported",
                                                              value));
            }
         }
      }
      #endregion // Overrides
   }


   public class Adc750r5Descriptions
   {
      public static string[] TrimdacDescriptions()
      {
         // A fresh array is returned on each call. The entries run AD1 A–H and then AD2 A–H, which
         // gives 16 labels in total.
         string[] descArr = new String[] 
            {
               "[1A] AD1 Offset Gain1", 				
               "[1B] AD1 Full scale Gain1", 			
               "[1C] AD1 Offset Gain10",				
               "[1D] AD1 Full scale Gain10", 		
               "[1E] AD1 Offset Gain 100",			
               "[1F] AD1 Full scale Gain100", 		
               "[1G] AD1 not used",	 				   
               "[1H] AD1 not used",					   
               "[2A] AD2 Offset Gain1",				
               "[2B] AD2 Full scale Gain1",			
               "[2C] AD2 Offset Gain10",				
               "[2D] AD2 Full scale Gain10",			
               "[2E] AD2 Offset Gain 100",			
               "[2F] AD2 Full scale Gain100 ",		
               "[2G] AD2 not used",					   
               "[2H] AD2 not used",			
            };
         return descArr;
      }
   }
}
