/*
 * Base for host-side level objects that wrap an embedded object identified by an integer handle.
 * The constructor registers the level set and get function ids with the handler base. Release,
 * data dumps and method-pointer queries are all routed through GetValue with fixed indices 200 to
 * 205.
 */
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
#pragma warning disable 1591

namespace LanvaVan.Renteria.Levels
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class ELevelBase
	: EFunctionHandler
	{
		private const int Index_Get_PointerToGetValue = 200;
		private const int Index_Get_PointerToSetValue = 201;
		private const int Index_Get_Release = 202;
		private const int Index_Get_DumpData = 205;

		protected ELevelBase(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
			InitializeIndices(FGH.AST.GroupId, FGH.AST.FunctionId.Level_SetValue, FGH.AST.FunctionId.Level_GetValue);
		}

		protected ELevelBase(FunctionCallLayer fcl)
			: this(0, fcl)
		{
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue(Index_Get_Release);
			// The handle is cleared only after the release request has used it, so later reads of
			// Handle return 0 before the base release runs.
			_handle = 0;
			base.ReleaseEmbeddedObjects();
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(Index_Get_PointerToSetValue).intVal; }
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(Index_Get_PointerToGetValue).intVal; }
		}

		public override void DumpData()
		{
			GetValue(Index_Get_DumpData);
		}
		
		public uint TimeStamp
		{
			// TimeStamp always reads 0 and discards anything written to it.
			get { return 0; }
			set { }  // same as default value
		}

		public override int Handle
		{
			get { return _handle; }
		}
  	}
}
