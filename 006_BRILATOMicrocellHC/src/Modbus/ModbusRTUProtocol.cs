/*
 * Sends Modbus RTU read-registers and write-multiple-registers requests through an ICommDevice and
 * decodes the reply one byte at a time. ReadRegisters and WriteRegisters check their arguments and
 * build a request with ModbusRTUMessage. Each then writes the request and runs the matching
 * receive state machine while holding one lock, so a request and its reply are never interleaved
 * with another caller's. A state machine keeps polling the device until it has a complete frame,
 * finds a mismatch, sees a disconnect or passes Timeout, and returns a ModbusResult for each of
 * these cases. Exception codes from error replies are kept in shared state, exposed as ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace BRILATO.MicrocellHC.Modbus
{
    /// <summary>
    /// Implementation of a Modbus RTU comms controller
    /// </summary>
    public class ModbusRTUProtocol
    {
        /// <summary>
        /// States for the Modbus reading receive state-machine
        /// </summary>
        enum ReadState
        {
            /// <summary>
            /// Each state is named after the last byte accepted, and its comment describes the byte
            /// awaited next. A normal reply is SID, 0x03, a byte count, two bytes per register
            /// (high byte first), then the CRC low and high bytes.
            /// </summary>
            Initial,    // Wait for target response
            SID,        // Wait for correct response command
            CMD,        // Read Byte Count
            NBYTES,     // First byte of 2
            REGHB,      // Second byte of 2
            DATADONE,   // Checking CRC - LSB
            CRCLB,      // Checking CRC - MSB

            // Error Receive States
            ERROR_SID,  // Read error code
            /// <summary>
            /// An error reply is SID, 0x83, one exception-code byte and the two CRC bytes, five
            /// bytes in all.
            /// </summary>
            ERROR_CODE, // Checking CRC first byte
            ERROR_CRC_HB, // Checking CRC second byte
        };

        /// <summary>
        /// States for the Modbus write receive state-machine
        /// </summary>
        enum WriteState
        {
            /// <summary>
            /// Uses the same naming as ReadState. A normal write reply echoes SID, 0x10, the start
            /// address high and low, the register count high and low, then the CRC low and high
            /// bytes, eight bytes in all.
            /// </summary>
            Initial,    // Wait for target response
            SID,        // Wait for correct response command
            CMD,        // Read high byte of address
            ADDIHB,     // Read low byte of address
            ADDILB,     // Read high byte of number of registers
            NREGHB,     // Read Low byte of number of registers
            NREGLB,     // Checking CRC - LSB
            CRCLB,      // Checking CRC - MSB

            // Error Receive States
            ERROR_SID,  // Read error code
            ERROR_CODE, // Checking CRC first byte
            ERROR_CRC_HB, // Checking CRC second byte   
        }

        /// <summary>
        /// Held across each request's write and the whole reply wait, and also by SetDevice, so the
        /// device cannot be swapped in the middle of an exchange.
        /// </summary>
        private readonly object communicationLock;  // Lock for serialized communication calls
        private ICommDevice device;
        /// <summary>
        /// Set from the exception-code byte of an error reply and otherwise assigned only in the
        /// constructor. After a later successful call it still holds the last code received.
        /// </summary>
        private byte errorCode;

        public ModbusRTUProtocol(ICommDevice device)
        {
            communicationLock = new object();
            this.device = device ?? throw new ArgumentNullException(nameof(device));
            // Default reply window of 250 ms, timed from the start of a receive state machine
            // rather than from the write.
            this.Timeout = TimeSpan.FromMilliseconds(250);
            // Default slave address 1. Each request is built with the current SID, and the first
            // byte of the reply must match the message's SID.
            this.SID = 1;
            errorCode = 0;
        }

        public byte SID
        {
            get;
            set;
        }

        public TimeSpan Timeout
        {
            get;
            set;
        }

        /// <summary>
        /// Read this after a call returns ErrorResponse or ErrorResponseCRCWrong to get the slave's
        /// exception code.
        /// </summary>
        public byte ErrorCode => errorCode;

        public void SetDevice(ICommDevice device)
        {
            if (this.device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            // Taking the lock makes the swap wait until any request in progress has its reply or
            // has timed out.
            lock (communicationLock)
            {
                this.device = device;
            }
        }

        /// <summary>
        /// Sends a read register(s) command to the device at the specified address
        /// </summary>
        /// <param name="address">Address > 0 and Address + Count <= 65535</param>
        /// <param name="count">Count > 0 and Count less than 126</param>
        public ModbusRTUResponse ReadRegisters(UInt16 address, UInt16 count)
        {
            // Count must be 1 to 125, because 0x7E (126) is rejected. For the address, with count
            // 10, address 65524 passes and 65525 is rejected, since 65525 >= 65535 - 10.
            if (count == 0 || count >= 0x7E || address >= UInt16.MaxValue - count)       // 125d max as per Modbus Spec.
            {
                throw new ArgumentException("count is out of range");
            }

            // The same message object is later consulted for the expected SID and register count.
            ModbusRTUMessage message = ModbusRTUMessage.BuildReadMessage(this.SID, address, count);
            byte[] dataToSend = message.GetMessageData();
            // The read state machine fills this list in place as register byte pairs arrive.
            List<UInt16> returnRegisters = new List<ushort>();

            ModbusResult result;
            try
            {
                // The write and the entire reply wait happen under one lock, so a second caller
                // cannot send until this reply is complete or abandoned.
                lock(communicationLock) // would be per device but there is likely only 1...
                {
                    device.Write(dataToSend, 0, dataToSend.Length);
                    result = ReadReceiveStateMachine(returnRegisters, message);
                }
            }
            catch (MicrocellHCException)
            {
                // MicrocellHCException passes through unchanged. Any other exception from the
                // exchange, including the InvalidOperationException from a state machine, is
                // wrapped, so it reaches callers as MicrocellHCException.
                throw;
            }
            catch (Exception e)
            {
                throw new MicrocellHCException("Exception during device communication", e);
            }

            if (result == ModbusResult.OK)
            {
                return new ModbusRTUResponse(result, ModbusCommand.ReadRegisters, returnRegisters);
            }
            else
            {
                // Registers decoded before a failure (for example, a CRC mismatch) are discarded,
                // so ReceivedData is empty unless the result is OK.
                return new ModbusRTUResponse(result, ModbusCommand.ReadRegisters, new List<ushort>());
            }
        }

        public ModbusRTUResponse WriteRegisters(UInt16 address, params UInt16[] registerData)
        {
            if (registerData == null)
            {
                throw new ArgumentNullException(nameof(registerData));
            }

            // At most 125 registers are allowed, and address plus length may reach 65535. For
            // example, 10 registers at address 65525 pass, because 65525 is not greater than
            // 65525.
            if (registerData.Length >= 0x7E || address > UInt16.MaxValue - registerData.Length)
            {
                throw new ArgumentException("number of registers is out of range for register count");
            }

            ModbusRTUMessage message = ModbusRTUMessage.BuildWriteMessage(this.SID, address, registerData);
            byte[] dataToSend = message.GetMessageData();

            ModbusResult result;
            try
            {
                lock(communicationLock)
                {
                    device.Write(dataToSend, 0, dataToSend.Length);
                    result = WriteReceiveStateMachine(message);
                }
            }
            catch (MicrocellHCException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new MicrocellHCException("Exception during device communication", e);
            }

            // A write reply carries no register values, so every write response gets an empty
            // list.
            return new ModbusRTUResponse(result, ModbusCommand.WriteRegisters, new List<ushort>());
        }

        ModbusResult ReadReceiveStateMachine(IList<UInt16> registers, ModbusRTUMessage message)
        {
            // Timing starts here, so Timeout covers only reply reception. The elapsed check runs
            // between Read calls, not during one.
            Stopwatch timer = Stopwatch.StartNew();

            // The function code 0x03 that a successful read reply echoes.
            const byte SIDResponse = 3; // per Eurotherm spec
            int receivedRegisterCount = 0;
            UInt16 expectedRegisterCount = message.RegisterCount;
            UInt16 hbData = 0;
            // For example, 3 registers give 6, which must equal the reply's byte-count byte.
            int expectedDataBytes = expectedRegisterCount * 2;

            // Read state machine variables
            ReadState readState = ReadState.Initial;

            // Receive buffers
            byte[] receivedData = new byte[512];
            // Holds every received byte in order so the CRC can be recomputed over the frame. A
            // capacity of 2n+5 fits a normal reply exactly, for example 11 bytes for 3 registers.
            List<byte> responseBuffer = new List<byte>(expectedDataBytes + 5);     // address + cmd + nbytes + nbytes[] + crc[2]

            while (true)
            {
                if (timer.Elapsed > this.Timeout)
                {
                    return ModbusResult.Timeout;
                }

                // Checked on every pass, so a lost connection ends the wait with Disconnect
                // without waiting for the timeout.
                if (!this.device.IsConnected())
                {
                    return ModbusResult.Disconnect;
                }

                // Reads whatever is available into a 512-byte scratch buffer. A zero count just
                // goes round the loop again until the timeout or disconnect check ends it.
                int bytesRead = this.device.Read(receivedData, 0, receivedData.Length);
                // Bytes are fed to the state machine one at a time, so a frame may arrive split
                // across any number of Read calls. Bytes after the final CRC byte in the same
                // chunk are not examined.
                for (int c = 0; c < bytesRead; c++)
                {
                    byte b = receivedData[c];
                    responseBuffer.Add(b);

                    if (readState == ReadState.Initial)
                    {
                        // The first byte must be the slave address that was sent. Anything else
                        // ends the exchange at once with InvalidSID.
                        if (message.SID != b)
                        {
                            return ModbusResult.InvalidSID;
                        }

                        readState = ReadState.SID;
                    }
                    else if (readState == ReadState.SID)
                    {
                        // An exception reply sets the top bit of the function code, so 0x83
                        // switches to the error branch.
                        if (b == 0x83)  // Error response with (0x80 + 0x03)
                        {
                            readState = ReadState.ERROR_SID;
                        }
                        else if (b != SIDResponse)
                        {
                            return ModbusResult.InvalidCommand;
                        }
                        else
                        {
                            readState = ReadState.CMD;
                        }
                    }
                    else if (readState == ReadState.CMD)
                    {
                        // Compares the byte-count byte with twice the requested register count.
                        if (b != expectedDataBytes) // Number of Bytes in response. 2 bytes per register
                        {
                            return ModbusResult.InvalidDataLength;
                        }

                        readState = ReadState.NBYTES;
                    }
                    else if (readState == ReadState.NBYTES)
                    {
                        // hbData is reused: first as each register's high byte, later as the CRC
                        // low byte.
                        hbData = b;
                        readState = ReadState.REGHB;
                    }
                    else if (readState == ReadState.REGHB)
                    {
                        // This is the register value
                        UInt16 register = (UInt16)(hbData << 8 | b);
                        // For example, the bytes 0x01 and then 0x2C give 0x012C, which is 300.
                        registers.Add(register);

                        receivedRegisterCount++;

                        // After the last expected register, the next two bytes are taken as the
                        // CRC.
                        if (receivedRegisterCount == expectedRegisterCount)
                        {
                            readState = ReadState.DATADONE;
                        }
                        else
                        {
                            readState = ReadState.NBYTES;
                        }
                    }
                    else if (readState == ReadState.DATADONE)
                    {
                        hbData = b;
                        readState = ReadState.CRCLB;
                    }
                    else if (readState == ReadState.CRCLB)
                    {
                        // The CRC arrives low byte first, so the bytes 0x12 and then 0x34 give
                        // 0x3412.
                        UInt16 CRCReceived = (UInt16)(b << 8 | hbData);

                        // The CRC is recomputed over the buffer without its final two bytes, that
                        // is, everything before the CRC itself.
                        UInt16 CRCCalculated = ModbusRTUMessage.GetCRC(responseBuffer, 0, responseBuffer.Count - 2);

                        if (CRCReceived != CRCCalculated)
                        {
                            return ModbusResult.CRCwrong;
                        }

                        return ModbusResult.OK;
                    }
                    else if (readState == ReadState.ERROR_SID)
                    {
                        // Stored in shared state before the CRC is checked, so ErrorCode changes
                        // even when this error reply then fails its CRC.
                        this.errorCode = b;
                        readState = ReadState.ERROR_CODE;
                    }
                    else if (readState == ReadState.ERROR_CODE)
                    {
                        hbData = b;
                        readState = ReadState.ERROR_CRC_HB;
                    }

                    else if (readState == ReadState.ERROR_CRC_HB)
                    {
                        UInt16 CRCReceived = (UInt16)(b << 8 | hbData);

                        UInt16 CRCCalculated = ModbusRTUMessage.GetCRC(responseBuffer, 0, responseBuffer.Count - 2);

                        if (CRCReceived != CRCCalculated)
                        {
                            return ModbusResult.ErrorResponseCRCWrong;
                        }

                        // A valid exception reply yields ErrorResponse, and the code itself is
                        // read from ErrorCode.
                        return ModbusResult.ErrorResponse;
                    }
                    else
                    {
                        // Reached only if readState holds a value that none of the branches above
                        // handle.
                        throw new InvalidOperationException("The read state machine entered an invalid state.");
                    }
                }
            }
        }

        ModbusResult WriteReceiveStateMachine(ModbusRTUMessage message)
        {
            Stopwatch timer = Stopwatch.StartNew();

            // 0x10 is the write-multiple-registers function code echoed on success, matching
            // ModbusCommand.WriteRegisters (16).
            const byte SIDResponse = 0x10; // per Eurotherm spec
            UInt16 hbData = 0;
            // Used only to size responseBuffer, because a write reply contains no data bytes.
            int expectedDataBytes = message.RegisterCount * 2;

            // Read state machine variables
            WriteState writeState = WriteState.Initial;

            // Receive buffers
            byte[] receivedData = new byte[512];
            List<byte> responseBuffer = new List<byte>(expectedDataBytes + 5);     // address + cmd + nbytes + nbytes[] + crc[2]

            while (true)
            {
                if (timer.Elapsed > this.Timeout)
                {
                    return ModbusResult.Timeout;
                }

                if (!this.device.IsConnected())
                {
                    return ModbusResult.Disconnect;
                }

                int bytesRead = this.device.Read(receivedData, 0, receivedData.Length);
                for (int c = 0; c < bytesRead; c++)
                {
                    byte b = receivedData[c];
                    responseBuffer.Add(b);

                    if (writeState == WriteState.Initial)
                    {
                        if (message.SID != b)
                        {
                            return ModbusResult.InvalidSID;
                        }

                        writeState = WriteState.SID;
                    }
                    else if (writeState == WriteState.SID)
                    {
                        // 0x90 is 0x10 with the exception bit set.
                        if (b == 0x90)  // Error response with (0x80 + 0x10)
                        {
                            writeState = WriteState.ERROR_SID;
                        }
                        else if (b != SIDResponse)
                        {
                            return ModbusResult.InvalidCommand;
                        }
                        else
                        {
                            writeState = WriteState.CMD;
                        }
                    }
                    else if (writeState == WriteState.CMD)
                    {
                        // hbData holds the address high byte here, and later the count high byte
                        // and the CRC low byte.
                        hbData = b;
                        writeState = WriteState.ADDIHB;
                    }
                    else if (writeState == WriteState.ADDIHB)
                    {
                        UInt16 receivedAddress = (UInt16)(hbData << 8 | b);
                        // The echoed start address must equal the requested one. For example, the
                        // reply bytes 0x00 0x6A match only address 106.
                        if (receivedAddress != message.Address)
                        {
                            return ModbusResult.InvalidRegister;
                        }

                        writeState = WriteState.ADDILB;
                    }
                    else if (writeState == WriteState.ADDILB)
                    {
                        hbData = b;
                        writeState = WriteState.NREGHB;
                    }
                    else if (writeState == WriteState.NREGHB)
                    {
                        UInt16 registersWritten = (UInt16)(hbData << 8 | b);
                        // The echoed register count must equal the number of registers sent.
                        if (registersWritten != message.RegisterCount)
                        {
                            return ModbusResult.InvalidDataLength;
                        }

                        writeState = WriteState.NREGLB;
                    }
                    else if (writeState == WriteState.NREGLB)
                    {
                        hbData = b;
                        writeState = WriteState.CRCLB;
                    }
                    else if (writeState == WriteState.CRCLB)
                    {
                        // The CRC is assembled low byte first, the same way as for a read reply.
                        UInt16 CRCReceived = (UInt16)(b << 8 | hbData);

                        UInt16 CRCCalculated = ModbusRTUMessage.GetCRC(responseBuffer, 0, responseBuffer.Count - 2);

                        if (CRCReceived != CRCCalculated)
                        {
                            return ModbusResult.CRCwrong;
                        }

                        return ModbusResult.OK;
                    }
                    else if (writeState == WriteState.ERROR_SID)
                    {
                        // As in the read path, ErrorCode is updated before the error reply's CRC
                        // is checked.
                        this.errorCode = b;
                        writeState = WriteState.ERROR_CODE;
                    }
                    else if (writeState == WriteState.ERROR_CODE)
                    {
                        hbData = b;
                        writeState = WriteState.ERROR_CRC_HB;
                    }
                    else if (writeState == WriteState.ERROR_CRC_HB)
                    {
                        UInt16 CRCReceived = (UInt16)(b << 8 | hbData);

                        UInt16 CRCCalculated = ModbusRTUMessage.GetCRC(responseBuffer, 0, responseBuffer.Count - 2);

                        if (CRCReceived != CRCCalculated)
                        {
                            return ModbusResult.ErrorResponseCRCWrong;
                        }

                        return ModbusResult.ErrorResponse;
                    }
                    else
                    {
                        throw new InvalidOperationException("The write state machine entered an invalid state.");
                    }
                }
            }
        }
    }
}
