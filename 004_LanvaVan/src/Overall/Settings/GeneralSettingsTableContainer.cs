/*
 * Exposes selected entries of a settings table as typed, categorized properties that a property
 * grid can show and edit. Each getter reads its entry by key with GetValue, passing the value to
 * fall back on, and converts it. Each setter writes back under the same key, so all state stays in
 * the table.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace LanvaVan.Overall.Settings
{
    public class GeneralSettingsTableContainer
    {
        public GeneralSettingsTableContainer(LanvaVan.Utils.Datastore.GeneralSettingsTable generalSettingsTable)
        {
            this.GeneralSettingsTable = generalSettingsTable;
        }

        [Category("General")]
        [DisplayName("Overall graphical settings")]
        [Editor(typeof(GeneralSettingsTableEditorHelper), typeof(UITypeEditor))]
        public LanvaVan.Utils.Datastore.GeneralSettingsTable GeneralSettingsTable { get; set; }

        [Category("General")]
        [DisplayName("Show serial in legend")]
        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool ShowSerialInLegend 
        {
            // Convert.ToBoolean turns the stored object into a bool; with no stored entry the
            // result is true.
            get { return Convert.ToBoolean(this.GeneralSettingsTable.GetValue("ShowSerialInLegend", true)); }
            set { this.GeneralSettingsTable["ShowSerialInLegend"] = value; }
        }

        [Category("Measurement View")]
        [DisplayName("Use maximum number of points")]
        [TypeConverter(typeof(LanvaVan.Utils.BooleanTypeConverter))]
        public bool UseMaxPointsInRealtimeView
        {
            get { return Convert.ToBoolean(this.GeneralSettingsTable.GetValue("UseMaxPointsInRealtimeView", true)); }
            // The key string must match the one the getter reads, or saved values would never be
            // read back.
            set { this.GeneralSettingsTable["UseMaxPointsInRealtimeView"] = value; }
        }
        [Category("Measurement View")]
        [DisplayName("Maximum number of points")]
        public int MaxPointsInRealtimeView
        {
            // With no stored entry this reads as 30000; Convert.ToInt32 throws if the stored value
            // cannot be converted to an int.
            get { return Convert.ToInt32(this.GeneralSettingsTable.GetValue("MaxPointsInRealtimeView", 30000)); }
            set { this.GeneralSettingsTable["MaxPointsInRealtimeView"] = value; }
        }


    }
}
