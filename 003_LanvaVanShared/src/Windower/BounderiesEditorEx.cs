namespace LanvaVan.Shared.Windower
{
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Editor für die Signalgrenzwerte.
    /// </summary>
    public class BounderiesEditorEx : UITypeEditor
    {
        /// <summary>
        /// Der Anzeigedienst vom Steuerelement.
        /// </summary>
        private IWindowsFormsEditorService edSvc;

        #region Implementation of UITypeEditor

        /// <summary>
        /// Holt den Bearbeitungsvorgangsstil, der von der überschriebenen <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> -Methode verwendet wird.
        /// </summary>
        /// <param name="context">Ein <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> , der zusätzliche Kontextinformationen steuert. </param>
        /// <returns>
        /// Ein <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> -Wert, der angibt, welches GUI-Element von der <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> -Methode für die Bearbeitung einer Eigenschaft verwendet wird.
        ///               Wenn der häufig verwendete Wert <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.DropDown"/> lautet, zeigt die <see cref="P:System.Windows.Forms.PropertyGrid.SelectedObject"/> -Eigenschaft auf einem <see cref="T:System.Windows.Forms.PropertyGrid"/> -Steuerelement ein Rowdesign an, von dem durch Auswählen einer Zeile oder durch Ausführen der Return-Taste ein Popup-Fenster geöffnet wird zur Bearbeitung des Eigenschaftsvaluefeldes. Wenn der Wert <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.Modal"/> lautet, beginnt die <see cref="P:System.Windows.Forms.PropertyGrid.SelectedObject"/> -Eigenschaft auf dem <see cref="T:System.Windows.Forms.PropertyGrid"/> -Steuerelement ein Rowdesign mit einer Schaltfläche, mit deren Hilfe ein modales dialogfeldstyleordinierter Editor angezeigt werden kann. In beiden <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> -Fällen wird der von der <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> -Editor verwendet, um den Wert bearbeitbar zu machen. Wenn der Wert <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"/> lautet, ruft der Editor von <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> nicht an.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Only a real property-grid context gets the modal button; without one the base style
            // applies, which leaves the grid with no editor button.
            if (context != null)
                return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Bearbeitet den angegebenen Wertverbund mithilfe des Editors, der mithilfe von <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle(System.ComponentModel.ITypeDescriptorContext)"/>.
        /// </summary>
        /// <param name="context">Ein <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> , der zusätzliche Kontextinformationen steuert. </param>
        /// <param name="provider">Ein <see cref="T:System.IServiceProvider"/> mit dem der Editor Dienste für die Bearbeitung von Aufgaben durchführen kann. </param>
        /// <param name="value">Der Wertverbund, der vom angegebenen Zuordnungsobjekt dargestellt wird. </param>
        /// <returns>
        /// Der neue Wert des Objekts. Wenn der Wert des Objekts unverändert ist, ist dies der ursprüngliche Wert.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // Editing needs the owning instance and a service provider; if either is missing the
            // base editor handles the value unchanged.
            if (context != null && context.Instance != null && provider != null)
            {
                // The editor service is fetched on each edit, so the stored field always reflects
                // the most recent call.
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    BoundariesEditor boundariesEditor = new BoundariesEditor();

                    // A value that is not a List of SignalBoundary reaches the dialog as null.
                    boundariesEditor.Bounderies = value as System.Collections.Generic.List<SignalBoundary>;

                    // Only OK replaces the value; any other result returns the list as it came in,
                    // so the grid sees no change.
                    if (boundariesEditor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        value = boundariesEditor.Bounderies;
                    }
                    // Returning here keeps the base editor from running once the dialog has been
                    // shown.
                    return value;
                }
            }
            return base.EditValue(context, provider, value);
        }
        #endregion
    }
}
