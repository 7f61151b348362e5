using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Drop-down list of the led shapes for DVMLedTypeUITypeEditor; picking one closes the
	/// drop-down.
	/// </summary>
	public class DVMLedTypeEditor : ListBox
	{
		private readonly IWindowsFormsEditorService _editorService;

		public DVMLedTypeEditor(IWindowsFormsEditorService editorService)
		{
			_editorService = editorService;
			BorderStyle = BorderStyle.None;
			foreach (DVMLedType ledType in Enum.GetValues(typeof(DVMLedType)))
			{
				Items.Add(ledType);
			}
		}

		/// <summary>
		/// Gets or sets the shape that is selected.
		/// </summary>
		public DVMLedType LedType
		{
			get { return SelectedItem is DVMLedType ? (DVMLedType)SelectedItem : default(DVMLedType); }
			set { SelectedItem = value; }
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			_editorService.CloseDropDown();
		}
	}
}
