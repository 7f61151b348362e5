using LanvaVan.Renteria.Apk;
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Base for the filter and integrator modules. Both use the FI20 group, with get and set ids 16
	/// and 17 and create id 21.
	/// </summary>
	public abstract class FI20 : ERenteriaModuleBase
	{
		internal FI20(FunctionCallLayer fcl) : base( fcl )
		{
			// The group and the get and set ids must be set before the create call below, which
			// goes through them.
			base.InitializeIndices(
				FGH.GroupId.FI20,
				FGH.FI20.FunctionId.SetValue,
				FGH.FI20.FunctionId.GetValue);
			// The create call is issued only once, so every later GetValue and SetValue targets
			// this handle.
			_handle = base.CreateEmbeddedObject(FGH.FI20.FunctionId.Create);
		}

        public enum ValueId
        {
            FI20_Get_Release = 1,
            FI20_GetSet_FilterControl = 2,
            FI20_GetSet_IntegratorControl = 3,
            FI20_Set_IntegratorReset = 4,
            FI20_GetSet_Discharge = 6,
            FI20_GetSet_ResetDelay = 7,
            FI20_GetSet_ADChannel = 8,
            FI20_Get_OffsetSample = 9,
            FI20_GetSet_IntegratorDrift = 11,
            FI20_Get_FunctionPointerGetValue = 200,
            FI20_Get_FunctionPointerSetValue = 201,
            FI20_Set_DumpData = 202,
        }

		#region Implementation

		/// <summary>
		/// FI20 releases itself also on Release, see C++ Class. That's why we save us the effort to call Release explicitly.
		/// Note: On the other hand: If Release is called, Handle is 0, GetValue throws an exception.
		/// </summary>
		protected override void ReleaseEmbeddedObjects()
		{
			// Reading the release value makes the firmware object release itself. No separate
			// Release call follows, because after release the handle is 0 and further calls throw.
			GetValue((short)ValueId.FI20_Get_Release);
		}
		#endregion

		public override int PointerToMyGetValueMethod
		{
			get
			{
				// Both pointers are read from the firmware object, so they are valid only while
				// the handle is live.
				return GetValue((short)ValueId.FI20_Get_FunctionPointerGetValue).intVal;
			}
		}

		public override int PointerToMySetValueMethod
		{
			get
			{
				return GetValue((short)ValueId.FI20_Get_FunctionPointerSetValue).intVal;
			}
		}
	}
}
