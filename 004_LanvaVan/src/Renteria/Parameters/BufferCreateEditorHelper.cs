using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.Parameters
{
    /// <summary>
    /// UITypeEditor for a host buffer parameter: asks for the number of elements the buffer is to
    /// be created with and sets it as its required size.
    /// </summary>
    public class BufferCreateEditorHelper : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            HBufferParameterBase buffer = value as HBufferParameterBase;
            if (context == null || provider == null || buffer == null)
            {
                return base.EditValue(context, provider, value);
            }

            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
            {
                return base.EditValue(context, provider, value);
            }

            using (InputBox inputBox = new InputBox("Number of elements", buffer.SizeRequired.ToString(), buffer.ToString()))
            {
                if (editorService.ShowDialog(inputBox) == DialogResult.OK)
                {
                    int size;
                    if (int.TryParse(inputBox.InputText, out size) && size > 0)
                    {
                        buffer.SizeRequired = size;
                    }
                }
            }
            return value;
        }
    }
}
