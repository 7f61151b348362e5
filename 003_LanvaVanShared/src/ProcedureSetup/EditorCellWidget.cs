/*
 * Cell widget that, when a cell has both an Editor and a TypeEditor, reserves room at the right of
 * the text and draws an editor icon there (except when printing). It also sets EditCancelled on an
 * EcoUniversalTextboxEditor when an edit starts or is abandoned.
 */
namespace LanvaVan.Shared.ProcedureSetup
{
    using Infralution.Controls.VirtualTree;
    using System;
    using System.Drawing;
    using System.Linq;

    internal class EditorCellWidget : CellWidget
    {
        public EditorCellWidget(RowWidget rowWidget, Column column)
            : base(rowWidget, column)
        { }

        protected override Rectangle GetTextBounds(Infralution.Controls.Style style)
        {
            Rectangle textBounds = base.GetTextBounds(style);

            // The text is narrowed by the icon width whenever both editors exist, printing
            // included, so text does not run under the icon.
            if (this.CellData.Editor != null && this.CellData.TypeEditor != null)
            {
                textBounds.Width -= LanvaVan.Shared.Properties.Resources.icon_Editor.Width;
            }

            return textBounds;
        }

        protected override void PaintBackground(Graphics graphics, Infralution.Controls.Style rowStyle, Infralution.Controls.Style cellStyle, bool printing)
        {
            base.PaintBackground(graphics, rowStyle, cellStyle, printing);

            if (!printing && (this.CellData.Editor != null && this.CellData.TypeEditor != null))
            {
                // The icon is right-aligned and clipped to the cell. For example, X=100 and
                // Width=200 with a 16 px icon gives X=284 and Width=16; a 10 px wide cell gives
                // X=94 and Width=10.
                Rectangle iconBounds = this.Bounds;
                // minus width of icon
                iconBounds.X += iconBounds.Width;
                iconBounds.X -= LanvaVan.Shared.Properties.Resources.icon_Editor.Width;

                iconBounds.Width = Math.Min(iconBounds.Width, LanvaVan.Shared.Properties.Resources.icon_Editor.Width);
                iconBounds.Height = Math.Min(iconBounds.Height, LanvaVan.Shared.Properties.Resources.icon_Editor.Height);

                graphics.DrawIcon(LanvaVan.Shared.Properties.Resources.icon_Editor, iconBounds);
            }
        }

        public override void StartEdit()
        {
            EcoUniversalTextboxEditor editor = this.EditorControl as EcoUniversalTextboxEditor;
            if (editor != null)
            {
                // The flag is cleared before the base call so a new edit does not carry over the
                // cancelled state from an earlier abandon.
                editor.EditCancelled = false;
            }
            base.StartEdit();
        }

        public override void AbandonEdit()
        {
            EcoUniversalTextboxEditor editor = this.EditorControl as EcoUniversalTextboxEditor;
            if (editor != null)
            {
                // The flag is set before base.AbandonEdit so it is already in place while the base
                // method runs.
                editor.EditCancelled = true;
            }
            base.AbandonEdit();
        }
    }
}
