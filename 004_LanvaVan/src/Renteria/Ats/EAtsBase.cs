using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Embedded ATS object: the module and local device selection and the serial/parallel access
	/// of IRWAts, each one value call on the embedded object. EAtsIsa reaches the modules over
	/// the ISA bus, EAtsDio over a DIO connector; they differ only in how the object is created.
	/// </summary>
	public abstract class EAtsBase : EmbObjectBase, IRWAts
	{
		/// <summary>
		/// Value ids of the embedded ATS object. Functions (Select..., Write..., ...) are called
		/// by setting their id; Get-ids are read.
		/// </summary>
		public enum ValueId
		{
			Ats_GetRelease = 1,
			Ats_GetSelectModule = 2,
			Ats_GetSelectLocalDevice = 3,
			Ats_SetSeek = 4,
			Ats_GetReadSerial = 5,
			Ats_SetWriteSerial = 6,
			Ats_GetReadParallel = 7,
			Ats_SetWriteParallel = 8,
			Ats_SetDeSelectModule = 9,
			Ats_SetDeSelectLocalDevice = 10,
			Ats_GetIsAvailable = 11,
			Ats_GetIsSelected = 12,
			Ats_GetSetModuleIndex = 13,
			Ats_GetSetModuleType = 14,
			Ats_GetSetLocalDeviceIndex = 15,
			Ats_SetEepromWriteEnable = 16,
			Ats_SetEepromWriteDisable = 17,
			Ats_SetBitCount = 18,
			Ats_SetWriteSerialBits = 19,
			Ats_SetWriteSerialBits1 = 20,
			Ats_SetWriteSerialBits2 = 21,
			Ats_GetReadSerialBits = 22,
			Ats_SetSelect = 23,
			Ats_SetDeselect = 24,
			Ats_GetSetMemoryType = 25,
			Ats_GetFunctionPointerGetValue = 200,
			Ats_GetFunctionPointerSetValue = 201
		}

		protected EAtsBase(FunctionCallLayer fcl)
			: base(fcl)
		{
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue((int)ValueId.Ats_GetRelease);
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue((int)ValueId.Ats_GetFunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue((int)ValueId.Ats_GetFunctionPointerSetValue).intVal; }
		}

		#region IRWAts

		public bool SelectModule()
		{
			return GetValue((int)ValueId.Ats_GetSelectModule).boolVal;
		}

		public bool SelectLocalDevice()
		{
			return GetValue((int)ValueId.Ats_GetSelectLocalDevice).boolVal;
		}

		public void Seek(UInt16 offset)
		{
			SetValue((int)ValueId.Ats_SetSeek, new EmbValue(offset));
		}

		public byte ReadSerial()
		{
			return GetValue((int)ValueId.Ats_GetReadSerial).byteVal;
		}

		/// <summary>
		/// Reads count bytes one by one from the selected memory.
		/// </summary>
		public byte[] ReadSerialBlock(int count, ATS_MEMORY_ID memtype = ATS_MEMORY_ID.MEMORY_TYPE_ID_0)
		{
			SetValue((int)ValueId.Ats_GetSetMemoryType, (int)memtype);
			byte[] result = new byte[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = ReadSerial();
			}
			return result;
		}

		public void WriteSerial(UInt32 Data)
		{
			SetValue((int)ValueId.Ats_SetWriteSerial, new EmbValue(Data));
		}

		/// <summary>
		/// Writes the bytes one by one to the selected memory; with unlockEEprom the EEPROM is
		/// write enabled for the block and write disabled after it.
		/// </summary>
		public void WriteSerialBlock(Byte[] data, ATS_MEMORY_ID memtype = ATS_MEMORY_ID.MEMORY_TYPE_ID_0, bool unlockEEprom = false)
		{
			SetValue((int)ValueId.Ats_GetSetMemoryType, (int)memtype);
			if (unlockEEprom)
			{
				EepromWriteEnable();
			}
			try
			{
				foreach (byte b in data)
				{
					WriteSerial(b);
				}
			}
			finally
			{
				if (unlockEEprom)
				{
					EepromWriteDisable();
				}
			}
		}

		public byte ReadParallel()
		{
			return GetValue((int)ValueId.Ats_GetReadParallel).byteVal;
		}

		public void WriteParallel(byte Data)
		{
			SetValue((int)ValueId.Ats_SetWriteParallel, Data);
		}

		public void DeSelectModule()
		{
			CallFunction((int)ValueId.Ats_SetDeSelectModule);
		}

		public void DeSelectLocalDevice()
		{
			CallFunction((int)ValueId.Ats_SetDeSelectLocalDevice);
		}

		public bool IsAvailable
		{
			get { return GetValue((int)ValueId.Ats_GetIsAvailable).boolVal; }
		}

		public bool IsSelected
		{
			get { return GetValue((int)ValueId.Ats_GetIsSelected).boolVal; }
		}

		public Int16 ModuleIndex
		{
			get { return (Int16)GetValue((int)ValueId.Ats_GetSetModuleIndex).intVal; }
			set { SetValue((int)ValueId.Ats_GetSetModuleIndex, (int)value); }
		}

		public ATSModuleType ModuleType
		{
			get { return (ATSModuleType)ModuleTypeAsInt; }
			set { ModuleTypeAsInt = (int)value; }
		}

		public Int32 ModuleTypeAsInt
		{
			get { return GetValue((int)ValueId.Ats_GetSetModuleType).intVal; }
			set { SetValue((int)ValueId.Ats_GetSetModuleType, value); }
		}

		public Int16 LocalDeviceIndex
		{
			get { return (Int16)GetValue((int)ValueId.Ats_GetSetLocalDeviceIndex).intVal; }
			set { SetValue((int)ValueId.Ats_GetSetLocalDeviceIndex, (int)value); }
		}

		public void EepromWriteEnable()
		{
			CallFunction((int)ValueId.Ats_SetEepromWriteEnable);
		}

		public void EepromWriteDisable()
		{
			CallFunction((int)ValueId.Ats_SetEepromWriteDisable);
		}

		public void WriteSerialBits(int Data, int BitCount)
		{
			SetValue((int)ValueId.Ats_SetBitCount, BitCount);
			SetValue((int)ValueId.Ats_SetWriteSerialBits, Data);
		}

		public void WriteSerialBits1(int lowData, int highData, int BitCount)
		{
			SetValue((int)ValueId.Ats_SetBitCount, BitCount);
			SetValue((int)ValueId.Ats_SetWriteSerialBits1, new EmbValue(lowData, highData));
		}

		public void WriteSerialBits2(int lowData, int highData, int BitCount)
		{
			SetValue((int)ValueId.Ats_SetBitCount, BitCount);
			SetValue((int)ValueId.Ats_SetWriteSerialBits2, new EmbValue(lowData, highData));
		}

		public byte ReadSerialBits()
		{
			return GetValue((int)ValueId.Ats_GetReadSerialBits).byteVal;
		}

		public void Select()
		{
			CallFunction((int)ValueId.Ats_SetSelect);
		}

		public void Deselect()
		{
			CallFunction((int)ValueId.Ats_SetDeselect);
		}

		#endregion
	}
}
