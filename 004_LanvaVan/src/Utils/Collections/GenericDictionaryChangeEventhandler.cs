namespace LanvaVan.Utils.Collections
{
	///<summary>
	/// Defines the event handler for dictionary change events.
	///<param name="sender">The control that raised the event.</param>
	///<param name="e">The <see cref="DictionaryChangeEventArgs"/> instance containing the event data.</param>
	///</summary>
	public delegate void GenericDictionaryChangeEventhandler<TKey, TValue>(object sender, GenericDictionaryEventArgs<TKey, TValue> e);
}
