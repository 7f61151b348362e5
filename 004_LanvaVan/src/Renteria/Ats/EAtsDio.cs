using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// ATS reached over a DIO connector (modules such as the PowerPStat hang on the DIO, not on
	/// the ISA bus). The embedded object drives the lines of the DIO object handed in.
	/// </summary>
	public class EAtsDio : EAtsBase
	{
		/// <summary>
		/// Value id taking the handle of the embedded DIO object.
		/// </summary>
		private const int Ats_SetDioHandle = 30;

		public EAtsDio(HDio hdio, FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.AtsAdk.GroupIdAtsAdk, (short)FGH.EmbeddedObjectViaEcdFgh.FunctionId.SetValue, (short)FGH.EmbeddedObjectViaEcdFgh.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.AtsAdk.FunctionId.CreateDioAts);
			try
			{
				SetValue(Ats_SetDioHandle, hdio.Handle);
			}
			catch
			{
				Release();
				throw;
			}
		}
	}
}
