/*
 * Abstract tree node that procedure nodes derive from, exposing a procedure description both as a
 * property and through a method taking a boolean flag.
 */
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.Database;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
    /// <summary>
    /// Base class for all ProcedureTreenodes.
    /// </summary>
    public abstract class ProcedureTreeNode : TreeNode
    {
        public abstract ProcedureDescription ProcedureDescription { get; }
        public abstract ProcedureDescription GetProcedureDescription(bool showError);
    }
}
