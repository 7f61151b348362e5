using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// ATS reached over the instrument's ISA bus.
	/// </summary>
	public class EAtsIsa : EAtsBase
	{
		public EAtsIsa(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.AtsAst.GroupId, FGH.AtsAst.FunctionId.SetValue, FGH.AtsAst.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.AtsAst.FunctionId.CreateIsaAts);
		}
	}
}
