// The pseudo-terminal under the stand-ins for devices on a serial line (compiled into
// MicrocellHCStandIn and LineDeviceStandIn): opens its master side, waits for and reads bytes on
// it, writes and closes it, through the C library.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Stubs
{
    internal static class PseudoTerminal
    {
        /// <summary>
        /// Opens the master side of a new pseudo-terminal; path is the end the serial port opens.
        /// </summary>
        /// <param name="raw">No echo and no line editing.</param>
        public static int Open(bool raw, out string path)
        {
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new InvalidOperationException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }

            if (raw)
            {
                var termios = new byte[256];
                tcgetattr(master, termios);
                cfmakeraw(termios);
                tcsetattr(master, 0, termios);
            }

            var name = new StringBuilder(128);
            ptsname_r(master, name, (IntPtr)name.Capacity);
            path = name.ToString();
            return master;
        }

        /// <summary>
        /// Waits up to timeout milliseconds for bytes and reads them; returns how many were read
        /// (0 or less where none). ready tells whether the wait ended on anything (also a hang-up).
        /// </summary>
        public static long Read(int master, byte[] buffer, int timeout, out bool ready)
        {
            var poll = new[] { new PollFd { fd = master, events = POLLIN } };
            ready = Poll(poll, (UIntPtr)1, timeout) > 0;
            return ready && (poll[0].revents & POLLIN) != 0 ? (long)read(master, buffer, (IntPtr)buffer.Length) : 0;
        }

        public static void Write(int master, byte[] bytes)
        {
            write(master, bytes, (IntPtr)bytes.Length);
        }

        [DllImport("libc", SetLastError = true)]
        public static extern int close(int fd);

        private const int O_RDWR = 2, O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int ptsname_r(int fd, StringBuilder buf, IntPtr buflen);

        [DllImport("libc", SetLastError = true)]
        private static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);

        [DllImport("libc", SetLastError = true)]
        private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

        [DllImport("libc", EntryPoint = "poll", SetLastError = true)]
        private static extern int Poll([In, Out] PollFd[] fds, UIntPtr nfds, int timeout);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
    }
}
