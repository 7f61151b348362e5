/*
 * Base for local block-device drivers that move byte blocks through a buffer parameter. Each Read
 * or Write creates a buffer of the requested length, passes it to the device driver call and
 * releases it afterwards. Concrete drivers supply MaxBufferSize, and a static factory picks one
 * per local device selection. CalculateChecksum computes a 16-bit sum over a block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria.Ats
{
	public abstract class LDD_BlockDevice : LocalDeviceDriver<IList<byte>>
	{
		public LDD_BlockDevice(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
			: base(fcl)
		{ }

		private static LDD_BlockDevice CreateLocalBlockDevice(ATSLocalDeviceSelect localDevice, 
			LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
		{
			// Device selections without a driver here throw ApkExceptionParameterNotInDictionary.
			switch (localDevice)
			{
				case ATSLocalDeviceSelect.EEProm_InstrumentAdc750r5:
					return new LDD_EEProm93xx46A(fcl);

				case ATSLocalDeviceSelect.ParameterMemory_ECI10M_E:
					return new LDD_Eeprom25xx640(fcl);

				default:
					throw new ApkExceptionParameterNotInDictionary(string.Format("No blockdevice found for {0}", localDevice));

			}
		}
		private static LDD_BlockDevice CreateLocalBlockDevice(AtsSelectionData path)
		{
			return CreateLocalBlockDevice(path.LocalDeviceSelect, path.Fcl);
		}

		protected abstract int MaxBufferSize { get; }

		public override int Read(out IList<byte> buffer, int length = -1, int offset = 0)
		{
			// A length of -1 asks for a full MaxBufferSize block, and any length outside 1 to
			// MaxBufferSize throws.
			if (length == -1)
			{
				length = MaxBufferSize;
			}

			if (length <= 0 || length > MaxBufferSize)
			{
				throw new ApkException("Illegal length");
			}

			CreateBuffer(length);

			// The driver returns how many bytes it actually read, and only that many are copied
			// out.
			length = ELocalDeviceDriver.Read(length, BufferParameter);

			buffer = new List<byte>(BufferParameter.ValueAsByteArray.Take(length));

			DestroyBuffer();

			return length;
		}

		public override int Write(IList<byte> buffer, int length = -1, int offset = 0)
		{
			if (length == -1)
			{
				length = MaxBufferSize;
			}

			if (length <= 0 || length > MaxBufferSize)
			{
				throw new ApkException("Illegal length");
			}

			CreateBuffer(length);

			BufferParameter.Value = buffer.ToArray();

			length = ELocalDeviceDriver.Write(length, BufferParameter);

			DestroyBuffer();

			return length;
		}

		#region HByteBufferParameter
		protected HByteBufferParameter BufferParameter { get; private set; }

		protected void CreateBuffer(int length = -1)
		{
			if (length == -1)
			{
				length = MaxBufferSize;
			}
			BufferParameter = new HByteBufferParameter(length, false);
		}

		/// <summary>
		/// BufferParameter must have been set by CreateBuffer, since it is dereferenced here.
		/// </summary>
		protected void DestroyBuffer()
		{
			if (BufferParameter.IsConnected)
			{
				BufferParameter.ReleaseConnection();
			}

			BufferParameter = null;
		}
		#endregion

		#region Helpers
		public static UInt16 CalculateChecksum(Byte[] data)
		{
			UInt32 sum = 0;
			// Bytes from index 2 onward are summed. The sum reaches count × 0xFF only when every
			// summed byte is 0xFF. A two-byte array also gives 0xFFFF, since both sides are 0.
			for (int i = 2; i < data.Length; i++)
			{
				sum += data[i];
			}

			// Check if the checksum is erased (FFFF) and return it as it is (using FFFF) 
			if (sum == (data.Length - 2) * 0xFF) { return 0xFFFF; }

			// Otherwise only the low 16 bits are kept; for example, bytes 1, 2, 3 after the first
			// two give 6.
			return Convert.ToUInt16(sum & 0xFFFF);
		}
		#endregion

	}
}
