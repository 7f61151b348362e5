using System;

namespace LanvaVan.Renteria
{
	#region class OnOffChangeEventArgs

	/// <summary>
	/// Event arguments passed to a <see cref="PostOnOffChangeFunctionality.Changed">event</see> that is raised
	/// after a <see cref="PostOnOffChangeFunctionality">HMeasPrim instance</see> switched ON or OFF.
	/// </summary>
	public class OnOffChangeEventArgs : EventArgs
	{
		private OnOff _onOff;

		/// <summary>
		/// Constructor that set the passed value.
		/// </summary>
		/// <param name="value">The value of the ON/OFF status.</param>
		public OnOffChangeEventArgs( OnOff value )
		{
			_onOff = value;
		}

		/// <summary>
		/// Gets and sets the ON/OFF status.
		/// </summary>
		public OnOff OnOff
		{
			get
			{
				return _onOff;
			}
			// Settable, so handlers can change the status seen by later handlers.
			set
			{
				_onOff = value;
			}
		}
	}

	#endregion
}
