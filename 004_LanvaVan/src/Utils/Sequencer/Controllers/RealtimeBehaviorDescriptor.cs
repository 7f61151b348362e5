using System;
using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Controllers
{
	/// <summary>
	/// Describes a realtime behavior of a command: which provider class shows it and which
	/// controls that provider needs. Commands keep their descriptors (and save them with the
	/// procedure); the view creates the providers from them when a measurement starts.
	/// </summary>
	[Serializable]
	public class RealtimeBehaviorDescriptor
	{
		private readonly List<RealtimeBehaviorControl> _realtimeBehaviorControls = new List<RealtimeBehaviorControl>();

		/// <summary>
		/// The RealtimeBehaviorProvider subclass; it has a constructor taking the command.
		/// </summary>
		public Type RealtimeBehaviorProviderType { get; set; }

		public List<RealtimeBehaviorControl> RealtimeBehaviorControls
		{
			get { return _realtimeBehaviorControls; }
		}

		public RealtimeBehaviorProvider CreateRealtimeBehaviorProvider(IExecCommand command)
		{
			return (RealtimeBehaviorProvider)Activator.CreateInstance(RealtimeBehaviorProviderType, command);
		}
	}
}
