namespace LanvaVan.Utils.Collections
{
	///<summary>
	/// Defines the event handler for collection change events.
	///<param name="sender">The control that raised the event.</param>
	///<param name="e">The <see cref="CollectionEventArgs"/> instance containing the event data.</param>
	///</summary>
	public delegate void CollectionChangeEventhandler(object sender, CollectionEventArgs e);
}
