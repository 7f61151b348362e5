using System;

namespace LanvaVan.Utils.Sequencer.Controllers
{
	/// <summary>
	/// A control a realtime behavior works on during a measurement: the kind of control (Type)
	/// and the role it is found under in the view (Role).
	/// </summary>
	[Serializable]
	public class RealtimeBehaviorControl
	{
		public Type Type { get; set; }

		public string Role { get; set; }

		/// <summary>
		/// Whether other behaviors may use the same control.
		/// </summary>
		public bool CanShare { get; set; }

		/// <summary>
		/// Whether the view may create the control when it has none for the role.
		/// </summary>
		public bool CanCreate { get; set; }

		/// <summary>
		/// Whether a created control stays in the view after the measurement.
		/// </summary>
		public bool Persistent { get; set; }
	}
}
