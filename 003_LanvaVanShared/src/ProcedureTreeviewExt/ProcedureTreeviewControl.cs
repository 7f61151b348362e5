/*
 * Procedure treeview that installs ProcTreeNodeFactory at construction so its nodes use the
 * extended node types, and disposes its component container when disposed explicitly.
 */
using System.ComponentModel;
using LanvaVan.Utils.Controls.ProcedureTreeview;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class ProcedureTreeviewControl : ProcedureTreeview
	{
		private System.ComponentModel.Container components = null;

		public ProcedureTreeviewControl()
		{
			InitializeComponent();
			TreenodeFactory = new ProcTreeNodeFactory();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
