/*
 * Base for host-side proxies of an embedded monitor object. It registers the monitor's set and get
 * function ids with EmbObjectBase. Release, method-pointer lookups, data dumping and starting are
 * each carried out as a single GetValue call whose index selects the operation.
 */
using System.Diagnostics;

namespace LanvaVan.Renteria.Monitors
{
	public abstract class EMonitorBase : EmbObjectBase
	{
		/// <summary>
		/// Operation codes for GetValue; each of 200 to 204 selects one monitor request.
		/// </summary>
		private const int Index_Get_PointerToGetValue	= 200;
		private const int Index_Get_PointerToSetValue	= 201;
		private const int Index_Get_Release				= 202;
		private const int Index_Get_DumpData			= 203;
		private const int Index_Get_Start				= 204;

		protected EMonitorBase( int handle, Apk.FunctionCallLayer fcl )
			: base( handle, fcl )
		{
			InitializeIndices( FGH.AST.GroupId, FGH.AST.FunctionId.Monitor_SetValue, FGH.AST.FunctionId.Monitor_GetValue );
		}

		protected EMonitorBase( Apk.FunctionCallLayer fcl )
			: this( 0, fcl )
		{ }
		#region Overriden methods

		/// <summary>
		/// Release is sent as GetValue request 202, and the handle is then written to debug output
		/// as eight hex digits.
		/// </summary>
		protected override void ReleaseEmbeddedObjects()
		{
			GetValue( Index_Get_Release );
			Debug.WriteLine("Release( MonitorHandle=0x" + this.Handle.ToString("x8") + " )");
		}

		public override int PointerToMySetValueMethod
		{
			get
			{
				return GetValue( Index_Get_PointerToSetValue ).intVal;
			}
		}

		public override int PointerToMyGetValueMethod
		{
			get
			{
				return GetValue( Index_Get_PointerToGetValue ).intVal;
			}
		}		
		#endregion

		public void DumpData()
		{
			GetValue( Index_Get_DumpData );
		}
		
		public void Start()
		{
			GetValue( Index_Get_Start );
		}
	}
}
