using System;
using LanvaVan.Utils;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Represents a property buffer that is created in the PC to collect module measured data. 
	/// </summary>
	[Serializable]
	public class HPropertyBuffer : HObjectBase
	{	
		/// <summary>
		/// Initializes a new instance of HPropertyBuffer
		/// </summary>
		public HPropertyBuffer()
		{
			
		}

		/// <summary>
		/// Initializes a new instance of HPropertyBuffer linked with an EI Property and a Bufer Parameter
		/// </summary>
		/// <param name="hProperty"></param>
		/// <param name="bufferParameter"></param>
		public HPropertyBuffer(HProperty hProperty, HBufferParameterBase bufferParameter)
		{
			_hProperty = hProperty;
			_linearBuffer = bufferParameter;
		}

		private HBufferParameterBase _linearBuffer;
		private HProperty _hProperty;

		#region Creating embedded object
		/// <summary>
		/// Creates and connects the embedded PropertyBuffer object. Also creates, and connects the
		/// LinearBuffer, the ScalarBuffer and (if needed) the EIProperty property. 
		/// </summary>
		/// <param name="fcl">Reference to the function call layer.</param>
		/// <returns>Handle of the embedded LinearBuffer</returns>
		public override int CreateTheEmbObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
		{
			// The factory's object is connected to this host, and then its local reference is
			// returned through Release at the end.
			EPropertyBuffer eobject = EObjectFactory.CreateEPropertyBuffer(fcl);
			ConnectWithEmbObject(eobject);

			if (_linearBuffer != null)
			{
				// The linear buffer must have its embedded parameter before its handle and element
				// size are written into the property buffer.
				_linearBuffer.CreateOrAddRefEmbObject(fcl);
				eobject.ElementSize = _linearBuffer.SizeOfElement;
				this.EPropertyBuffer.Buffer = _linearBuffer.EParameter;
			}

			if (_hProperty != null)
			{
				_hProperty.CreateOrAddRefEmbObject(fcl);
				this.EPropertyBuffer.EIProperty = _hProperty.EObjectBase;
			}

			return eobject.Release();
		}
		#endregion

		#region Releasing subocomponents
		/// <summary>
		/// Releases the LinearBuffer, ScalarBuffer and EIProperty.
		/// </summary>
		protected override void ReleaseSubComponents()
		{
			
			if (_linearBuffer != null)
				_linearBuffer.ReleaseConnection();

			if (_hProperty != null) 
				_hProperty.ReleaseConnection();
				
			base.ReleaseSubComponents();
		}
		#endregion

		#region Syncronization of Host and Embedded objects
		/// <summary>
		/// Transfers values from the embedded object to the host object.
		/// </summary>
		public override void SyncEmbeddedToHost()
		{
			EcoTrace.TraceVerbose("HPropertyBuffer.SyncEmbeddedToHost", null, "SyncEmbeddedToHost");
			// Throws if no BufferParameter was set.
			BufferParameter.SyncEmbeddedToHost();
			base.SyncEmbeddedToHost();
		}

		/// <summary>
		/// Transfers specified values from the embedded object to the host object.
		/// </summary>
		/// <param name="startIndex">First element in the buffer which should be synchronized.</param>
		/// <param name="nrofElements">Number of elements that should be synchronized</param>
		public void SyncEmbeddedToHost(int startIndex, int nrofElements)
		{
			BufferParameter.SyncEmbeddedToHost(startIndex, nrofElements);
		}
		
		/// <summary>
		/// Transfers values from the host object to the embedded object
		/// </summary>
		public override void SyncHostToEmbedded()
		{
			if (_hProperty != null) 
				_hProperty.SyncHostToEmbedded();			
			base.SyncHostToEmbedded();
		}
		#endregion

		#region Access to underlying objects
		/// <summary>
		/// Gets and sets the linear buffer
		/// </summary>
		public HBufferParameterBase BufferParameter
		{
			get
			{
				return _linearBuffer;
			}
			set
			{
				// The old buffer is released only while connected, because only then was a
				// reference taken on it.
				if (_linearBuffer != null && this.IsConnected)
					_linearBuffer.ReleaseConnection();

				_linearBuffer = value; 

				if (this.IsConnected)
				{
					// Assumes value is not null while connected; null here throws before the
					// embedded Buffer is detached.
					_linearBuffer.CreateOrAddRefEmbObject(this.EPropertyBuffer.FunctionCallLayer);
					((EPropertyBuffer) this.EObjectBase).ElementSize = _linearBuffer.SizeOfElement;
					this.EPropertyBuffer.Buffer = _linearBuffer.EParameter;
				}
			}
		}

		/// <summary>
		/// Gets or sets the HProperty (if present).
		/// </summary>
		public HProperty HProperty
		{
			get { return _hProperty; }
			set 
			{
				if (this.IsConnected)
				{
					// Release old, then connect new. Unlike the HECD DAC setter, re-assigning the
					// same property can briefly drop its count to zero.
					if (_hProperty != null) _hProperty.ReleaseConnection();
				}
				_hProperty = value;
				if (this.IsConnected)
				{
					if (_hProperty != null) 
					{
						_hProperty.CreateOrAddRefEmbObject(this.EPropertyBuffer.FunctionCallLayer);
						this.EPropertyBuffer.EIProperty = _hProperty.EObjectBase;
					}
				}
			}
		}

		/// <summary>
		/// Gets underlying EPropertyBuffer object.
		/// </summary>
		public EPropertyBuffer EPropertyBuffer
		{
			get 
			{
				return this.EObjectBase as EPropertyBuffer;
			}
		}
		#endregion
		#region PropertyBuffer properties
		/// <summary>
		/// Gets and sets number of elements stored in the embedded buffer.
		/// </summary>
		public int Count
		{
			get 
			{
				// Reports 0 and ignores writes while disconnected rather than throwing.
				if (!IsConnected) return 0;
				return this.EPropertyBuffer.Count; 
			}
			set 
			{
				if (!IsConnected) return;
				this.EPropertyBuffer.Count = value;
			}
		}
		#endregion

		/// <summary>
		/// Clears the specified list and reads the data array and the host size of the BufferParameter.
		/// </summary>
		/// <param name="list">The list that is cleared.</param>
		public void ConvertToCalculatedArray(IList<double> list)
		{
			// Clears the list and reads the buffer data and host size, but adds nothing to the
			// list.
			list.Clear();
			var x = this.BufferParameter.ValueAsArray;
			var sizehost = this.BufferParameter.SizeHost;
		}
	}
}
