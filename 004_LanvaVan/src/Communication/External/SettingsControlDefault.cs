/*
 * Shows a settings table as a name box plus one generated label and text box for every other key,
 * and writes edited text back converted to each setting's current type. OnSettingsChanged rebuilds
 * the rows and keeps the table in _shown. OnSettingsRequested and ValidateSettings both pass row
 * text through TryConvert, so a row that fails validation is exactly the row left unchanged on
 * write-back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
	public partial class SettingsControlDefault : SettingsControlBase
	{
		/// <summary>
		/// One text box for each setting besides the name (an RS-232 device's port, baud rate and
		/// line settings), below the name.
		/// </summary>
		private readonly Dictionary<string, TextBox> _values = new Dictionary<string, TextBox>();
		/// <summary>
		/// Table last displayed. ValidateSettings tests the row text against the value types in
		/// this table, so OnSettingsChanged must have run first.
		/// </summary>
		private SettingsTable _shown;

		public SettingsControlDefault(SettingsTable settings)
		{
			// InitializeComponent runs first so the designer's controls exist before the table is
			// handed to the base Settings property.
			InitializeComponent();
			Settings = settings;
		}

		protected override void OnSettingsChanged(SettingsTable settings)
		{
			_shown = settings;
			tbName.Text = String.Format("{0}", settings["Name"]);
			// Old rows are removed before _values is cleared. Each box's Tag holds its label, so
			// both controls leave the group box.
			foreach (TextBox box in _values.Values)
			{
				groupBox.Controls.Remove(box.Tag as Label);
				groupBox.Controls.Remove(box);
			}
			_values.Clear();
			// Example: with tbName at top 19 and height 20, rows start at 45 and step by 26. Three
			// keys give rows at 45, 71 and 97, y ends at 123, the group box is 127 high and the
			// control 133.
			int y = tbName.Bottom + 6;
			foreach (string key in settings.Keys.Cast<string>().Where(k => k != "Name").OrderBy(k => k))
			{
				// The label sits 3 pixels below its box's top so it lines up with the box text.
				var label = new Label { Text = key, AutoSize = true, Location = new System.Drawing.Point(labelName.Left, y + 3) };
				var box = new TextBox { Text = String.Format("{0}", settings[key]), Location = new System.Drawing.Point(tbName.Left, y), Size = tbName.Size, Tag = label };
				groupBox.Controls.Add(label);
				groupBox.Controls.Add(box);
				_values.Add(key, box);
				y += tbName.Height + 6;
			}
			groupBox.Height = y + 4;
			Height = groupBox.Height + 6;
		}

		protected override void OnSettingsRequested(SettingsTable settings)
		{
			settings["Name"] = tbName.Text;
			foreach (var value in _values)
			{
				object converted;
				// A failed conversion leaves the table's existing value in place.
				if (TryConvert(settings[value.Key], value.Value.Text, out converted))
				{
					settings[value.Key] = converted;
				}
			}
		}

		/// <summary>
		/// Converts the text to the type of the setting's present value (a number, an enumeration
		/// value such as Parity, or text).
		/// </summary>
		private static bool TryConvert(object current, string text, out object converted)
		{
			converted = text;
			// Null or string settings keep the text as it is, so they always convert.
			if (current == null || current is string)
			{
				return true;
			}
			try
			{
				// The converter throws on text its type rejects, such as letters for an int, and
				// that is reported as false.
				converted = TypeDescriptor.GetConverter(current.GetType()).ConvertFromString(text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override string ValidateSettings()
		{
			string result = base.ValidateSettings();
			if (String.IsNullOrEmpty(tbName.Text) || String.IsNullOrWhiteSpace(tbName.Text))
			{
				result += String.Format("\n\rInvalid {0}", labelName.Text);
			}
			object converted;
			foreach (var value in _values)
			{
				if (!TryConvert(_shown[value.Key], value.Value.Text, out converted))
				{
					result += String.Format("\n\rInvalid {0}", value.Key);
				}
			}
			return result;
		}
	}
}
