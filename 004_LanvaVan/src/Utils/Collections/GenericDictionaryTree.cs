namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Dictionary that can be nested in itself
	/// Great for describing definitions and configurations
	/// </summary>
	public class GenericDictionaryTree<TKey> :
		GenericDictionaryWithEvents<TKey,GenericDictionaryTree<TKey>>
	{
	}
}
