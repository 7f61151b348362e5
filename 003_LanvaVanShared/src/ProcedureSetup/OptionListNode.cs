/*
 * Shows a command's option list as a property row. Its value column uses an option-list converter,
 * and edits go through the command's IOptionSupport. Its children are parameter rows for cutoff
 * options that can be linked. A change on the whole procedure's sequence notifies the control that
 * the global options changed.
 */
using System.Collections.Generic;

using Infralution.Controls.VirtualTree;
using System.ComponentModel;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;
using System.Diagnostics;
using LanvaVan.Utils;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Shared.ProcedureSetup
{
    class OptionListNode : PropertyDescriptorNode
    {
        /// <summary>
        /// Kept across calls and rebuilt only when GetChildren is asked to reload.
        /// </summary>
        readonly ItemNodeList _children = new ItemNodeList();

        public OptionListNode(IExecCommand parent, string propertyName, Shared.ViewData.ViewDataElement viewData) : base(parent, propertyName, viewData)
        {

        }

        internal HOptionList OptionList
        {
            get
            {
                return base.Value as HOptionList;
            }
        }

        internal override string Text
        {
            get
            {
                string localized = null;
                if (ViewDataElement != null)
                {
                    localized = Shared.ViewData.ViewDataElement.GetResourceString(ViewDataElement.RecourceID);
                }
                if (localized != null) return localized;
                // The "! " prefix marks a row with no localized label.
                return "! " + Shared.Properties.Resources.NoOptions;
            }
        }

        internal override object Value
        {
            get
            {
                return OptionList;
            }
        }

        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);
            cellData.TypeConverter = new HOptionListTypeConverter();
        }

        internal override bool SetValue(Row row, object oldValue, object newValue)
        {
            // A null new value breaks into an attached debugger, then carries on, and SetOption
            // receives null.
            if (newValue == null && Debugger.IsAttached)
            {
                Debugger.Break();
            }

            var optionSupport = ExecCommand as IOptionSupport;
            if (optionSupport == null)
            {
                return false;
            }

            // The new value is passed as an HOption, so any other type arrives as null.
            optionSupport.SetOption(newValue as HOption);

            // The direct cast throws InvalidCastException if the old value is not an HOption, and
            // a null old value is passed on as null.
            HOptionCutoffOnCalculatedProperty.CopyParameters((HOption)oldValue, optionSupport.Options);
            if (ExecCommand is ExtendedSequence)
            {
                ((ProcedureSetupControl)row.Tree).OnGlobalOptionsChanged();
            }
            return true;
        }


        private string GetTooltipText(HOptionList optionList)
        {
            // Gives the label followed by " :" and then one "\n - summary" line per on-action
            // option, or the no-options text when that list is empty.
            string tooltip = Text + " :";

            if (optionList.OnAction.Count == 0)
            {
                tooltip += "\n" + Shared.Properties.Resources.NoOptions;
                return tooltip;
            }

            foreach (HOption option in optionList.OnAction)
            {
                tooltip += "\n - " + option.GetSummary();
            }

            return tooltip;
        }

        internal override string BuildTextToolTip()
        {
            HOptionList optionList = OptionList;
            // Returned when the property holds no HOptionList.
            if (optionList == null)
                return "No";

            return GetTooltipText(optionList);
        }

        protected override void OnEditorBox_EditorClosed(EcoUniversalTextboxEditor editor, System.ComponentModel.CancelEventArgs e)
        {
            var optionEditorHelper = editor.Editor as OptionsTypeEditorHelper;
            // The edit is cancelled unless the options editor closed with OK.
            e.Cancel = true;
            if (optionEditorHelper != null && optionEditorHelper.DialogResult == DialogResult.OK)
            {
                e.Cancel = false;
            }
            base.OnEditorBox_EditorClosed(editor, e);
        }

        internal override List<ItemNodeBase> GetChildren(bool reload)
        {
            if (reload && OptionList != null)
            {
                _children.Clear();
                // Each cutoff option with a non-empty LinkableAs gets a child row for its
                // parameter at index 2. That parameter's Text is overwritten with LinkableAs,
                // which becomes the row label because the node has no view data.
                foreach (var opt in OptionList.Find<HOptionCutoffOnCalculatedProperty>())
                {
                    if (!string.IsNullOrEmpty(opt.LinkableAs))
                    {
                        var cmdParam = opt.CommandParameters13[2];
                        cmdParam.Text = opt.LinkableAs;
                        this._children.Add(new CommandParameterNode(cmdParam, null));
                    }
                }
                // Without a reload, or when there is no option list, the cached children are
                // returned unchanged.
                _children.SetParent(this);
            }
            return _children;
        }
    }
}
