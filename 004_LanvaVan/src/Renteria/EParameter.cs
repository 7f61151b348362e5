/*
 * Acts as a host-side proxy for an embedded parameter object identified by a handle. Each
 * operation calls FunctionCallLayer.CallEmbeddedFunction with group 6 and a function index,
 * passing an argument array whose slots are read back after the call. A return-code slot other
 * than S_OK becomes an ApkException. Typed accessors and Size go through GetAsObject, SetAsObject
 * or GetAsString. Read and Write split transfers into chunks of at most 4000 bytes over
 * ReadPrivate and WritePrivate. The embedded object is released through ReleaseEmbeddedObjects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Encapsulates the Renteria embedded HParameter object. 
	/// </summary>
	public class EParameter : EmbObjectBase
	{
		/// <summary>
		/// These values are passed unchanged to CallEmbeddedFunction as the group and function
		/// index selecting each embedded operation.
		/// </summary>
		const short group_id			= 6;
		const short index_SetLong		= 20;
		const short index_GetLong		= 21;
		const short index_SetDouble		= 22;
		const short index_GetDouble		= 23;
		const short index_SetString		= 24;
		const short index_GetString		= 25;
		const short index_Read			= 26;
		const short index_Write			= 27;
		const short index_Release		= 28;
		const short index_SetSize		= 29;
		const short index_GetSize		= 30;

		#region Constructors

		public EParameter(int embeddedObjectHandle,FunctionCallLayer fcl) : base(embeddedObjectHandle,fcl)
		{
		}
        #endregion

        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedParameter(_fcl,_handle);
        }

        /// <summary>
        /// Static, so a bare handle can be released without an instance; its argument array has no
        /// return-code slot, and nothing is checked after the call.
        /// </summary>
        static internal void ReleaseEmbeddedParameter(FunctionCallLayer fcl, int handle)
        {
            object[] args = new object[] { handle };
            fcl.CallEmbeddedFunction(group_id, index_Release, ref args);
        }

		#region Functions
		public int AsLong
		{
			get
			{
				// The typed zero only fills the value slot for the call; the result is read back
				// from that slot and converted with Convert.ToInt32.
				int dummy = 0;
				return Convert.ToInt32(GetAsObject(index_GetLong,dummy));
			}
			set
			{
				SetAsObject(index_SetLong, value);
			}
		}

		public double AsDouble
		{
			get
			{
				double dummy = 0;
				return Convert.ToDouble(GetAsObject(index_GetDouble, dummy));
			}
			set
			{							
				SetAsObject(index_SetDouble, value);
			}
		}

		public string AsString
		{
			get
			{
				return GetAsString(index_GetString);
			}
			set
			{				
				SetAsObject(index_SetString, value);
			}
		}

		#region General Set/Get As Functions
		private string GetAsString(short getFunctionIndex)
		{
			EmbRetVal ret = EmbRetVal.E_DEFAULT_INIT;
			// Preallocates 254 characters plus a terminator, which is 255 in total, to match
			// replySize.
			string value = new string('X', 254);
			value += "\0";
			int replySize = 255;
			object[] args = new object[] { _handle, value, replySize, (int)ret };

			_fcl.CallEmbeddedFunction(group_id, getFunctionIndex, ref args);

			ret = (EmbRetVal)Convert.ToInt32(args[3]);
			if (ret != EmbRetVal.S_OK)
				throw new ApkException(String.Format("{0}.GetAsString returns {1:x}\n{2}.", this, (int)ret, ret), ret);


			// The call reports the actual length in args[2], and the returned text is cut to it.
			// For example, a reported 5 keeps the first 5 characters. A length beyond the returned
			// string makes Substring throw.
			replySize = Convert.ToInt32(args[2]);
			return Convert.ToString(args[1]).Substring(0,replySize);

		}

		private object GetAsObject(short getFunctionIndex, object dummyValue)
		{

			EmbRetVal ret = EmbRetVal.E_DEFAULT_INIT;			
			object[] args = new object[] { _handle, dummyValue, (int)ret };

			_fcl.CallEmbeddedFunction(group_id, getFunctionIndex, ref args);

			// For the scalar calls the return code is in slot 2, while for strings it is in slot
			// 3.
			ret = (EmbRetVal)Convert.ToInt32(args[2]);
			if (ret != EmbRetVal.S_OK)
				throw new ApkException(String.Format("{0}.GetAsObject returns {1:x}\n{2}.", this, (int)ret, ret), ret);

			return args[1];

		}

		private void SetAsObject(short setFunctionIndex, object aValue)
		{
			EmbRetVal ret = EmbRetVal.E_DEFAULT_INIT;

			object[] args = new object[] { _handle, aValue, (int)ret };

			_fcl.CallEmbeddedFunction(group_id, setFunctionIndex, ref args);

			ret = (EmbRetVal)Convert.ToInt32(args[2]);
			if (ret != EmbRetVal.S_OK)
				throw ApkException.CreateException(String.Format("EParameter.SetAsObject({0},{1})", setFunctionIndex, aValue), ret);
		}

		#endregion

		#region Read/Write buffer
		/// <summary>
		/// Reads in chunks of at most 4000 bytes, advancing sourceOffset and the output offset by
		/// the bytes actually read. It stops early when a chunk returns 0, so the result can be
		/// less than count. For example, count 10000 reads 4000, 4000 and 2000 into a scratch
		/// buffer, copying each chunk into buffer.
		/// </summary>
		public int Read(int sourceOffset, ref byte[] buffer, int count)
		{
			byte[] internalBuffer;
			int ApkBufferSize = 4000;
			bool needsCopy = false;

			int readBytes = 0;
			int intermediateReadBytes = 0;
			int numBytesToRead = count;
			int outputOffset = 0;


			if (count > ApkBufferSize || buffer.Length > ApkBufferSize)
			{
				needsCopy = true;
				internalBuffer = new byte[ApkBufferSize];
			}
			else
				internalBuffer = buffer;

			while (numBytesToRead > 0)
			{
				count = Math.Min(numBytesToRead, ApkBufferSize);
				intermediateReadBytes = this.ReadPrivate(sourceOffset, ref internalBuffer, count);
				if (intermediateReadBytes == 0)
					break;
				if (needsCopy)
				{
					System.Array.Copy(internalBuffer, 0, buffer, outputOffset, intermediateReadBytes);
				}
				else
				{
					// ReadPrivate may hand back a different array, which becomes the caller's
					// buffer. Later chunks, needed only after a short read, go through a fresh
					// scratch buffer.
					buffer = internalBuffer;
					needsCopy = true;
					internalBuffer = new byte[ApkBufferSize];
				}
				sourceOffset += intermediateReadBytes;
				outputOffset += intermediateReadBytes;
				readBytes += intermediateReadBytes;
				numBytesToRead -= intermediateReadBytes;

			}



			return readBytes;
		}


		private int ReadPrivate(int sourceOffset, ref byte[] buffer, int count)
		{
			object bufferObject = buffer;
			EmbRetVal ret = EmbRetVal.E_DEFAULT_INIT;
			int iReadCount = 0;
			object[] args = new object[] { _handle, sourceOffset, bufferObject, count, iReadCount, (int)ret };
			// The lock on _fcl serializes these read calls with any other code that locks the same
			// FunctionCallLayer.
			lock (_fcl)
			{
				_fcl.CallEmbeddedFunction(group_id, index_Read, ref args);
			}
			ret = (EmbRetVal)Convert.ToInt32(args[5]);
			if (ret != EmbRetVal.S_OK)
				throw new ApkException(String.Format("{0}.Read returns {1:x}\n{2}.", this, (int)ret, ret), ret);

			bufferObject = args[2];
			buffer = (byte[])bufferObject;
			return Convert.ToInt32(args[4]);

		}

		/// <summary>
		/// Writes in chunks of at most 4000 bytes, advancing destOffset and inputOffset by the
		/// bytes actually written. It stops when a chunk writes 0 and returns the total written.
		/// For example, count 9000 writes 4000, 4000 and 1000 from a reused scratch buffer.
		/// </summary>
		public int Write(int destOffset, byte[] buffer, int count)
		{
			bool needsCopy = false;
			int ApkBufferSize = 4000;

			int writtenBytes = 0;
			int intermediateWrittenBytes = 0;
			int numBytesToWrite = count;
			int inputOffset = 0;

			byte[] internalBuffer;


			if (count > ApkBufferSize)
			{
				needsCopy = true;
				internalBuffer = new byte[ApkBufferSize];
			}
			else
				internalBuffer = buffer;

			while (numBytesToWrite > 0)
			{
				count = Math.Min(numBytesToWrite, ApkBufferSize);
				if (needsCopy)
				{
					System.Array.Copy(buffer, inputOffset, internalBuffer, 0, count);
				}
				else if (inputOffset == 0)
				{
					internalBuffer = buffer;
				}
				else
				{
					internalBuffer = new byte[count];
					System.Array.Copy(buffer, inputOffset, internalBuffer, 0, count);
				}

				intermediateWrittenBytes = this.WritePrivate(destOffset, internalBuffer, count);
				if (intermediateWrittenBytes == 0)
					break;

				numBytesToWrite -= intermediateWrittenBytes;
				writtenBytes += intermediateWrittenBytes;
				inputOffset += intermediateWrittenBytes;
				destOffset += intermediateWrittenBytes;                
			}



			return writtenBytes;
		}


		private int WritePrivate(int destOffset, byte[] buffer, int count)
		{
			object bufferObject = buffer;
			EmbRetVal ret = EmbRetVal.E_DEFAULT_INIT;
			int writtenCount = 0;
			object[] args = new object[] { _handle, destOffset, bufferObject, count, writtenCount, (int)ret };

			_fcl.CallEmbeddedFunction(group_id, index_Write, ref args);
			ret = (EmbRetVal)Convert.ToInt32(args[5]);
			if (ret != EmbRetVal.S_OK)
				throw new ApkException(String.Format("{0}.Read returns {1:x}\n{2}.", this, (int)ret, ret), ret);
			writtenCount = Convert.ToInt32(args[4]);
			return writtenCount;
		}
		#endregion

		#region Size property
		/// <summary>
		/// Like the scalar accessors, Size goes through GetAsObject and SetAsObject, using the size
		/// function indices.
		/// </summary>
		public int Size
		{
			get
			{
				int dummy = 0;
				return Convert.ToInt32(GetAsObject(index_GetSize,dummy));
			}
			set
			{
				SetAsObject(index_SetSize, value);
			}
		}
		#endregion
		#endregion
	}
}
