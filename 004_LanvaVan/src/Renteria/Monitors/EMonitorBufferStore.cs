using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Monitors
{
	/// <summary>
	/// Implements the buffer-store monitor.
	/// </summary>
	public class EMonitorBufferStore : EMonitorBase
	{
		/// <summary>
		/// Object kind 12 is shared by every monitor wrapper; monitor type 8 selects the
		/// buffer-store monitor.
		/// </summary>
		private const short EmbeddedObject_Monitor = 12;
		private const short MonitorType_BufferStore = 8;

		private const int Index_GetSet_Buffer = 70;
		private const int Index_Get_NrOfPoints = 71;

		public EMonitorBufferStore(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
		}

		public EMonitorBufferStore(FunctionCallLayer fcl)
			: this(0, fcl)
		{
			// Base starts with handle 0, which the handle returned for the created object then
			// replaces.
			_handle = CreateEmbeddedObject(EmbeddedObject_Monitor,
										   MonitorType_BufferStore);
		}

		/// <summary>
		/// Handle to the property buffer the monitor result will be stored in.
		/// </summary>
		public int PropertyBufferHandle
		{
			get { return GetValue(Index_GetSet_Buffer).IntValue; }
			set { SetValue(Index_GetSet_Buffer, value); }
		}

		/// <summary>
		/// Number of points stored by the monitor.
		/// </summary>
		public uint NumberOfStoredPoints
		{
			get { return GetValue(Index_Get_NrOfPoints).UInt32Value; }
		}
	}
}
