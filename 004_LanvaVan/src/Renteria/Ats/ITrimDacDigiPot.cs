using System.Collections.Generic;
using LanvaVan.Utils.Datastore;


namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// One trimdac or digipot channel reached through an ATS path.
    /// </summary>
    public interface ITrimDacDigiPot
    {
        int Index { get; set; }
        uint Value { get; set; }

        // bitmask with only bits set for which channel resolution is smaller
        // then max resolution as defined in Value.  
        // Ex: AD8842 max resolution is 16 bit, the smallest resolution is 12 bit.
        // During init a value of 4095 will be written to the Adc750r5.
        // After reading back the value must be masked with bitmask 0xFFF to see if result is correct.
        uint ValueMax { get; }

        AtsSelectionData AtsSelectionData { get; set; }
        
        IRWAts Ats { get; }

        int Release();
        /// <summary>
        /// offset and count pick the slice of source to write.
        /// </summary>
        void WriteValues(IList<byte> source, int offset, int count);
        void WriteValues(IEnumerable<byte> trimdacValues);
        /// <summary>
        /// Size of one value for this device type, used alongside WriteValues.
        /// </summary>
        int GetValueSize();
    }
}
