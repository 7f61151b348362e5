/*
 * Contract for an interface board addressed from a base address. It is initialized and
 * deinitialized, reference counted through AddRef and Release, and reads and writes bytes, words
 * and longs by address. It also reports its firmware and ID code.
 */
using System;


namespace LanvaVan.Renteria.Apk
{
    public interface IIF
    {
        void Initialize(short baseAddress);
        void DeInitialize();
        bool IsInitialized { get; }
        int AddRef();
        int Release();
        int EntryAddress { get; }
        int PointerAstTable { get; }
        int AstStatus { get; }
        ASTStatus ReadAstStatus();
        int MemoryAccessTimeOut { get; set; }
        void SetInitialTimeout();
        string Firmware { get; }
        bool CheckOnMemoryAccess { get; set; }
        short ReadIDCode();
        short IDCode { get; }
        byte PlReadByte(int address);
        byte[] PlReadBytes(int startAddress, int nrOfBytes);
        short PlReadWord(int address);
        int PlReadLong(int address);
        void PlWriteBytes(int startAddress, Byte[] dataBlock);
        void PlWriteWord(int address, Int16 data);
        bool PlGetEventValue(plEvents eventNo);
        void PlWaitForEvent(plEvents eventNo, bool valueToWaitFor);
        void PlReset();
        /// <summary>
        /// By default it polls every 250 ms for up to 15000 ms. The callback is optional.
        /// </summary>
        void WaitOnReset(long msTimeOut = 15000, int msCheckTime = 250, Action<ASTStatus, long> callback=null);
    }
}
