using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Communication.External
{
    /// <summary>
    /// Property grid editor for a device name: drops down the names of the devices in the
    /// repository and returns the one picked (the value stays when nothing is picked).
    /// </summary>
    public class ExternalDeviceCommandSpecialHelper : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
            {
                return value;
            }

            ListBox listBox = new ListBox();
            listBox.BorderStyle = BorderStyle.None;
            foreach (string name in ExternalDeviceRepository.Devices.Keys)
            {
                listBox.Items.Add(name);
            }
            listBox.SelectedItem = value as string;
            listBox.Click += (sender, e) => editorService.CloseDropDown();
            editorService.DropDownControl(listBox);

            return listBox.SelectedItem ?? value;
        }
    }
}
