using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Controllers
{
	///<summary>Support for realtime behaviour through attribute descriptors</summary>
	public interface IRealtimeBehaviorSupport
	{
		///<summary>Gets the list of RealtimeBehaviorDescriptors, which describe additional behavior</summary>
		IList<RealtimeBehaviorDescriptor> RealtimeBehaviorDescriptors {get;}
	}
}
