/*
 * Monitor whose embedded counterpart stores values into a property buffer. While the monitor is
 * connected, the embedded EMonitorBufferStore's PropertyBufferHandle mirrors the linked
 * HPropertyBufferContainer's Handle, or 0 when no buffer is linked. When not connected, the link
 * is kept only on the host, and CreateSubComponents later creates the buffer's embedded object and
 * sends its handle. Release and both sync directions handle the buffer first and then call the
 * base.
 */
using System;



namespace LanvaVan.Renteria.Monitors
{
	/// <summary>
	/// Monitor which stores values into a HPropertyBuffer object.
	/// </summary>
	[Serializable] 
	public class MonitorBufferStore : MonitorBase
	{
		#region Fields
		
		private HPropertyBufferContainer _hPropertyBuffer;

		#endregion

		#region Constructors

		public MonitorBufferStore()
			:base()
		{ }
		
		#endregion
		#region Properties

		/// <summary>
		/// The HPropertyBuffer object associated with this monitor.
		/// </summary>
		public HPropertyBufferContainer HPropertyBuffer
		{
			get { return _hPropertyBuffer; }
			set 
			{
				// The old buffer's connection is released before the buffer is replaced. The new
				// buffer gets its embedded object on the monitor's own FunctionCallLayer before
				// its Handle is sent.
				if( IsConnected && _hPropertyBuffer != null )
					_hPropertyBuffer.ReleaseConnection();
				
				_hPropertyBuffer = value;

				if( IsConnected && _hPropertyBuffer != null )
					_hPropertyBuffer.CreateOrAddRefEmbObject(this.EMonitorBufferStore.FunctionCallLayer);

				SetEmbeddedPropertyBuffer( _hPropertyBuffer );
			}
		}

		internal EMonitorBufferStore EMonitorBufferStore
		{
			// The as cast gives null if the embedded object is of another type.
			get { return this.EMonitorBase as EMonitorBufferStore; }
		}

		public uint NumberOfStoredPoints
		{
			get { return this.EMonitorBufferStore.NumberOfStoredPoints; }
		}
		#endregion

		#region Methods

		private void SetEmbeddedPropertyBuffer( HPropertyBufferContainer hPropertyBuffer )
		{
			if( ! IsConnected )
				return;

			if( hPropertyBuffer != null )
				this.EMonitorBufferStore.PropertyBufferHandle = hPropertyBuffer.Handle;
			else
				this.EMonitorBufferStore.PropertyBufferHandle = 0;
		}
		#endregion
		#region Overridden methods

		protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
		{
			return new EMonitorBufferStore( fcl );
		}

		protected override void CreateSubComponents(Apk.FunctionCallLayer fcl)
		{
			// The buffer's embedded object must exist before its Handle can be passed on.
			if( this.HPropertyBuffer != null )
				this.HPropertyBuffer.CreateOrAddRefEmbObject( fcl );

			SetEmbeddedPropertyBuffer( this.HPropertyBuffer );
			
			base.CreateSubComponents (fcl);
		}

		protected override void ReleaseSubComponents()
		{
			if( this.HPropertyBuffer != null )
				this.HPropertyBuffer.ReleaseConnection();
			
			SetEmbeddedPropertyBuffer( null );

			base.ReleaseSubComponents ();
		}

		public override void SyncEmbeddedToHost()
		{
			if( this.HPropertyBuffer != null )
				this.HPropertyBuffer.SyncEmbeddedToHost();
			
			base.SyncEmbeddedToHost ();
		}

		public override void SyncHostToEmbedded()
		{
			if( this.HPropertyBuffer != null )
				this.HPropertyBuffer.SyncHostToEmbedded();
			
			base.SyncHostToEmbedded ();
		}
		#endregion
	}
}
