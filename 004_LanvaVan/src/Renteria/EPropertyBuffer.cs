using System;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded object which contains what's need to store data in a buffer parameter
	/// </summary>
	public class EPropertyBuffer : EmbObjectBase
	{
		private const int	index_bufferParameter  = 0;
		private const int	index_elementSize   = 1;
		private const int	index_EIProperty = 2;
		private const int	index_Count         = 4;
		private const int	index_execute_store = 255;

		/// <summary>
		/// Initializes a new instance of EPropertyBuffer
		/// </summary>
		/// <param name="fcl">Reference to the function call layer</param>
		/// <param name="handle">Handle to the embedded object</param>
		public EPropertyBuffer(LanvaVan.Renteria.Apk.FunctionCallLayer fcl, int handle)
			: base(handle, fcl)
		{
			// Initialize function id indices
			InitializeIndices(18, 90, 89);
		}

		/// <summary>
		/// ReleaseEmbeddedObjects
		/// </summary>
		protected override void ReleaseEmbeddedObjects()
		{
			// 88 is the destructor function index, the same one EPropertyBufferCollection uses.
			ReleaseEmbeddedObject(88);
		}

		/// <summary>
		/// Gets or sets number of elements stored in the embedded buffer.
		/// </summary>
		public int Count
		{
			get { return GetValue(index_Count).intVal; }
			set { SetValue(index_Count, new EmbValue(value)); }
		}

		/// <summary>
		/// Store the data in the PropertyBuffer
		/// </summary>
		public void Store()
		{
			// Writing to index 255 starts the store in the firmware; the value written is ignored
			// by this code.
			SetValue(index_execute_store, 0);
		}

		/// <summary>
		/// Gets or Sets Linearbuffer.
		/// </summary>
		public EParameter Buffer
		{
			get
			{
				EmbValue val = new EmbValue(0);
				int index = index_bufferParameter;

				EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
				object[] paramsCall = new object[4];
				paramsCall[0] = _handle;
				paramsCall[1] = index;
				// The firmware exchanges values as raw bytes; slot 2 is both input and output.
				paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
				paramsCall[3] = (int) rc;
				_fcl.CallEmbeddedFunction(18, 89, ref paramsCall);			
				rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
				if (rc != EmbRetVal.S_OK)
				{
					throw new ApkException("EPropertyBuffer.get_Buffer returns " + rc, rc);
				}			
				val.Parse(paramsCall[2]);		//convert data into correct type and store it	
				int bufferParameterAsInt = val.intVal;
				// A zero handle means no buffer parameter is attached, so null is returned and no
				// wrapper is made around handle 0.
				if (bufferParameterAsInt == 0)
					return null;
				return new EParameter(bufferParameterAsInt, this._fcl);
			}
			set
			{
				int index = index_bufferParameter;

				EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
				EmbValue val;
				// Null is sent as handle 0, which detaches the buffer parameter.
				if (value == null)
					val = new EmbValue(0);
				else
					val = new EmbValue(value.Handle);
				
				object[] paramsCall = new object[4];
				paramsCall[0] = _handle;
				paramsCall[1] = index;
				paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
				paramsCall[3] = (int) rc;

				_fcl.CallEmbeddedFunction(18, 90, ref paramsCall);			
				rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
				if (rc != EmbRetVal.S_OK)
				{
					throw new ApkException("EPropertyBuffer.set_TestValue returns " + rc, rc);
				}			
			}
		}
		/// <summary>
		/// Gets or Sets ElementSize.
		/// </summary>
		public int ElementSize
		{
			get { return GetValue(index_elementSize).intVal; }
			set { SetValue(index_elementSize, new EmbValue(value)); }
		}

		/// <summary>
		/// Sets PropertyBuffer.
		/// </summary>
		public EObjectBase EIProperty
		{
			set
			{
				int index = index_EIProperty;

				EmbRetVal rc = EmbRetVal.E_DEFAULT_INIT;
				EmbValue val;
				// Null is sent as handle 0, which detaches the property.
				if (value == null)
					val = new EmbValue(0);
				else
					val = new EmbValue(value.Handle);
				
				object[] paramsCall = new object[4];
				paramsCall[0] = _handle;
				paramsCall[1] = index;
				paramsCall[2] = val.allBytes;		//data needs to be in bytes to pass type methodInput
				paramsCall[3] = (int) rc;

				_fcl.CallEmbeddedFunction(18, 90, ref paramsCall);			
				rc = (EmbRetVal) Convert.ToInt32(paramsCall[3]);  //evaluate return value
				if (rc != EmbRetVal.S_OK)
				{
					throw new ApkException("EPropertyBuffer.set_EIProperty returns " + rc, rc);
				}			
			}
		}
	}
}
