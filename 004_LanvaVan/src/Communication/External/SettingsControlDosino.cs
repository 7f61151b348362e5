/*
 * Edits a four-port device's settings table through fixed controls: name, parallel flag, and for
 * each port a rate, an active flag and a role, plus tube length and diameter for ports 1 to 3. The
 * OutPort, InPort and SpecPort keys each hold a port number from 1 to 4. OnSettingsChanged turns
 * those numbers into combo selections and OnSettingsRequested turns the selections back into
 * numbers. ValidateSettings reports rates outside 0.01–166, repeated roles, and dosing or fill
 * ports left inactive. OnSettingsRequested itself rejects nothing.
 */
using System;
using System.Windows.Forms;

using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
	public partial class SettingsControlDosino: SettingsControlBase
	{
		public SettingsControlDosino(SettingsTable settings)
		{
			// InitializeComponent runs first so the controls exist before the table is handed to
			// the base Settings property.
			InitializeComponent();
			Settings = settings;
		}

		protected override void OnSettingsChanged(SettingsTable settings)
		{
			tbName.Text = String.Format("{0}", settings["Name"]);

			// These casts unbox. ParallelOperation and the PortNUsed keys must hold boxed bools
			// and the port keys boxed ints, or an InvalidCastException is thrown.
			cbParallel.Checked = (bool)settings["ParallelOperation"];

			// The #.0 format shows one decimal and drops a leading zero: 20 shows as 20.0 and 0.5
			// as .5.
			tbDiameter1.Text = String.Format("{0:#.0}", settings["Port1TubeDiameter"]);
			tbLength1.Text = String.Format("{0:#.0}", settings["Port1TubeLength"]);
			tbRate1.Text = String.Format("{0:#.0}", settings["Port1Rate"]);
			cbActive1.Checked = (bool)settings["Port1Used"];

			tbDiameter2.Text = String.Format("{0:#.0}", settings["Port2TubeDiameter"]);
			tbLength2.Text = String.Format("{0:#.0}", settings["Port2TubeLength"]);
			tbRate2.Text = String.Format("{0:#.0}", settings["Port2Rate"]);
			cbActive2.Checked = (bool)settings["Port2Used"];

			tbDiameter3.Text = String.Format("{0:#.0}", settings["Port3TubeDiameter"]);
			tbLength3.Text = String.Format("{0:#.0}", settings["Port3TubeLength"]);
			tbRate3.Text = String.Format("{0:#.0}", settings["Port3Rate"]);
			cbActive3.Checked = (bool)settings["Port3Used"];

			tbRate4.Text = String.Format("{0:#.0}", settings["Port4Rate"]);
			cbActive4.Checked = (bool)settings["Port4Used"];

			// Combo index 0 to 3 means Dosing, Fill, Special, None, checked in that order, so a
			// port named by both OutPort and InPort shows as Dosing. Example: OutPort 2, InPort 1,
			// SpecPort 4 select Fill, Dosing, None, Special for ports 1 to 4.
			if ((int)settings["OutPort"] == 1) cbRole1.SelectedIndex = 0;
			else if ((int)settings["InPort"] == 1) cbRole1.SelectedIndex = 1;
			else if ((int)settings["SpecPort"] == 1) cbRole1.SelectedIndex = 2;
			else cbRole1.SelectedIndex = 3;
			if ((int)settings["OutPort"] == 2) cbRole2.SelectedIndex = 0;
			else if ((int)settings["InPort"] == 2) cbRole2.SelectedIndex = 1;
			else if ((int)settings["SpecPort"] == 2) cbRole2.SelectedIndex = 2;
			else cbRole2.SelectedIndex = 3;
			if ((int)settings["OutPort"] == 3) cbRole3.SelectedIndex = 0;
			else if ((int)settings["InPort"] == 3) cbRole3.SelectedIndex = 1;
			else if ((int)settings["SpecPort"] == 3) cbRole3.SelectedIndex = 2;
			else cbRole3.SelectedIndex = 3;
			if ((int)settings["OutPort"] == 4) cbRole4.SelectedIndex = 0;
			else if ((int)settings["InPort"] == 4) cbRole4.SelectedIndex = 1;
			else if ((int)settings["SpecPort"] == 4) cbRole4.SelectedIndex = 2;
			else cbRole4.SelectedIndex = 3;
		}

		/// <summary>
		/// Out-of-range rates are written exactly as typed, and only unparsable text is replaced,
		/// so range checks happen only in ValidateSettings.
		/// </summary>
		protected override void OnSettingsRequested(SettingsTable settings)
		{
			settings["Name"] = tbName.Text;

			settings["ParallelOperation"] = cbParallel.Checked;

			float value;
			// Unparsable text falls back to 2.0 mm diameter, 330.0 mm length and a rate of 20.0.
			// These fallbacks are stored as doubles, while parsed values are floats.
			settings["Port1TubeDiameter"] = float.TryParse(tbDiameter1.Text, out value) ? value : 2.0;
			settings["Port1TubeLength"] = float.TryParse(tbLength1.Text, out value) ? value : 330.0;
			settings["Port1Rate"] = float.TryParse(tbRate1.Text, out value) ? value : 20.0;
			settings["Port1Used"] = cbActive1.Checked;

			settings["Port2TubeDiameter"] = float.TryParse(tbDiameter2.Text, out value) ? value : 2.0;
			settings["Port2TubeLength"] = float.TryParse(tbLength2.Text, out value) ? value : 330.0;
			settings["Port2Rate"] = float.TryParse(tbRate2.Text, out value) ? value : 20.0;
			settings["Port2Used"] = cbActive2.Checked;

			settings["Port3TubeDiameter"] = float.TryParse(tbDiameter3.Text, out value) ? value : 2.0;
			settings["Port3TubeLength"] = float.TryParse(tbLength3.Text, out value) ? value : 330.0;
			settings["Port3Rate"] = float.TryParse(tbRate3.Text, out value) ? value : 20.0;
			settings["Port3Used"] = cbActive3.Checked;

			settings["Port4Rate"] = float.TryParse(tbRate4.Text, out value) ? value : 20.0;
			settings["Port4Used"] = cbActive4.Checked;

			// Only ports with a role other than None write a key. A role that no port selects
			// keeps the value already in the table. If two ports pick the same role, the higher
			// port number is written last and wins.
			if (cbRole1.SelectedIndex == 0) settings["OutPort"] = 1;
			else if (cbRole1.SelectedIndex == 1) settings["InPort"] = 1;
			else if (cbRole1.SelectedIndex == 2) settings["SpecPort"] = 1;
			if (cbRole2.SelectedIndex == 0) settings["OutPort"] = 2;
			else if (cbRole2.SelectedIndex == 1) settings["InPort"] = 2;
			else if (cbRole2.SelectedIndex == 2) settings["SpecPort"] = 2;
			if (cbRole3.SelectedIndex == 0) settings["OutPort"] = 3;
			else if (cbRole3.SelectedIndex == 1) settings["InPort"] = 3;
			else if (cbRole3.SelectedIndex == 2) settings["SpecPort"] = 3;
			if (cbRole4.SelectedIndex == 0) settings["OutPort"] = 4;
			else if (cbRole4.SelectedIndex == 1) settings["InPort"] = 4;
			else if (cbRole4.SelectedIndex == 2) settings["SpecPort"] = 4;
		}

		public override string ValidateSettings()
		{
			// Each failed check appends its own \n\r-prefixed message to whatever the base class
			// returned.
			string result = base.ValidateSettings();
			if (String.IsNullOrEmpty(tbName.Text) || String.IsNullOrWhiteSpace(tbName.Text))
			{
				result += String.Format("\n\r {0} is invalid", labelName.Text);
			}
			float rate;
			// The bounds are inclusive and match the range shown in the rate labels. Text that
			// does not parse also fails.
			if (!float.TryParse(tbRate1.Text, out rate) || rate < 0.01 || rate > 166)
			{
				result += String.Format("\n\r{0} is invalid (port 1)", labelRate1.Text);
			}
			if (!float.TryParse(tbRate2.Text, out rate) || rate < 0.01 || rate > 166)
			{
				result += String.Format("\n\r{0} is invalid (port 2)", labelRate2.Text);
			}
			if (!float.TryParse(tbRate3.Text, out rate) || rate < 0.01 || rate > 166)
			{
				result += String.Format("\n\r{0} is invalid (port 3)", labelRate3.Text);
			}
			if (!float.TryParse(tbRate4.Text, out rate) || rate < 0.01 || rate > 166)
			{
				result += String.Format("\n\r{0} is invalid (port 4)", labelRate4.Text);
			}
			// Any two ports with the same selection, None included, add this message.
			if (cbRole1.SelectedIndex == cbRole2.SelectedIndex
				|| cbRole1.SelectedIndex == cbRole3.SelectedIndex
				|| cbRole1.SelectedIndex == cbRole4.SelectedIndex
				|| cbRole2.SelectedIndex == cbRole3.SelectedIndex
				|| cbRole2.SelectedIndex == cbRole4.SelectedIndex
				|| cbRole3.SelectedIndex == cbRole4.SelectedIndex)
			{
				result += "\n\rDuplicate roles specified";
			}
			// Dosing and fill roles need an active port, while a special port or None may stay
			// inactive. The combo text supplies the role name, as in "Fill port must be active
			// (port 1)".
			if (cbRole1.SelectedIndex == 0 || cbRole1.SelectedIndex == 1)
			{
				if (!cbActive1.Checked)
				{
					result += String.Format("\n\r{0} must be active (port 1)", cbRole1.Text);
				}
			}
			if (cbRole2.SelectedIndex == 0 || cbRole2.SelectedIndex == 1)
			{
				if (!cbActive2.Checked)
				{
					result += String.Format("\n\r{0} must be active (port 2)", cbRole2.Text);
				}
			}
			if (cbRole3.SelectedIndex == 0 || cbRole3.SelectedIndex == 1)
			{
				if (!cbActive3.Checked)
				{
					result += String.Format("\n\r{0} must be active (port 3)", cbRole3.Text);
				}
			}
			if (cbRole4.SelectedIndex == 0 || cbRole4.SelectedIndex == 1)
			{
				if (!cbActive4.Checked)
				{
					result += String.Format("\n\r{0} must be active (port 4)", cbRole4.Text);
				}
			}

			return result;
		}
	}
}
