using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Monitors
{
	/// <summary>
	/// Implements the ADC164 monitor.
	/// </summary>
	public class EMonitorAdc164 : EMonitorBase
	{
		/// <summary>
		/// Same object kind as the other monitors; type 2 selects the ADC164 monitor.
		/// </summary>
		private const short EmbeddedObject_Monitor = 12;
		private const short MonitorType_Adc164 = 2;

		private const int Index_GetSet_EISampler = 50;
		private const int Index_GetSet_Buffer = 51;
		private const int Index_GetSet_Options = 52;
		/// <summary>
		/// Read-only: no setter uses this index, unlike the three handle indices above.
		/// </summary>
		private const int Index_Get_NrOfPoints = 53;

		/// <summary>
		/// Wraps an existing handle; unlike the other constructor, it makes no CreateEmbeddedObject
		/// call.
		/// </summary>
		public EMonitorAdc164(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
		}

		public EMonitorAdc164(FunctionCallLayer fcl)
			: this(0, fcl)
		{
			// Replaces the handle 0 passed to base with the handle of the newly created monitor.
			_handle = CreateEmbeddedObject(EmbeddedObject_Monitor,
				MonitorType_Adc164);
		}

		/// <summary>
		/// Handle to the EI Sampler object.
		/// </summary>
		public int EISamplerHandle
		{
			get { return GetValue(Index_GetSet_EISampler).intVal; }
			set { SetValue(Index_GetSet_EISampler, value); }
		}

		/// <summary>
		/// Handle to the property buffer the monitor results will be stored in.
		/// </summary>
		public int PropertyBufferHandle
		{
			get { return GetValue(Index_GetSet_Buffer).intVal; }
			set { SetValue(Index_GetSet_Buffer, value); }
		}

		/// <summary>
		/// Handle to the options object.
		/// </summary>
		public int OptionsHandle
		{
			get { return GetValue(Index_GetSet_Options).intVal; }
			set { SetValue(Index_GetSet_Options, value); }
		}

		/// <summary>
		/// Number of points sampled by the monitor.
		/// </summary>
		public uint NumberOfSampledPoints
		{
			get { return GetValue(Index_Get_NrOfPoints).uint32; }
		}
	}
}
