using System;
using System.Windows.Forms;

using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
	/// <summary>
	/// Base of the controls that edit the settings table of an external device. Assigning Settings
	/// shows the table in the control (OnSettingsChanged); reading Settings first writes the
	/// control's fields back into the table (OnSettingsRequested).
	/// </summary>
	public class SettingsControlBase : UserControl
	{
		private SettingsTable _settings;

		public SettingsTable Settings
		{
			get
			{
				if (_settings != null)
				{
					OnSettingsRequested(_settings);
				}
				return _settings;
			}
			set
			{
				_settings = value;
				if (_settings != null)
				{
					OnSettingsChanged(_settings);
				}
			}
		}

		/// <summary>
		/// Shows the values of the table in the control.
		/// </summary>
		protected virtual void OnSettingsChanged(SettingsTable settings)
		{
		}

		/// <summary>
		/// Writes the values of the control into the table.
		/// </summary>
		protected virtual void OnSettingsRequested(SettingsTable settings)
		{
		}

		/// <summary>
		/// Gives one line (starting with a new line) for each invalid field; empty when all are
		/// valid.
		/// </summary>
		public virtual string ValidateSettings()
		{
			return String.Empty;
		}
	}
}
