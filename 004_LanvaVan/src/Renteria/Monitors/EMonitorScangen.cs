using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Monitors
{
	/// <summary>
	/// Implements the scan-generator monitor.
	/// </summary>
	public class EMonitorScangen : EMonitorBase
	{
		private const short EmbeddedObject_Monitor = 12;
		private const short MonitorType_Scangen = 3;

		private const int Index_GetSet_Scangen = 60;
		private const int Index_Get_NrZeroCrossingsRemaining = 63;
		/// <summary>
		/// Both counters are read as 16-bit words, so each stays within 0 to 65535, and neither has
		/// a setter.
		/// </summary>
		private const int Index_Get_NrVerticesRemaining = 64;

		public EMonitorScangen(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
		}

		public EMonitorScangen(FunctionCallLayer fcl)
			: this(0, fcl)
		{
			// Replaces the handle 0 given to base; type 3 selects the scan-generator monitor.
			_handle = CreateEmbeddedObject(EmbeddedObject_Monitor,
										   MonitorType_Scangen);
		}

		/// <summary>
		/// Handle to the scan-generator object monitored by this monitor.
		/// </summary>
		public int ScangenHandle
		{
			get { return GetValue(Index_GetSet_Scangen).intVal; }
			set { SetValue(Index_GetSet_Scangen, value); }
		}

		/// <summary>
		/// Remaining number of zero-crossings.
		/// </summary>
		public ushort NrZeroCrossingsRemaining
		{
			get { return GetValue(Index_Get_NrZeroCrossingsRemaining).wordVal; }
		}

		/// <summary>
		/// Remaining number of vertices.
		/// </summary>
		public ushort NrVerticesRemaining
		{
			get { return GetValue(Index_Get_NrVerticesRemaining).wordVal; }
		}
	}
}
