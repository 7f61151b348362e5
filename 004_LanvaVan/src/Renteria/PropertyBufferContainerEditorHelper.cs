namespace LanvaVan.Renteria
{
	/// <summary>
	/// UITypeEditor for a property buffer container: shows its buffers and settings in a dialog.
	/// </summary>
	public class PropertyBufferContainerEditorHelper : DialogEditorHelper<HPropertyBufferContainer>
	{
	}
}
