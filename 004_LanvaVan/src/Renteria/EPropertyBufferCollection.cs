using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded object which contains needed parameters to control multiple PropertyBuffers
	/// </summary>
	public class EPropertyBufferCollection : EObjectBase
	{
		private int _handle;
		private LanvaVan.Renteria.Apk.FunctionCallLayer _fcl;
		private const int	index_addBufferParameter= 0;
		private const int	index_removeBufferParameter = 1;
		private const int	index_Count             = 2;
		private const int	index_execute_store     = 255;

		/// <summary>
		/// Creates a PropertyBufferCollection
		/// </summary>
		/// <param name="fcl">Reference to the function call layer</param>
		/// <param name="handle">Handle to the embedded object</param>
		public EPropertyBufferCollection(LanvaVan.Renteria.Apk.FunctionCallLayer fcl, int handle)
		{
			_handle = handle;
			_fcl = fcl;
			// Holds a reference on the call layer until OnFinalRelease with disposing set drops
			// it.
			_fcl.AddRef();
		}

		
		/// <summary>
		/// Releases the embedded object and the function call layer.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void OnFinalRelease(bool disposing)
		{
			// The embedded release runs even on the finalizer path; the call layer is released
			// only when disposing.
			if (_handle != 0)
				ReleaseEmbObject();
			if (disposing)
			{
				if (_fcl != null)
					_fcl.Release();
				_fcl = null;
			}
		}

		private int ReleaseEmbObject()
		{
			int methodId = 0;
			object[] paramsCall = new object[2];
			paramsCall[0] = _handle;
			paramsCall[1] = methodId;
			// If the call layer is already shut down, the firmware call is skipped but the handle
			// is still cleared, so a second release does nothing.
			if (_fcl.IsInitialized) 
			{
				_fcl.CallEmbeddedFunction(18, 88, ref paramsCall);
			}
			_handle = 0;
			// Returns the method ID slot unchanged when the call was skipped (0).
			return Convert.ToInt32(paramsCall[1]);
		}

		/// <summary>
		/// Store the data in all the PropertyBuffers
		/// </summary>
		public void Store()
		{
			// Index 255 on the set function runs the store for every contained buffer.
			int index = index_execute_store;

			EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
			EmbValue val = new EmbValue(0); 
			
			object[] paramsCall = new object[4];
			paramsCall[0] = _handle;
			paramsCall[1] = index;
			paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
			paramsCall[3] = (int) rc;

			_fcl.CallEmbeddedFunction(18, 90, ref paramsCall);			
			rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
			if (rc != EmbRetVal.S_OK)
			{
				throw new ApkException("EPropertyBufferCollection.Store returns " + rc, rc);
			}			
		}

		/// <summary>
		/// Adds a PropertyBuffer
		/// </summary>
		public void Add(EPropertyBuffer propertyBuffer)
		{
			int index = index_addBufferParameter;

			EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
			// Only the handle is passed; the collection does not take a host reference on the
			// buffer, so the caller keeps it alive.
			EmbValue val = new EmbValue(propertyBuffer.Handle);
				
			object[] paramsCall = new object[4];
			paramsCall[0] = _handle;
			paramsCall[1] = index;
			paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
			paramsCall[3] = (int) rc;

			_fcl.CallEmbeddedFunction(18, 90, ref paramsCall);			
			rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
			if (rc != EmbRetVal.S_OK)
			{
				throw new ApkException("EPropertyBufferCollection.Add returns " + rc, rc);
			}			
		}

		/// <summary>
		/// Removes a PropertyBuffer
		/// </summary>
		public void Remove(EPropertyBuffer propertyBuffer)
		{
			int index = index_removeBufferParameter;

			EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
			EmbValue val = new EmbValue(propertyBuffer.Handle);
				
			object[] paramsCall = new object[4];
			paramsCall[0] = _handle;
			paramsCall[1] = index;
			paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
			paramsCall[3] = (int) rc;

			_fcl.CallEmbeddedFunction(18, 90, ref paramsCall);			
			rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
			if (rc != EmbRetVal.S_OK)
			{
				throw new ApkException("EPropertyBufferCollection.Remove returns " + rc, rc);
			}			
		}

		/// <summary>
		/// Gets number of PropertyBuffers.
		/// </summary>
		public int Count
		{
			get
			{
				int index = index_Count;

				EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
				// Starts with a 64-bit zero, so the byte slot is large enough for what the
				// firmware writes back.
				EmbValue val = new EmbValue(0ul);
				
				object[] paramsCall = new object[4];
				paramsCall[0] = _handle;
				paramsCall[1] = index;
				paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
				paramsCall[3] = (int) rc;
				_fcl.CallEmbeddedFunction(18, 89, ref paramsCall);			
				rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
				if (rc != EmbRetVal.S_OK)
				{
					throw new ApkException("EPropertyBuffer.get_ElementSize returns " + rc, rc);
				}			
				val.Parse(paramsCall[2]);		//convert data into correct type and store it	
				return val.intVal;
			}
		}

		/// <summary>
		/// Gets the handle to the embedded EmbPropertyBufferCollection object.
		/// </summary>
		public override int Handle
		{
			get
			{
				return _handle;
			}
		}

		/// <summary>
		/// Gets the FunctionCallLayer object to which this embedded object is (indirectly) connected.
		/// </summary>
		internal LanvaVan.Renteria.Apk.FunctionCallLayer FunctionCallLayer
		{
			get
			{
				return _fcl;
			}
		}
	}
}
