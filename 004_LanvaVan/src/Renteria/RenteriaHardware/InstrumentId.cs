/*
 * Describes an instrument's identity: a prefix, a casing number and a serial number, optionally
 * placed in a cabinet slot. Four static tables keyed by CabinetTypes give each cabinet's prefix,
 * case number, slot count and position characters. The UI serial uses these tables to switch
 * between the instrument's own serial and a cabinet-based one. Equality and hashing use only the
 * internal serial string. A checksum error flag replaces the serial text with a resource message.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria.RenteriaHardware
{
	public class InstrumentId 
	{
		private bool _checkSumError = false;

        /// <summary>
        /// D4 zero-pads the serial to four digits, while the casing number is written unpadded.
        /// </summary>
        private const String SerialStandardFormatNoPrefix = "{0}{1:D4}";
        private const String SerialStandardFormat = "{0}{1}{2:D4}";
        private const String SerialMultistatFormat = "{0}{1}{2:D4}#{3:D2}";

		public enum CabinetTypes
		{
			NoCabinet,
			MultiRenteriaCabinet101,
            MultiRenteriaCabinet204,
			PG204Cabinet,
			PGIMPCabinet
		}

        /// <summary>
        /// Each table gets an entry for every one of the five CabinetTypes values, so indexing with
        /// any defined value never misses.
        /// </summary>
        static InstrumentId()
        {
            _cabinetCaseNumbers = new Dictionary<CabinetTypes, int>();
			_cabinetCaseNumbers.Add(CabinetTypes.NoCabinet, 0);
			_cabinetCaseNumbers.Add(CabinetTypes.MultiRenteriaCabinet101, 8);
			_cabinetCaseNumbers.Add(CabinetTypes.MultiRenteriaCabinet204, 9);
			_cabinetCaseNumbers.Add(CabinetTypes.PG204Cabinet, 5);
            _cabinetCaseNumbers.Add(CabinetTypes.PGIMPCabinet, 6);

			_cabinetPrefixes = new Dictionary<CabinetTypes, string>();
            _cabinetPrefixes.Add(CabinetTypes.NoCabinet, "");
            _cabinetPrefixes.Add(CabinetTypes.MultiRenteriaCabinet101, "MAC");
            _cabinetPrefixes.Add(CabinetTypes.MultiRenteriaCabinet204, "MAC");
            _cabinetPrefixes.Add(CabinetTypes.PG204Cabinet, "AUT");
            _cabinetPrefixes.Add(CabinetTypes.PGIMPCabinet, "AUT");

			_cabinetNbrSlots = new Dictionary<CabinetTypes, int>();
            _cabinetNbrSlots.Add(CabinetTypes.NoCabinet, 0);
            _cabinetNbrSlots.Add(CabinetTypes.MultiRenteriaCabinet101, 12);
            _cabinetNbrSlots.Add(CabinetTypes.MultiRenteriaCabinet204, 12);
            _cabinetNbrSlots.Add(CabinetTypes.PG204Cabinet, 1);
            _cabinetNbrSlots.Add(CabinetTypes.PGIMPCabinet, 1);

            _cabinetAllPositions = new Dictionary<CabinetTypes, string>();
            _cabinetAllPositions.Add(CabinetTypes.NoCabinet, "");
            _cabinetAllPositions.Add(CabinetTypes.MultiRenteriaCabinet101, "1A2B3C4D5E6F");
            _cabinetAllPositions.Add(CabinetTypes.MultiRenteriaCabinet204, "1A2B3C4D5E6F");
            _cabinetAllPositions.Add(CabinetTypes.PG204Cabinet, "1");
            _cabinetAllPositions.Add(CabinetTypes.PGIMPCabinet, "1");
        }

        private static Dictionary<CabinetTypes, int> _cabinetCaseNumbers { get; }
        private static Dictionary<CabinetTypes, string> _cabinetPrefixes { get; }
        private static Dictionary<CabinetTypes, int> _cabinetNbrSlots { get; }
        private static Dictionary<CabinetTypes, string> _cabinetAllPositions { get; }

        /// <summary>
        /// With NoCabinet the cabinet arguments are ignored, and the NoCabinet type set by the
        /// chained constructor stays.
        /// </summary>
        public InstrumentId(int serialNumber, string prefix, int casingNumber, UInt16 cabNbr, char position, CabinetTypes cabType)
			: this(serialNumber, prefix, casingNumber)
		{
			if (cabType == CabinetTypes.NoCabinet) return;

			CabinetSerialNumber = cabNbr;
			CabinetPosition = position;
			CabinetType = cabType;
        }		

		public InstrumentId(int serialNumber, EEPromInstrument EEPromInstrument)
			: this(serialNumber, EEPromInstrument.Prefix, EEPromInstrument.CasingNumber)
		{
			// Cabinet data is copied only when the EEPROM record supports a cabinet; otherwise the
			// type stays NoCabinet.
			if (!EEPromInstrument.SupportsCabinet)
                return;

          
            CabinetSerialNumber = EEPromInstrument.CabinetNumber;
            CabinetPosition = EEPromInstrument.CabinetPostion; 
            CabinetType = EEPromInstrument.CabinetType;
             
		}

        public InstrumentId(int serialNumber, string prefix, int casingNumber)
        {
            SerialNumber = serialNumber;
            Prefix = prefix;
            CasingNumber = casingNumber;
			IsUpdateBoxSerialNumber = false;
			CabinetType = CabinetTypes.NoCabinet;
        }

        public string CabinetPrefix { get { return _cabinetPrefixes[CabinetType]; } }
		public Int32 CabinetCasingNumber { get { return _cabinetCaseNumbers[CabinetType]; } }
		public int CabinetSerialNumber { get; }
		public CabinetTypes CabinetType { get; }
		public char CabinetPosition { get; }
		/// <summary>
		/// True only for the two Multi cabinets, which have 12 slots. The PG cabinets have 1 slot
		/// and NoCabinet has 0.
		/// </summary>
		public bool IsMultiStat { get { return _cabinetNbrSlots[CabinetType] > 1; } }
		public string Prefix { get; }
		public int CasingNumber { get; }
		public int SerialNumber { get; }
		public bool IsUpdateBoxSerialNumber { get; internal set; }

        public string SerialUsedInternal
        {
            get
            {
                if (_checkSumError)
                    return Properties.Resource.ChecksumError;

                // Example: Prefix "AUT", CasingNumber 3 and SerialNumber 17 give "AUT30017".
                return String.Format(SerialStandardFormat, Prefix, CasingNumber, SerialNumber);
            }
        }

        public string SerialUsedInUINoPrefix()
        { 
                if (_checkSumError)
                     return Properties.Resource.ChecksumError;

                return String.Format(SerialStandardFormatNoPrefix, CasingNumber, SerialNumber);

        }

        public string SerialUsedInUI
        {
            get
            {
                // NoCabinet shows the instrument's own serial, and a single-slot cabinet shows
                // just the cabinet serial. A multi-slot cabinet adds the slot position after "#".
                if (CabinetType == CabinetTypes.NoCabinet)
                    return SerialUsedInternal;
                else if (!IsMultiStat)
                    return CabinetUsedInUI;
                else
                    return String.Format(SerialMultistatFormat, CabinetPrefix, CabinetCasingNumber, CabinetSerialNumber, CabinetPosition);
            }
        }

        public string CabinetUsedInUI
        {
            get
            {
                // Example: a PG204Cabinet with CabinetSerialNumber 42 gives "AUT50042".
                return String.Format(SerialStandardFormat, CabinetPrefix, CabinetCasingNumber, CabinetSerialNumber);
            }
        }


        public override string ToString()
        {
            return SerialUsedInternal;
        }

        /// <summary>
        /// Two ids are equal when their internal serial strings match; cabinet type, number and
        /// position play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            InstrumentId instrument = obj as InstrumentId;
            if (instrument == null) return false;

            return SerialUsedInternal.Equals(instrument.SerialUsedInternal);
        }

        public override int GetHashCode()
        {
            return SerialUsedInternal.GetHashCode();
        }

        internal void SetCheckSumError()
        {
            _checkSumError = true;
        }

        public int PositionToSlotNumber(char pos)
        {
            if (Char.IsLower(pos))
                pos = Char.ToUpper(pos);

            // Letters are matched case-insensitively. The result is the zero-based index in the
            // position string: "b" in a Multi cabinet gives 3, and a character not in the string
            // gives -1.
            return  _cabinetAllPositions[CabinetType].IndexOf(pos);
        }

        public String AllCabinetPositions()
        {
            return  _cabinetAllPositions[CabinetType];
        }

        public static String CabinetPrefixFromType(CabinetTypes type)
        {
            return _cabinetPrefixes[type];
        }

        public static int CabinetCaseNumberFromType(CabinetTypes type)
        {
            return _cabinetCaseNumbers[type];
        }

        public static int CabinetNumberOfSlotsFromType(CabinetTypes type)
        {
            return _cabinetNbrSlots[type];
        }

		/// <summary>
		/// A new dictionary is built on every call, so callers may change it without affecting
		/// other callers.
		/// </summary>
		public static Dictionary<Ats.Instrument, String> RenteriaPrefixes()
		{
			return new Dictionary<Ats.Instrument, string>()
			{
				{Ats.Instrument.Renteria, "AUT"},
				{Ats.Instrument.Systat, "AUT"},
				{Ats.Instrument.µRenteria_III, "µ3AUT"},
				{Ats.Instrument.µRenteria_III_FRA, "µ3AUT"},
				{Ats.Instrument.CT797, "µ3AUT"},
				{Ats.Instrument.UpdateBox, "USB"},
				{Ats.Instrument.Error, ""}
			};
		}

        /// <summary>
        /// Maps display strings to CabinetTypes values, added on top of the entries from the base
        /// dictionary.
        /// </summary>
        private class CabinetTypesConverter : EnumTypeConverter<CabinetTypes>
        {
            protected override Dictionary<string, CabinetTypes> GetDictionary()
            {
                var dict = base.GetDictionary();
                dict.Add("NoCabinet", CabinetTypes.NoCabinet);
                dict.Add("Multi Renteria Cabinet (M101)", CabinetTypes.MultiRenteriaCabinet101);
                dict.Add("Multi Renteria Cabinet (M204)", CabinetTypes.MultiRenteriaCabinet204);
                dict.Add("PGSTAT204 Cabinet", CabinetTypes.PG204Cabinet);
                dict.Add("PGSTATIMP Cabinet", CabinetTypes.PGIMPCabinet);
                return dict;
            }
        }
    }
}
