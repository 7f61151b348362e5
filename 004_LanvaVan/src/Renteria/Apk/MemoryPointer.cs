using System;


namespace LanvaVan.Renteria.Apk
{
	// ReSharper disable CheckNamespace
	/// <summary>
	/// Gives access to embedded memory access. This class should never been used.
	/// Only for deep debugging purposes.
	/// </summary>
	public class MemoryPointer
	// ReSharper restore CheckNamespace
	{
		private readonly FunctionCallLayer _fcl;
		private readonly int _size;

		internal MemoryPointer(FunctionCallLayer fcl, int size)
		{
			_fcl = fcl;
			// _size is sent with every access. Its meaning is decided by the device.
			_size = size;
		}

		protected int GetValue(int address)
		{
			int result = -1;

			int returnValue = -1;
			// The slots are address, value, size and result code. The read value returns in slot 1
			// and the code in slot 3, where zero means success.
			object[] parameters = new object[]{address, returnValue, _size, result};

			_fcl.CallEmbeddedFunction(0, 7, ref parameters);
			returnValue = Convert.ToInt32(parameters[1]);
			result = Convert.ToInt32(parameters[3]);
			if (result != 0)
			{
				throw new ApkException("GetValue returned " + result);
			}
			return returnValue;
		}

		protected void SetValue(int address, int data)
		{
			int result = -1;
			object[] parameters = new object[]{address, data, _size, result};

			// Group 0, function 8 writes. GetValue uses function 7 with the same slot layout.
			_fcl.CallEmbeddedFunction(0, 8, ref parameters);
			result = Convert.ToInt32(parameters[3]);
			if (result != 0)
			{
				throw new ApkException("SetValue returned " + result);
			}
		}

		public int this[int address]
		{
			get
			{
				return GetValue(address);
			}
			set
			{
				SetValue(address, value);
			}
		}
	}
}
