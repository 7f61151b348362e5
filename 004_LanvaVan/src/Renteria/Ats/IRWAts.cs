/*
 * Contract for accessing an ATS module. It selects the module and a local device, seeks to an
 * offset, and transfers serial bytes, blocks or bits and parallel bytes, then deselects both. It
 * exposes module and device indices and the module type. Instances are reference counted through
 * AddRef and Release.
 */
using System;


namespace LanvaVan.Renteria.Ats
{
    public interface IRWAts
    {
        bool SelectModule();
        bool SelectLocalDevice();

        void Seek(UInt16 offset);

        byte ReadSerial();
        /// <summary>
        /// Both block calls default to memory type 0. The write's unlockEEprom parameter defaults
        /// to false.
        /// </summary>
        byte[] ReadSerialBlock(int count, ATS_MEMORY_ID memtype = ATS_MEMORY_ID.MEMORY_TYPE_ID_0);
        void WriteSerial(UInt32 Data);
        void WriteSerialBlock(Byte[] data, ATS_MEMORY_ID memtype = ATS_MEMORY_ID.MEMORY_TYPE_ID_0, bool unlockEEprom = false);

        byte ReadParallel();
        void WriteParallel(byte Data);

        void DeSelectModule();

        void DeSelectLocalDevice();

        bool IsAvailable { get; }
        bool IsSelected { get; }

        Int16 ModuleIndex { get; set; }
        ATSModuleType ModuleType { get; set; }
        Int32 ModuleTypeAsInt { get; set; }

        Int16 LocalDeviceIndex{ get; set; }

        // Only required for EEprom.ReadHandle & EEprom.WriteHandle
        int Handle { get; }

        // Only required for p40 old EEProm (Instrumenttype, etc.)
        void EepromWriteEnable();
        void EepromWriteDisable();

        // Only required for c2.x TrimDac
        void WriteSerialBits(int Data, int BitCount);
        void WriteSerialBits1(int lowData, int highData, int BitCount);
        void WriteSerialBits2(int lowData, int highData, int BitCount);
        byte ReadSerialBits();

        // Only required for audiodac, functions "pony40MultiAdc750" and "FC5.cs"
        void Select();
        void Deselect();

        int Release();
        int AddRef();
    }
}
