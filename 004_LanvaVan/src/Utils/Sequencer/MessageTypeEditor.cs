/*
 * Gives the Message property a modal, multi-line editor in a property grid and stores the edited
 * lines back as a single string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils.Sequencer
{
    internal class MessageTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Only string values are edited; a non-string value, or a dialog closed without OK,
        /// returns the value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var stringValue = value as string;
            if (stringValue != null)
            {
                var dlg = new StringCollectionDialog();
                dlg.Text = LanvaVan.Properties.Resource.Message;
                dlg.Prompt = LanvaVan.Properties.Resource.EnterMessageToBeShown;
                dlg.TextString = EcoConvert.InterpretEscapeCharacters(stringValue);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The lines are joined with the literal four characters \r\n instead of a real
                    // line break, so lines A and B are stored as A\r\nB, while the text placed in
                    // the dialog first goes through EcoConvert.InterpretEscapeCharacters.
                    return string.Join(@"\r\n", dlg.TextStringArray);
                }
            }
            return value;
        }
    }
}
