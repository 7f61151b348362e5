/*
 * Holds a five-term correction polynomial for the signal generator's VGA offset and moves it to
 * and from the IA's EEPROM. Each coefficient is a 4-byte float, and both directions step through
 * consecutive addresses from EEAddress in the same order, so a write followed by a read returns
 * the same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DSGVGAOffsetCorrectionPolynomial
    {
        private readonly IA _ia;

        private List<Single> _coefficients;

        public List<Single> Coefficients
        {
            get { return _coefficients; }
            set { _coefficients = value; }
        }


        public DSGVGAOffsetCorrectionPolynomial(IA ia)
        {
            _ia = ia;
            this.Coefficients = new List<Single>();
            // Capacity only reserves room: it does not limit the list to five, and the
            // Coefficients setter can replace the list with one of any length.
            this.Coefficients.Capacity = 5;
        }

        /// <summary>
        /// The five floats occupy bytes 54 to 73 (54, 58, 62, 66, 70, each 4 bytes wide).
        /// </summary>
        public int EEAddress { get { return 54; } }

        public void ReadFromEEprom()
        {


            int address = EEAddress;
            Coefficients.Clear();
            for (int i =0 ; i < 5; i++)
            {
                // Each call appends to the list. The list is cleared first, so reading a second time
                // replaces the old entries with the current five.
                Coefficients.Add(_ia.EEPROMReadFloat(address));
                address += 4;
            }


        }
        /// <summary>
        /// Only the first five entries are written; a list with fewer than five makes the indexer
        /// throw ArgumentOutOfRangeException after the earlier entries have already been written.
        /// </summary>
        public void WriteToEEprom()
        {
            int address = EEAddress;
            for (int i = 0; i < 5; i++)
            {
                _ia.EEPROMWriteFloat(address, Coefficients[i]);
                address += 4;
            }
        }

    }
}
