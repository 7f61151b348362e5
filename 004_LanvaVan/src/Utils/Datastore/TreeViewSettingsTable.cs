using System;
using System.ComponentModel;

namespace LanvaVan.Utils.Datastore
{
    /// <summary>
    /// How a command's data shows in the data tree.
    /// </summary>
    [Serializable]
    public class TreeViewSettingsTable : SettingsTableWrapperbase
    {
        /// <summary>
        /// Gets or sets whether the child nodes of the command start collapsed.
        /// </summary>
        [DisplayName("Collapse children")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool CollapseChildren
        {
            get { return (bool)GetValue("CollapseChildren", false); }
            set { SetValue("CollapseChildren", value); }
        }

        /// <summary>
        /// Gets or sets whether the passes of a repeat are grouped under one node of their own.
        /// </summary>
        [DisplayName("Repetitions in node")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool RepetitionsInNode
        {
            get { return (bool)GetValue("RepetitionsInNode", false); }
            set { SetValue("RepetitionsInNode", value); }
        }
    }
}
