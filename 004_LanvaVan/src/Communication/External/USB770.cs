/*
 * Talks to a USB device one character at a time through the metr_770 native library. Write sends
 * each character, then a NUL terminator, then a flush. Read collects characters until a NUL or an
 * error, and Query writes and then reads only if the write succeeded.
 */
using System;
using System.Runtime.InteropServices;

namespace LanvaVan.Communication.External
{
	/// <summary>
	/// Summary description for USB770.
	/// </summary>
	sealed class USB770
	{
		public enum USB770_ERR { USB770_OK, USB770_NOSUCHDEVICE, USB770_TIMEOUT, USB770_TRANSMISSIONERR };
		
		[DllImport("metr_770.dll", SetLastError=true)]
            	public static extern USB770_ERR getProductId(int device, ref short productId);

		[DllImport("metr_770.dll", SetLastError=true)]
		public static extern int getDeviceCount();

		[DllImport("metr_770.dll", SetLastError=true)]
		public static extern USB770_ERR write(int device, Char b);

		[DllImport("metr_770.dll", SetLastError=true)]
		public static extern USB770_ERR read(int device, ref Char b);

		[DllImport("metr_770.dll", SetLastError=true)]
		public static extern USB770_ERR flush(int device);

		[DllImport("metr_770.dll", SetLastError=true)]
		public static extern void disconnect(int device);

        [DllImport("metr_770.dll", SetLastError = true)]
        public static extern bool isConnected(int device);

		/// <summary>
		/// Appends to r rather than replacing it, and leaves the NUL out. It returns OK once the
		/// NUL arrives; on an error, the characters read so far stay in r.
		/// </summary>
		public static USB770_ERR Read(int device, ref string r)
		{
			USB770_ERR rt = USB770_ERR.USB770_OK;
			Char c = '\0';
			
			for(rt = read(device, ref c); rt == USB770_ERR.USB770_OK && !c.Equals('\0'); rt = read(device, ref c))
				r += c.ToString();
			return rt;

		}

		/// <summary>
		/// Stops at the first failing character. For "AB" it writes 'A', 'B' and '\0' and then
		/// flushes; an empty string sends only the NUL and the flush.
		/// </summary>
		public static USB770_ERR Write(int device, string s)
		{
			USB770_ERR rt = USB770_ERR.USB770_OK;
			foreach (Char c in s)
			{
				rt = write(device, c);
				if (rt != USB770_ERR.USB770_OK) return rt;
			}
			if (rt == USB770_ERR.USB770_OK)
			{
				rt = write(device, '\0');
				if (rt == USB770_ERR.USB770_OK)
					rt = flush(device);
			}
			return rt;
		}
	
		public static USB770_ERR Query(int device, string s, ref string r)
		{
			USB770_ERR rt = Write(device, s);
			if (rt == USB770_ERR.USB770_OK)
				rt = Read(device, ref r);
			return rt;
		}


		public USB770()
		{
		}
	}
}
