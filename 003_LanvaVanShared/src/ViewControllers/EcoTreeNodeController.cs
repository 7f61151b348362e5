using System;

using LanvaVan.Utils;

using LanvaVan.Shared;
using LanvaVan.Utils.Controls.ProcedureTreeview;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// Die Tree-Knoten des EcoTreeviews (Eng. EcoTreeNode klasse) steuert diese Klasse.
	/// </summary>
	#region EcoTreeNodeController
	public class EcoTreeNodeController : IEcoTreeNode
	{
		/// <summary>
		/// The wrapped node may be null; then Text reads empty, HighLight reads false, and setters
		/// do nothing.
		/// </summary>
		public EcoTreeNodeController(EcoTreeNode ecoTreeNode)
		{
			EcoTreeNode = ecoTreeNode;
		}
		/// <summary>
		/// Der Tree-Knoten, den Diese Klasse steuert.
		/// </summary>
		public EcoTreeNode EcoTreeNode { get; set; }


		public bool HighLight
		{
			set
			{
				if (EcoTreeNode != null)
					EcoTreeNode.HighLight = value;
			}
			get
			{
				if (EcoTreeNode != null)
					return EcoTreeNode.HighLight;

				return false;
			}

		}


		/// <summary>
		/// Der Name, den Diese Subklasse zeigt.
		/// </summary>
		public string Text
		{
			get
			{
				if (EcoTreeNode != null)
					return EcoTreeNode.Text;
				return String.Empty;
			}
			set
			{
				if (EcoTreeNode != null)
					EcoTreeNode.Text = value;
			}
		}
	}
	#endregion
}
