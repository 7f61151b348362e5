/*
 * Models a 128-byte module EEPROM as a header part and a specific part. It reads and writes the
 * chip through LDD_EEProm93xx46A, with the target chosen by AtsSelectionData. Setting
 * EEPromDataArray is the single entry point for loaded data: it copies into the two arrays and
 * rebuilds EEPromHeader. Chip reads, binary files, text dumps and repair files all go through it.
 * A checksum is kept over every byte after the first two. Changes to the header or specific array
 * raise EEPromChanged, and loads raise EEPromDataArrayRead. EEPromRepairData stores two images
 * encrypted in one XML file, and InvalidCheckSumException reports a bad checksum on read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Class EEProm
    /// Handles the EEPROM-memory of a 'car'-module or instrument.
    /// </summary>
    [System.ComponentModel.Editor(typeof(Utils.ComponentModel.QuickWatchEditor),typeof(System.Drawing.Design.UITypeEditor))]
    public class EEProm
    {
       #region Constructors

       /// <summary>
       /// Create EEProm from the given header and specific data.
       /// </summary>
       /// <param name="headerBytes">The header data area.</param>
       /// <param name="specificBytes">The specific data area.</param>
       public EEProm(byte[] headerBytes, byte[] specificBytes)
       {
          // The header object is built over HeaderDataArray and subscribed so that header changes
          // are passed on as EEPromChanged. A rebuilt header must be subscribed the same way.
          HeaderDataArray = headerBytes;
          _specificBytes = specificBytes;
			 _eepromHeader = new EEPromHeader(HeaderDataArray);
			 _eepromHeader.HeaderChangedEvent += new EventHandler(_eepromHeader_HeaderChangedEvent);
       }

        /// <summary>
        /// 13 header bytes plus 115 specific bytes make the 128-byte image that the other members
        /// assume.
        /// </summary>
        public EEProm() : this(new byte[13], new byte[115])
        {
        }

        public EEProm(AtsSelectionData atsSelectionData):this()
        {
            // ReadFromEEProm and WriteToEEProm both use AtsSelectionData.Fcl. An EEProm made
            // without selection data can be loaded from files but cannot reach the chip.
            AtsSelectionData = atsSelectionData;
        }

        public EEProm(int moduleType, int moduleIndex, FunctionCallLayer fcl):
            this(new AtsSelectionData(moduleType, moduleIndex, 2, fcl)) {}

        public EEProm(ATSModuleType moduleType, int moduleIndex, FunctionCallLayer fcl) :
            this((int) moduleType, moduleIndex, fcl)
        {
        }

       #endregion // constructors


        #region properties
        /// <summary>
        /// Gets or sets array with the 13 bytes memory header
        /// </summary>
        [System.ComponentModel.Description("Header data area of EEPROM-memory.")]
        [System.ComponentModel.Category("As Byte Arrays")]
        public byte[] HeaderDataArray { get; set; } = new byte[13];

        /// <summary>
        /// Array with the bytes from the 13th to the 128th position
        /// format is specific for the target.
        /// </summary>
        private byte[] _specificBytes = new byte[115];
        /// <summary>
        /// Gets or sets array with the bytes from the 13th to the 128th position
        /// format is specific for the target.
        /// </summary>
        [System.ComponentModel.Description("Specific data area of EEPROM-memory.")]
        [System.ComponentModel.Category("As Byte Arrays")]
        public byte[] SpecificDataArray
        {
            get
            {
                return _specificBytes;
            }
            set
            {
                // Arrays compare by reference here. Assigning the same instance raises nothing,
                // while a different array with equal contents still raises EEPromChanged.
                if (!_specificBytes.Equals(value))
                {
                    _specificBytes = value;
                    OnEEPromChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets Byte-array containing all 128 bytes
        /// </summary>
        [System.ComponentModel.Description("Complete copy of EEPROM-memory as byte[].")]
        [System.ComponentModel.Category("As Byte Arrays")]
        public byte[] EEPromDataArray
        {
            // Method getter
            get
            {
                // A new concatenated copy is built on each get, so editing the returned array
                // never changes this EEProm. The default sizes give 13 + 115 = 128 bytes.
                byte[] rawData = new byte[HeaderDataArray.Length + _specificBytes.Length];
                HeaderDataArray.CopyTo(rawData, 0);
                _specificBytes.CopyTo(rawData, HeaderDataArray.Length);
                return rawData;
            }

            // Method setter
            set
            {
                // Gaps are filled only when an array is null. Existing arrays keep their lengths,
                // and the incoming data is cut to fit them.
                if (HeaderDataArray == null)
                {
                    HeaderDataArray = new byte[13];
                }
                if (_specificBytes == null)
                {
                    // When no specific array exists, its size is whatever follows the header. For
                    // example, 128 bytes in with a 13-byte header gives 115.
                    int i = value.Length - HeaderDataArray.Length;
                    if (i > 0)
                    {
                        _specificBytes = new byte[i];
                    }
                }

                // Copy the header
                Buffer.BlockCopy(value,
                                 0,
                                 HeaderDataArray,
                                 0,
                                 HeaderDataArray.Length);

                // Copy the specific part
                Buffer.BlockCopy(value,
                                 HeaderDataArray.Length,
                                 _specificBytes,
                                 0,
                                 _specificBytes.Length);

				// The old subscription is removed before replacement, so the discarded header no
				// longer forwards change events. Removal works because delegates for the same
				// target and method compare equal.
				if (_eepromHeader != null)
				{
					_eepromHeader.HeaderChangedEvent -= new EventHandler(_eepromHeader_HeaderChangedEvent);
				}
				_eepromHeader = new EEPromHeader(HeaderDataArray);
				_eepromHeader.HeaderChangedEvent += new EventHandler(_eepromHeader_HeaderChangedEvent);

			   // A load raises EEPromDataArrayRead rather than EEPromChanged, even though both
			   // arrays were overwritten in place.
			   OnEEPromDataArrayRead(new EventArgs());
         }
      }

      /// <summary>
      /// Gets the size of the HeaderArray
      /// </summary>
      public int SizeHeaderArrayRevision0
      {
         get
         {
            return 13;
         }
      }

      /// <summary>
      /// Gets the size of the SpecificDataArray
      /// </summary>
      public int SizeSpecificArrayRevision0
      {
         get
         {
            // 128 − 13 = 115, which matches the default specific array size.
            return 128 - SizeHeaderArrayRevision0;
         }
      }


        /// <summary>
        /// Gets the size of the SpecificDataArray
        /// </summary>
        private int SizeSpecificArray
        {
            get
            {
                return 115;
            }
        }


        /// <summary>
        /// Gets the size of the HeaderArray
        /// </summary>
        private int HeaderArraySize
        {
            get
            {
                return 13;
            }
        }


		private AtsSelectionData _atsSelectionData;
		/// <summary>
		/// Gets or sets the data used to select the ats-module,
		/// except for the moduleindex
		/// </summary>
		[System.ComponentModel.Description("Data used to select the ats-module & device.")]
		[System.ComponentModel.Category("SelectionData")]
		public AtsSelectionData AtsSelectionData
		{
			get
			{
				return _atsSelectionData;
			}
			set
			{
				_atsSelectionData = value;
			}
		}

		EEPromHeader _eepromHeader;
		/// <summary>
		/// Gets the information header
		/// </summary>
		[System.ComponentModel.Description("Generic information header.")]
		[System.ComponentModel.Category("Information header")]
		public EEPromHeader InformationHeader
		{
			get
			{
				return _eepromHeader;
			}
		}
      #endregion // Properties

		#region events

		private void _eepromHeader_HeaderChangedEvent(object sender, EventArgs e)
		{
		   OnEEPromChanged(e);
		}

		public event EventHandler EEPromDataArrayRead;
		protected void OnEEPromDataArrayRead(EventArgs e)
		{
			if (EEPromDataArrayRead != null)
			{
				EEPromDataArrayRead(this, e);
			}
		}

		public event EventHandler EEPromChanged;
		protected void OnEEPromChanged(EventArgs e)
		{
			if (EEPromChanged != null)
			{
				EEPromChanged(this,e);
			}
		}
		#endregion
      /// <summary>
      /// Read the 128 bytes from the eepromchip
      /// </summary>
      public virtual void ReadFromEEProm(bool throwChecksumException = true)
      {
          // The driver is closed in finally even if Open or Read throws. The read bytes go through
          // the EEPromDataArray setter, which rebuilds the header and raises EEPromDataArrayRead
          // once.
          LDD_EEProm93xx46A eePromLdd = new LDD_EEProm93xx46A(AtsSelectionData.Fcl);
         try
         {
            eePromLdd.Open(AtsSelectionData);
            IList<byte> arr;
            eePromLdd.Read(out arr);
            EEPromDataArray = arr.ToArray();
         }
         finally
         {
            eePromLdd.Close();
         }
         // The checksum is checked only after the data has been loaded. On a mismatch the new
         // bytes stay in place and the exception is thrown before the second EEPromDataArrayRead
         // below.
         if (throwChecksumException)
         {
            if (!IsChecksumOk())
            {
               throw new InvalidCheckSumException("Invalid checksum");
            }
         }
         // On success, subscribers receive EEPromDataArrayRead twice: once from the setter above
         // and once here.
         OnEEPromDataArrayRead(new EventArgs());
      }

      private bool IsChecksumOk(UInt16 checkSum)
      {
         // Compares the given value with the checksum stored in the current header object.
         UInt16 myChecksum = _eepromHeader.CheckSum;
         if (checkSum == myChecksum)
         {
            return true;
         }
         return false;
      }

      public bool IsChecksumOk()
      {
         return IsChecksumOk(this.CalculateChecksum());
      }

      /// <summary>
      /// Calculate the checksum on the EepromArray
      /// starting with the byte after the checksum itself
      /// and using al the other bytes including the revision
      /// which is actually part of the checksum field but
      /// is not a part of the checksum calculation.
      /// </summary>
      /// <returns>The calculated checksum</returns>
      public UInt16 CalculateChecksum()
      {
         return CalculateChecksum(EEPromDataArray);
      }

      public static UInt16 CalculateChecksum(byte[] eeprom)
      {
         UInt32 tmpChecksum = 0;
         // Bytes 0 and 1 are skipped, so storing a checksum there does not change the result. For
         // example, an image whose bytes from index 2 are 1, 2, 3 and then zeros gives 6.
         for (int i = 2; i < eeprom.Length; i++)
         {
            tmpChecksum += eeprom[i];
         }
         // The sum is kept in 32 bits and only its low 16 bits are returned. A full 128-byte image
         // reaches at most 126 × 255 = 32130, so the mask only matters for images past 257 summed
         // bytes.
         return Convert.ToUInt16(tmpChecksum & 0xffff);
      }



      /// <summary>
      /// Write the 128 bytes to the eepromchip
      /// </summary>
      public void WriteToEEProm()
      {
         WriteToEEProm(true);
      }
      /// <summary>
      /// Write the 128 bytes to the eepromchip
      /// </summary>
      public virtual void WriteToEEProm(bool calculateAndWriteChecksum)
      {
         LDD_EEProm93xx46A eePromLdd = null;
         try
         {
            int checksum = 0;
            if (calculateAndWriteChecksum)
            {
               // The checksum excludes bytes 0 and 1, so computing it before SetCheckSum gives the
               // same value as computing it after.
               checksum = CalculateChecksum();
               InformationHeader.SetCheckSum(checksum);
            }
            // The image is taken after the checksum is placed in the header, and before the driver
            // is opened.
            byte[] eepromDataArray = EEPromDataArray;

            // The driver is created inside try, and the null check in finally covers a constructor
            // that throws before the driver exists.
            eePromLdd = new LDD_EEProm93xx46A(AtsSelectionData.Fcl);
            eePromLdd.Open(AtsSelectionData);

            eePromLdd.Write(eepromDataArray);
         }
         finally
         {
            if (eePromLdd != null)
            {
               eePromLdd.Close();
            }
         }
      }

      /// <summary>
      /// Gets the instrument number from the eeprom.
      /// </summary>
      public string GetPTSSubFolder()
      {
         string res;
         // Module type 0 is treated as an instrument. Its folder comes from an instrument id built
         // from the header serial number, and other module types let the header build the folder
         // name.
         if (InformationHeader.ModuleType == 0)
         {
            EEPromInstrument ins = EEPromInstrument.CreateEEPromInstrument(this);
            res = ins.CreateInstrumentId(InformationHeader.SerialNumber).SerialUsedInUINoPrefix();
         }
         else
         {
            res = InformationHeader.GetPTSSubFolder();
         }
         return res;
      }

      #region Save / load

		public void Save(string fileName)
		{
			Save(fileName, this);
		}

		public static void Save(string fileName, EEProm eeprom)
		{
			FileStream str = null;
			try
			{
				// FileMode.Create truncates an existing file, so the file ends up holding exactly
				// the raw image bytes.
				str = new FileStream(fileName, FileMode.Create);
				Save(str, eeprom);
			}
			finally
			{
				if (str != null)
				{
					str.Close();
				}
			}
		}

		public static void Save(Stream stream, EEProm eeprom)
		{
			stream.Write(eeprom.EEPromDataArray,0, eeprom.EEPromDataArray.Length);
		}

		public void Load(string fileName)
		{
			FileStream str = null;
			try
			{
				str = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				Load(str);
			}
			finally
			{
				if (str != null)
				{
					str.Close();
				}
			}
		}

		public void Load(Stream stream)
		{
			// Stream.Length is used, so the stream must be seekable. The buffer is sized to the
			// whole length while reading starts at the current position, and the bytes then go
			// through the EEPromDataArray setter.
			byte[] bytes = new byte[stream.Length];
			stream.Read(bytes,0,Convert.ToInt32(stream.Length));
			EEPromDataArray = bytes;
		}
		#endregion // Save / load

      #region Save / load as text

      public void SaveAsText(string fileName)
      {
         SaveAsText(fileName, this);
      }

      public void SaveAsText(Stream stream)
      {
         SaveAsText(stream, this);
      }

      public static void SaveAsText(string fileName, EEProm eeprom)
      {
         FileStream str = null;
         try
         {
            str = new FileStream(fileName, FileMode.Create);
            SaveAsText(str, eeprom);
         }
         finally
         {
            if (str != null)
            {
               str.Close();
            }
         }
      }


      public static void SaveAsText(Stream stream, EEProm eeprom)
      {
         // The writer is flushed but never disposed, so the stream stays open for the caller to
         // close.
         StreamWriter p = new StreamWriter(stream, System.Text.Encoding.UTF8);
         p.WriteLine("Hardcopy of EEPROM image {0}", DateTime.Now);
         p.WriteLine("-----------------------------------------------------------");
         p.WriteLine("Generic Header\t:");
         p.WriteLine("VendorID \t: {0}", eeprom.InformationHeader.VendorID);
         p.WriteLine("ModuleType \t: {0}", eeprom.InformationHeader.ModuleType);
         if (eeprom.InformationHeader.ModuleType == 0)
         {
            EEPromInstrument instr = EEPromInstrument.CreateEEPromInstrument(eeprom.SpecificDataArray);
            p.WriteLine("Instrument \t: {0}", instr.Instrument);
         }
         // Year and week are joined with the week padded to two digits. For example, year 19 and
         // week 5 print as "1905".
         p.WriteLine("Batchnumber \t: {0}"
                     , String.Format("{0}{1:00}", eeprom.InformationHeader.BatchYear, eeprom.InformationHeader.BatchWeek));
         p.WriteLine("Revisionnumber \t: {0}", eeprom.InformationHeader.Version);
         p.WriteLine("Serienumber \t: {0}", eeprom.InformationHeader.SerialNumber);
         p.WriteLine("HeaderRevision \t: {0}", eeprom.InformationHeader.HeaderRevision);
         p.WriteLine("MemoryType \t: {0}", eeprom.InformationHeader.MemoryType);
         p.WriteLine();

         p.WriteLine();
         // FromTextStreamToByteArray searches for this exact line, so the marker must stay the
         // last header line before the dump.
         p.WriteLine(RAWDATA_START);
         DataDump(p, eeprom.EEPromDataArray);
         p.WriteLine();
         p.Flush();
      }

      const string RAWDATA_START = "Data dump entire EEProm:";



      private static void DataDump(StreamWriter p, byte[] bytes)
      {
         // Values are written in decimal, right-aligned to three characters and each followed by a
         // space. A break comes before every eighth byte, so 128 bytes fill 16 lines.
         for (int i = 0; i < bytes.Length; i++)
         {
            if (i > 0 && i % 8 == 0)
            {
               p.WriteLine();
            }
            p.Write("{0} ", bytes[i].ToString().PadLeft(3,' '));
         }
      }

      public void LoadFromTextFile(string fileName)
      {
         FileStream stream = null;
         try
         {
            stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            LoadFromTextStream(stream);
         }
         finally
         {
            if (stream != null)
            {
               stream.Close();
            }
            stream = null;
         }
      }

      public void LoadFromTextStream(Stream stream)
      {
         EEPromDataArray = FromTextStreamToByteArray(stream);
      }

      private byte[] FromTextStreamToByteArray(Stream stream)
      {
         StreamReader r = new StreamReader(stream);
         string line = "";
         // Lines are skipped until one equals the marker exactly. Any leading or trailing spaces
         // prevent a match, and reaching end of stream throws.
         while (line != RAWDATA_START)
         {
            line = r.ReadLine();
            if (line == null)
            {
               throw new Exception(String.Format("Invalid file!\nCould not find the section \"{0}\"", RAWDATA_START));
            }
         }
         string lineOfBytes = r.ReadToEnd();
         StringCollection splittedStrings = new StringCollection();
         // Splitting on space, CR and LF leaves empty tokens between separators, and the loop
         // below removes them.
         splittedStrings.AddRange(lineOfBytes.Split(new char[] {' ', '\r', '\n'}));
         while (splittedStrings.IndexOf("") > -1)
         {
            splittedStrings.Remove("");
         }
         byte[] byteArray = new byte[splittedStrings.Count];
         int i = 0;
         foreach (string s in splittedStrings)
         {
            // Each token is read as a decimal byte. Text that is not a number throws
            // FormatException, and a value above 255 throws OverflowException. The array length
            // equals the number of tokens.
            byteArray.SetValue(Convert.ToByte(s), i++);
         }
         return byteArray;
      }

      #endregion

      #region Checksum swap redo

      public void SwapChecksum()
      {
         SwapChecksum(HeaderDataArray);
      }

      /// <summary>
      /// Swaps the first two bytes in place. Applied to HeaderDataArray, this reverses the byte
      /// order of the stored checksum field.
      /// </summary>
      public static void SwapChecksum(byte[] bytes)
      {
         byte first = bytes[0];
         byte second = bytes[1];

         bytes[0] = second;
         bytes[1] = first;
      }

      public bool IsChecksumSwapped()
      {
         // If the checksum matches normally, the answer is false. Otherwise the computed value is
         // byte-swapped and compared again. For example, computed 0x1234 with stored 0x3412
         // returns true, and when neither order matches the result is false.
         ushort checksum = CalculateChecksum();
         if (IsChecksumOk(checksum))
         {
            return false;
         }

         // GetBytes and ToUInt16 use the same machine byte order, so exchanging the two bytes
         // always gives the byte-reversed 16-bit value.
         byte[] bytes = BitConverter.GetBytes(checksum);
         SwapChecksum(bytes);
         checksum = BitConverter.ToUInt16(bytes, 0);
         if (IsChecksumOk(checksum))
         {
            return true;
         }
         return false;
      }

      #endregion
	}

   public class EEPromRepairData
   {
      /// <summary>
      /// These strings use the file-dialog filter form of description, a bar, then the pattern.
      /// </summary>
      public static string MemoryFileFilter = "Memory file (*.mem)|*.mem";
      public static string MemoryRepairFileFilter = "Memory repair file (*.repair.mem)|*.repair.mem";
      public static string MemoryRepairFileExtension = "repair.mem";


      #region Save / load

      public static void Save(string fileName, EEProm eeprom1, EEProm eeprom2)
      {
         Save(fileName, eeprom1.EEPromDataArray, eeprom2.EEPromDataArray);
      }

      private static void Save(string fileName, byte[] arr1, byte[] arr2)
      {
         List<byte[]> arr1Encrypted = new List<byte[]>();
         // Each image is encrypted separately and stored in list order. Load relies on index 0
         // being the first EEProm and index 1 the second.
         arr1Encrypted.Add(Utils.Security.Cryptography.Encrypt(arr1));
         arr1Encrypted.Add(Utils.Security.Cryptography.Encrypt(arr2));

         XmlSerialize.Save(fileName, arr1Encrypted);
      }


      public static void Load(string fileName, out EEProm eeprom1, out EEProm eeprom2)
      {
         // New EEProm objects have the default 13 + 115 sizes, so each decrypted array must hold
         // at least 128 bytes for the setter's copies to succeed.
         eeprom1 = new EEProm();
         eeprom2 = new EEProm();
         byte[] arr1;
         byte[] arr2;
         Load(fileName, out arr1, out arr2);
         eeprom1.EEPromDataArray = arr1;
         eeprom2.EEPromDataArray = arr2;
      }

      private static void Load(string fileName, out byte[] arr1, out byte[] arr2)
      {
         List<byte[]> arr1Encrypted = XmlSerialize.Load<List<byte[]>>(fileName);
         arr1 = Utils.Security.Cryptography.Decrypt(arr1Encrypted[0]);
         arr2 = Utils.Security.Cryptography.Decrypt(arr1Encrypted[1]);
      }
      #endregion // Save / load
   }



   [Serializable]
   public class InvalidCheckSumException : ApkException
   {
      /// <summary>
      /// Defaults to true. Only the two-argument constructor can set it to false, and
      /// ReadFromEEProm uses the one-argument form.
      /// </summary>
      public bool Error = true;

      public InvalidCheckSumException(string msg, bool error) : base(msg)
      {
         Error = error;
      }

      public InvalidCheckSumException(string msg) : base(msg)
      {
      }
   }
}
