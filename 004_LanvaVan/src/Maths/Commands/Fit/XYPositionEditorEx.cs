/// <summary>
/// Replacement for https://msdn.microsoft.com/en-us/library/system.drawing.design.uitypeeditor(v=vs.110).aspx
/// </summary>
namespace LanvaVan.Maths.Commands.Fit
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
    using LanvaVan.Utils;

    /// <summary>
    /// Overrides editor to position positions
    /// </summary>
    public class XYPositionEditorEx : UITypeEditor
    {
        /// <summary>
        /// Kept from the last EditValue call; only its presence is checked before the dialog is
        /// shown.
        /// </summary>
        private IWindowsFormsEditorService edSvc;

        /// <summary>
        /// Gets the mode of interaction for a value editor.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <returns>A <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the style of editor used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.ComponentModel.ITypeDescriptorContext,System.IServiceProvider,System.Object)"/> method. If the <see cref="T:System.Drawing.Design.UITypeEditor"/> does not support this method, then <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> will return <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"/>.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The modal dialog is offered only when a property grid context exists; otherwise the
            // base style applies.
            if (context != null)
            {
                return UITypeEditorEditStyle.Modal;
            }

            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Edits the specified object's value using the editor style indicated by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> method.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <param name="provider">An <see cref="T:System.IServiceProvider"/> that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // The dialog is shown only with a context, an edited instance and a provider that
            // supplies the Windows Forms editor service.
            if ((context != null) && (context.Instance != null) && (provider != null))
            {
                this.edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (this.edSvc != null)
                {
                    XYPositionEditor XYEditor = new XYPositionEditor();
                    // A value that is not a List of XYPosition reaches the editor as null.
                    XYEditor.Positions = value as List<XYPosition>;
                    if (XYEditor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The edited list replaces the value only on OK; any other result returns
                        // the value that was passed in, unchanged.
                        value = XYEditor.Positions;
                    }

                    return value;
                }
            }

            // Without the editor service the base editor handles the value, which leaves it
            // unchanged.
            return base.EditValue(context, provider, value);
        }
    }
}
