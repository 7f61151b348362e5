using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Controllers
{
	///<summary>Controls the providers of realtime behavior.</summary>
	public interface IRealtimeBehaviorController
	{
		///<summary>Creates a provider for the given descriptor and attaches it to the command.</summary>
		RealtimeBehaviorProvider CreateAndAttachProvider(IExecCommand command, RealtimeBehaviorDescriptor descriptor);
		///<summary>Releases the given provider.</summary>
		void ReleaseProvider(RealtimeBehaviorProvider provider);
		///<summary>Gets the providers.</summary>
		IList<RealtimeBehaviorProvider> Providers {get;}
	}
}
