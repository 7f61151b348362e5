/*
 * Holds an 8192-byte image of a 25XX640 EEPROM whose first two bytes are a checksum, and moves it
 * between the device, a text dump and memory. Device access uses a fresh driver object opened from
 * the stored selection data and closed in finally. A text dump carries a header, then a marker
 * line, then every byte as a decimal number. Reading from either source can compare the stored
 * checksum with one computed over the image and throw InvalidCheckSumException on a mismatch.
 * Writing can refresh the checksum first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.Renteria.Ats
{
	public class EEProm25XX640
	{
		private const int _eepromSize = 8192;
		private const string RAWDATA_START = "Data dump entire EEProm:";
		private const int _checkSumOffset = 0;
		
		private readonly AtsSelectionData   _selectionData;


		public byte[] EEpromContent { get; set; } = new byte[_eepromSize];

		[Description("Checksum of complete EEPROM-memory.")]
		[Category("Header")]
		public UInt16 CheckSum
		{
			// BitConverter uses the machine's byte order, so on little-endian hosts byte 0 holds
			// the low half.
			get { return BitConverter.ToUInt16(EEpromContent, _checkSumOffset); }
			private set 
			{
				byte[] a = BitConverter.GetBytes(value);
				EEpromContent[0] = a[0];
				EEpromContent[1] = a[1];
			}
		}
		

		public EEProm25XX640(AtsSelectionData atsSelectionData)
		{
			_selectionData = atsSelectionData;
		}

		public void ReadFromtextFile(string path, bool throwChecksumException)
		{
			FileStream fs = null;
			try
			{
				fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				LoadFromTextStream(fs);
			}
			finally
			{
				if (fs != null) fs.Close();
				fs = null;
			}
			if (throwChecksumException)
			{
				// Checked only after the file is closed; a failing check leaves the loaded content
				// in place.
				if (CheckSum != LDD_BlockDevice.CalculateChecksum(EEpromContent))
				{
					throw new InvalidCheckSumException("Invalid checksum");
				}
			}
		}

		public void ReadFromEEProm(bool throwChecksumException = true)
		{
			LDD_Eeprom25xx640 eeprom = new LDD_Eeprom25xx640(_selectionData.Fcl);
			try
			{
				eeprom.Open(_selectionData);
				IList<byte> data;
				eeprom.Read(out data, -1, 0);
				EEpromContent = data.ToArray();
			}
			finally
			{
				eeprom.Close();
			}
			if (throwChecksumException)
			{
				if (CheckSum != LDD_BlockDevice.CalculateChecksum(this.EEpromContent))
				{
					throw new InvalidCheckSumException("Invalid checksum");
				}
			}
		}

		public virtual void WriteToEEProm(bool calculateAndWriteChecksum)
		{
			if (calculateAndWriteChecksum)
				CheckSum = LDD_BlockDevice.CalculateChecksum(EEpromContent);
			LDD_Eeprom25xx640 eeprom = new LDD_Eeprom25xx640(_selectionData.Fcl);
			try
			{
				eeprom.Open(_selectionData);
				eeprom.Write(this.EEpromContent, -1, 0);
			}
			finally
			{
				eeprom.Close();
			}
		}

		public void SaveAsText(FileStream fs, string ID, int length, int layoutVersion,
							   int calibrationVersion, string calibrationDate)
		{
			StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
			sw.WriteLine("Hardcopy of Parametermemory image ID:{0} date:{1}", ID, DateTime.Now);
			sw.WriteLine("-----------------------------------------------------------");
			sw.WriteLine();
			sw.WriteLine("{0}{1}", "Data length        :", length);
			// Versions are stored in tenths, so 12 is written as 1.2.
			sw.WriteLine("{0}{1}.{2}", "Layout version     :", layoutVersion / 10, layoutVersion % 10);
			sw.WriteLine("{0}{1}.{2}", "Calibration version:", calibrationVersion / 10, calibrationVersion % 10);
			sw.WriteLine("{0}{1}", "Calibration date   :", calibrationDate);
			sw.WriteLine();
			sw.WriteLine();
			sw.WriteLine(RAWDATA_START);
			for (int row = 0; row < EEpromContent.Length; row++)
			{
				// Writes 32 values per line, each padded to width 3.
				if (row > 0 && row % 32 == 0) sw.WriteLine();
				sw.Write("{0} ", EEpromContent[row].ToString().PadLeft(3, ' '));
			}
			sw.WriteLine();
			// The writer is flushed but not disposed, which leaves the caller's stream open.
			sw.Flush();
		}

		public void LoadFromTextStream(Stream stream)
		{
			EEpromContent = FromTextStreamToByteArray(stream);
		}

		private byte[] FromTextStreamToByteArray(Stream stream)
		{
			StreamReader sr = new StreamReader(stream);
			string line = "";
			// The marker line must match exactly, with no surrounding spaces. Reaching the end of
			// the stream first throws.
			while (line != RAWDATA_START)
			{
				line = sr.ReadLine();
				if (line == null)
				{
					throw new Exception(string.Format("Invalid file!\nCould not find the section \"{0}\"",
														RAWDATA_START));
				}
			}
			string restOfFile = sr.ReadToEnd();
			StringCollection dataList = new StringCollection();
			dataList.AddRange(restOfFile.Split(new char[] { ' ', '\r', '\n' }));
			while (dataList.IndexOf("") > -1)
			{
				dataList.Remove("");
			}
			// The image length is the number of tokens, not a fixed 8192. A token outside 0 to 255
			// makes Convert.ToByte throw.
			byte[] theData = new byte[dataList.Count];
			int counter = 0;
			foreach (string element in dataList)
			{
				theData.SetValue(Convert.ToByte(element), counter++);
			}
			return theData;
		}
	
	}
}
