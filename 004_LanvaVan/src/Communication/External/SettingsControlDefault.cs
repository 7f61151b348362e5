using System;
using System.Windows.Forms;

using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
	public partial class SettingsControlDefault : SettingsControlBase
	{
		/// <summary>
		/// InitializeComponent must run before Settings is assigned, because OnSettingsChanged
		/// writes into tbName.
		/// </summary>
		public SettingsControlDefault(SettingsTable settings)
		{
			InitializeComponent();
			Settings = settings;
		}

		protected override void OnSettingsChanged(SettingsTable settings)
		{
			tbName.Text = String.Format("{0}", settings["Name"]);
		}

		protected override void OnSettingsRequested(SettingsTable settings)
		{
			settings["Name"] = tbName.Text;
		}

		public override string ValidateSettings()
		{
			string result = base.ValidateSettings();
			// A name that is empty or only whitespace is reported.
			if (String.IsNullOrEmpty(tbName.Text) || String.IsNullOrWhiteSpace(tbName.Text))
			{
				result += String.Format("\n\rInvalid {0}", labelName.Text);
			}
			return result;
		}
	}
}
