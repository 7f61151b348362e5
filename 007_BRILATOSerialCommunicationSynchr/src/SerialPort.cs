using System;
using System.IO;
using System.Text;
using System.Diagnostics;

using System.Collections.Generic;

using System.Text.RegularExpressions;

using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

using BRILATO.SerialCommunication.Native;

namespace BRILATO.SerialCommunication.Synchronous
{
    /// <summary>
    /// Synchronous serial port using native drivers
    /// </summary>
    public class SerialPort : IDisposable
    {
        #region MEMBERS
        /// <summary>
        /// This is null while not connected and is set only after Connect has fully configured a
        /// new handle.
        /// </summary>
        private SafeFileHandle portHandle = null;

        private bool disposedValue = false;

        // Cache last used baudrate for the write multiplier
        private uint baudrate = 9600;
        #endregion

        #region INTERFACE
        /// <summary>
        /// Constructor
        /// </summary>
        public SerialPort()
        {
            // This base time is added to the per-byte estimate for each Write.
            this.WriteTimeout = TimeSpan.FromMilliseconds(250d); 
        }

        /// <summary>
        /// Gets and sets the minimal write timeout
        /// </summary>
        public TimeSpan WriteTimeout { get; set; }

        /// <summary>
        /// Gets the available ports
        /// </summary>
        /// <returns>The available port names</returns>
        public static IReadOnlyCollection<string> GetPortNames()
        {
            // Buffer and buffersize
            int bufSize = 32768;
            string deviceNames;

            // The buffer sizes tried are 32768, 65536, 131072 and 262144 bytes. Insufficient
            // buffer at the last size, or any other error, throws.
            while (true)
            {
                // Allocate buffer
                byte[] readBuf = new byte[bufSize];

                // With a null device name this lists all DOS device names, each ended by a null
                // character and the whole list ended by an extra null. The result is a character
                // count, and zero means failure.
                uint nLen = NativeFunctions.QueryDosDevice(null, readBuf, (uint)readBuf.Length);

                // Gather returned data
                if (nLen > 0)
                {
                  // The buffer holds single-byte characters, so nLen serves directly as the byte
                  // count.
                  deviceNames = ASCIIEncoding.ASCII.GetString(readBuf, 0, (int) nLen);
                  break;
                }

                int error = Marshal.GetLastWin32Error();

                // Re-allocate on insufficient buffer
                if ((error != NativeErrors.ERROR_INSUFFICIENT_BUFFER) || (bufSize > 131072))
                {
                    if (error == NativeErrors.ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new IOException(string.Format("Failed to read port names, buffer size too large. {0}", error));
                    }
                    else
                    {
                        throw new IOException(string.Format("Failed to read port names, unexpected error {0}", error));
                    }
                }
                bufSize *= 2;
            }

            // Define regular expression for deviceless refereces
            Regex rgx = new Regex(@"\0?(COM\d+)(?=(?>\0|$))");

            // Retrieve all matches and check their groups
            List<string> portNames = new List<string>();
            foreach (Match m in rgx.Matches(deviceNames))
            {
                if (m.Success && m.Groups[1].Success)
                {
                    // Proper COM port found, add it
                    portNames.Add(m.Groups[1].Value);
                }
            }

            // Sort results on devicename
            portNames.Sort();

            // The sort compares strings, so COM10 is placed before COM2.
            return portNames;
        }

        /// <summary>
        /// Connects to the port
        /// </summary>
        /// <param name="port">The port name</param>
        /// <param name="baudrate">The baudrate in baud</param>
        /// <param name="parity">The parity bit state</param>
        /// <param name="stopBits">The stopbit state</param>
        /// <param name="dataBits">Amount of databits per input</param>
        public void Connect(string port, int baudrate, Parity parity, StopBits stopBits, byte dataBits)
        {
            // Check on port
            if (string.IsNullOrEmpty(port)) throw new ArgumentNullException("port");

            // Check on databits range
            if ((dataBits < 7) || (dataBits > 9)) throw new ArgumentOutOfRangeException("dataBits");

            // Check on bautrate
            if (baudrate < 1) throw new ArgumentOutOfRangeException("baudrate");

            // Open the port
            string portId = "\\\\.\\" + port;
            // The "\\.\" device prefix lets ports above COM9 be opened by name. FileShare.None is
            // used because a serial port can only be opened for exclusive access.
            SafeFileHandle newPortHandle = NativeFunctions.CreateFileA(portId, FileAccess.ReadWrite, FileShare.None,
                IntPtr.Zero, FileMode.Open, FileAttributes.Normal, IntPtr.Zero);

            if (newPortHandle.IsInvalid)
            {
                // Could not open port
                int error = Marshal.GetLastWin32Error();
                // The invalid handle is disposed as well before the error is raised.
                newPortHandle.Dispose();
                throw new IOException(string.Format("Failed to open port: {0}", error));
            }

            // Fetch the DCB structure
            DCB dcbStruct = new DCB();

            // The driver's current DCB is fetched first, so every field not set below keeps its
            // existing value.
            if (!NativeFunctions.GetCommState(newPortHandle, ref dcbStruct))
            {
                // Failed to retrieve DCB struct
                newPortHandle.Dispose();
                throw new IOException(string.Format("Failed to retrieve port state: {0}", Marshal.GetLastWin32Error()));
            }

            // Adjust settings
            dcbStruct.RtsControl = RtsControl.Disable;
            // With RTS and DTR disabled, both lines stay deasserted while the port is open.
            dcbStruct.DtrControl = DtrControl.Disable;
            dcbStruct.BaudRate = (uint)baudrate;
            dcbStruct.Parity = ConvertParity(parity);
            dcbStruct.StopBits = ConvertStopBits(stopBits);
            // dataBits was limited to 7 through 9 above.
            dcbStruct.ByteSize = dataBits;

            // Set the DCB struct and check
            if (!NativeFunctions.SetCommState(newPortHandle, ref dcbStruct))
            {
                // Failed to set DCB struct
                newPortHandle.Dispose();
                throw new IOException(string.Format("Failed to set port state: {0}", Marshal.GetLastWin32Error()));
            }

            // Create timeout structure
            COMMTIMEOUTS timeouts = new COMMTIMEOUTS()
            {
                ReadIntervalTimeout = uint.MaxValue,
                ReadTotalTimeoutConstant = 0,
                ReadTotalTimeoutMultiplier = 0,
                WriteTotalTimeoutConstant = 100,
                WriteTotalTimeoutMultiplier = CalculateTimeoutMultipier((uint)baudrate)
            };

            // Set the timeout struct
            if (!NativeFunctions.SetCommTimeouts(newPortHandle, ref timeouts))
            {
                // Failed to set timeout struct
                newPortHandle.Dispose();
                throw new IOException(string.Format("Failed to set port timeouts: {0}", Marshal.GetLastWin32Error()));
            }

            // Set device in normal mode (no break state)
            if (!NativeFunctions.ClearCommBreak(newPortHandle))
            {
                // Failed to clear break
                newPortHandle.Dispose();
                throw new IOException(string.Format("Failed to clear comm break: {0}", Marshal.GetLastWin32Error()));
            }

            // Close old port handle
            SafeFileHandle oldHandle = portHandle; portHandle = null;
            // The old handle is closed only after the new one is fully configured, so a failing
            // Connect leaves any previous connection and baudrate in place.
            if (oldHandle != null) oldHandle.Dispose();

            // Set new port handle
            portHandle = newPortHandle;

            // Remember newly used baudrate
            this.baudrate = (uint)baudrate;
        }

        /// <summary>
        /// Disconnects the port
        /// </summary>
        public void Disconnect()
        {
            // Store handle temporary and reset it
            SafeFileHandle h = portHandle; portHandle = null;
            // Calling this again, or without a connection, does nothing.
            if (h == null) return;

            // Clean up handle
            h.Dispose();
        }

        /// <summary>
        /// Gets whether the port is connected
        /// </summary>
        /// <returns><c>true</c> if the port is connected, <c>false</c> otherwise</returns>
        public bool IsConnected()
        {
            // Return open state
            return IsOpen();
        }

        /// <summary>
        /// Reads data from internal buffer
        /// </summary>
        /// <param name="buffer">The buffer to write data to</param>
        /// <param name="offset">The inner buffer offset to start read operations on</param>
        /// <param name="length">The amount to read</param>
        /// <exception cref="System.IO.IOException">Thrown when no port is connected or when the port could not read from the port buffer.</exception>
        /// <returns>The number of bytes read succefully</returns>
        public int Read(byte[] buffer, int offset, int length)
        {
            SafeFileHandle h = portHandle;
            // h holds this call's handle even if portHandle is reset during the call.
            if ((h == null) || (!IsOpen())) throw new IOException("Port is not connected");

            // Create array and copy data
            byte[] received = new byte[length];

            uint nRead;
            // The timeouts set in Connect (interval MaxValue, both read totals zero) make ReadFile
            // return at once with only the bytes already received, so nRead may be zero or less
            // than length.
            if (!NativeFunctions.ReadFile(h, received, (uint)length, out nRead, IntPtr.Zero))
            {
                throw new IOException(string.Format("Failed to read data from the port: {0}", Marshal.GetLastWin32Error()));
            }

            // Copy read data to target buffer
            Array.Copy(received, 0, buffer, offset, nRead);

            // Return amount of bytes read
            return (int) nRead;
        }

        /// <summary>
        /// Writes buffered input data to the serial port
        /// </summary>
        /// <param name="buffer">The buffer containing the information</param>
        /// <param name="offset">The offset to start sending from</param>
        /// <param name="length">The amount of bytes to send</param>
        /// <exception cref="System.IO.IOException">Thrown when no valid port is connected, or when the data could not be written to the port</exception>
        /// <exception cref="System.TimeoutException">Thrown when the mimimal write timeout is exceeded before write package is send</exception>
        public void Write(byte[] buffer, int offset, int length)
        {
            SafeFileHandle h = portHandle;
            if ((h == null) || (!IsOpen())) throw new IOException("Port is not connected");

            // Early exit on 0-length write
            if(length == 0)
            {
                // A zero-length write still calls the driver, so a failing port reports an error
                // even when there is nothing to send.
                uint nWritten;
                if (!NativeFunctions.WriteFile(h, buffer, 0, out nWritten, IntPtr.Zero))
                {
                    throw new IOException(string.Format("Failed to write data to the port: {0}", Marshal.GetLastWin32Error()));
                }

                return;
            }

            // Create correctly sized array
            byte[] chunk = new byte[length];
            uint toSend = (uint)length;

            // Create relevant write timeout
            uint timePerByte = CalculateTimeoutMultipier(this.baudrate);
            // The per-byte estimate is 8 bits per byte with no framing bits. At 1200 baud this is
            // 150 bytes/s, about 6.67 ms, rounded to 7 ms; a 100-byte write then gets 700 ms plus
            // WriteTimeout (250 ms by default), so 950 ms in total.
            TimeSpan ioTimeout = TimeSpan.FromMilliseconds(length * timePerByte);

            // Calculate baudrate specific timeout
            TimeSpan calcedTimeout = this.WriteTimeout + ioTimeout;

            // Start timer
            Stopwatch writeTimer = Stopwatch.StartNew();

            while (toSend > 0)
            {
                // Calculate actual start point
                long startIdx = offset + (length - toSend);

                // Copy data to array
                Array.Copy(buffer, startIdx, chunk, 0, toSend);

                // Write bytes to port
                uint nWritten;
                // WriteFile is bounded by the driver write timeout set in Connect: 100 ms plus the
                // per-byte multiplier times toSend. When that limit hits, the call returns success
                // with nWritten below toSend, so the loop resends the remainder.
                if (!NativeFunctions.WriteFile(h, chunk, toSend, out nWritten, IntPtr.Zero))
                {
                    throw new IOException(string.Format("Failed to write data to the port: {0}", Marshal.GetLastWin32Error()));
                }

                // Decrease remaining amount to send
                toSend -= nWritten;

                // Check timing if not done writing
                if ((toSend > 0) && (writeTimer.Elapsed > calcedTimeout))
                {
                    throw new TimeoutException("Failed to write all data in time");
                }
            }
        }
        #endregion

        #region OPERATIONS
        /// <summary>
        /// Gets the port read and write buffer availabillity
        /// </summary>
        /// <exception cref="System.IO.IOException">Thrown when the port could not be read</exception>
        /// <returns>The buffer information</returns>
        public IOBufferAvailability Available()
        {
            SafeFileHandle h = portHandle;
            if ((h == null) || (!IsOpen())) throw new IOException("Port is not connected");

            // Create storage variables
            uint comErrors;
            COMSTAT stat;

            // This call also resets any pending communication error on the device. The error flags
            // in comErrors are dropped and not reported.
            if (!NativeFunctions.ClearCommError(h, out comErrors, out stat))
            {
                throw new IOException(string.Format("Could not read port COMSTAT: {0}", Marshal.GetLastWin32Error()));
            }

            // Return total bytes
            return new IOBufferAvailability(stat.cbInQue, stat.cbOutQue);
        }

        /// <summary>
        /// Clears the specified bufers
        /// </summary>
        /// <param name="receive">Whether to clear the receive buffer</param>
        /// <param name="transmit">Whether to clear the transmit buffer</param>
        /// <exception cref="System.IO.IOException">Thrown when the port is not connected or its buffers could not be cleared</exception>
        public void ClearBuffers(bool receive, bool transmit)
        {
            SafeFileHandle h = portHandle;
            if ((h == null) || (!IsOpen())) throw new IOException("Port is not connected");

            // Storage variable for flags
            NativePurgeCommFlags clearFlags = (NativePurgeCommFlags)0;

            // Check on non-action
            if (!receive && !transmit) return;

            // The ABORT flags end pending write or read operations, and the CLEAR flags discard
            // data queued in the driver buffers.
            if (receive && transmit)
            {
                // Abort and clear all
                clearFlags = NativePurgeCommFlags.PURGE_TXABORT | NativePurgeCommFlags.PURGE_RXABORT
                           | NativePurgeCommFlags.PURGE_TXCLEAR | NativePurgeCommFlags.PURGE_RXCLEAR;
            }
            else if (receive)
            {
                // Abort and clear receive buffer
                clearFlags = NativePurgeCommFlags.PURGE_RXABORT | NativePurgeCommFlags.PURGE_RXCLEAR;
            }
            else
            {
                // Abort and clear transmit buffer
                clearFlags = NativePurgeCommFlags.PURGE_TXABORT | NativePurgeCommFlags.PURGE_TXCLEAR;
            }

            // Clear selected buffers
            if (!NativeFunctions.PurgeComm(h, clearFlags))
            {
                // Failed to clear the buffers
                throw new IOException(string.Format("Failed to clear the buffers: {0}", Marshal.GetLastWin32Error()));
            }
        }

        /// <summary>
        /// Disposes the resources held by this SerialPort
        /// </summary>
        public void Dispose()
        {
            // Dispose resources
            Dispose(true);

            // Supress finalizer
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the underlying resources
        /// </summary>
        /// <param name="disposing">indicates whether the object is actually disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only the handle is released here. SafeFileHandle has its own finalizer, so
                // nothing is done when disposing is false.
                if (disposing)
                {
                    // Store handle temporary and reset it
                    SafeFileHandle h = portHandle; portHandle = null;

                    // Clean up handle
                    if (h != null) h.Dispose();
                }

                // Mark as disposed
                disposedValue = true;
            }
        }

        /// <summary>
        /// Converts the ParityBit struct to a native struct
        /// </summary>
        /// <param name="parity">The parity option</param>
        /// <returns>The native parity option</returns>
        private static NativeParity ConvertParity(Parity parity)
        {
            switch (parity)
            {
                case Parity.None:
                  return NativeParity.None;
                case Parity.Odd:
                  return NativeParity.Odd;
                case Parity.Even:
                  return NativeParity.Even;
                case Parity.Mark:
                  return NativeParity.Mark;
                // Every value other than None, Odd, Even and Mark maps to Space.
                default:
                  return NativeParity.Space;
            }
        }

        /// <summary>
        /// Converts the StopBit struct into a native struct
        /// </summary>
        /// <param name="stopbits">The stopbits option</param>
        /// <returns>The native stopbits option</returns>
        private static NativeStopBits ConvertStopBits(StopBits stopbits)
        {
            switch(stopbits)
            {
                case StopBits.One:
                    return NativeStopBits.One;
                case StopBits.OnePointFive:
                    return NativeStopBits.OnePointFive;
                // Every value other than One and OnePointFive, including None, maps to Two.
                default:
                    return NativeStopBits.Two;
            }
        }

        /// <summary>
        /// Calculates the write timeout multiplier in milliseconds per byte
        /// </summary>
        /// <param name="baudrate">The baudrate in baud (or frames per second)</param>
        /// <returns>The estimated timeout in milliseconds for a single sent byte</returns>
        private static uint CalculateTimeoutMultipier(uint baudrate)
        {
            // Calculate the amount of bytes per second
            double bPerS = (baudrate / 8.0d);

            // Now, get the amount of milliseconds per single byte
            double ms = (1 / bPerS) * 1000; // one second equals 1000 milliseconds

            // Convert to uint
            return Math.Max(1, (uint)Math.Round(ms));
        }

        /// <summary>
        /// Gets whether the port is open
        /// </summary>
        /// <returns><c>true</c> if the port Microsoft.Win32.SafeHandles.SafeFileHandle is not null, valid and not closed, <c>false</c> otherwise</returns>
        private bool IsOpen()
        {
            // Store handle locally
            SafeFileHandle h = portHandle;

            // Return check
            return ((h != null) && (!h.IsInvalid) && (!h.IsClosed));
        }
        #endregion
    }
}
