using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Renteria.Parameters
{
    /// <summary>
    /// UITypeEditor for a host buffer parameter: asks for the number of elements the buffer is to
    /// be created with and sets it as its required size.
    /// </summary>
    public class BufferCreateEditorHelper : DialogEditorHelper<HBufferParameterBase>
    {
        protected override void Edit(IWindowsFormsEditorService editorService, HBufferParameterBase buffer)
        {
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
        }
    }
}
