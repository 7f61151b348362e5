using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Controllers
{
	/// <summary>
	/// Shows one realtime behavior of a command during a measurement. The controller hands it the
	/// controls of its descriptor (AttachBehavior), the provider then follows the command (Attach)
	/// until the controller lets it go (ReleaseBehavior).
	/// </summary>
	public abstract class RealtimeBehaviorProvider
	{
		private readonly IExecCommand _command;
		private List<object> _controls;

		protected RealtimeBehaviorProvider(IExecCommand command)
		{
			_command = command;
		}

		public IExecCommand Command
		{
			get { return _command; }
		}

		/// <summary>
		/// The controller that created this provider.
		/// </summary>
		public IRealtimeBehaviorController Parent { get; set; }

		/// <summary>
		/// The controls, in the order of the descriptor's RealtimeBehaviorControls; null while the
		/// provider is not attached.
		/// </summary>
		public List<object> Controls
		{
			get { return _controls; }
		}

		public void AttachBehavior(List<object> controls)
		{
			_controls = controls;
			Attach();
		}

		public void ReleaseBehavior()
		{
			Release();
			_controls = null;
		}

		/// <summary>
		/// Subscribes to the command; called once the controls are there.
		/// </summary>
		protected virtual void Attach()
		{
		}

		/// <summary>
		/// Undoes Attach; the controls are still there.
		/// </summary>
		protected virtual void Release()
		{
		}
	}
}
