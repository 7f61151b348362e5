namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// The kind of change made to a collection.
	/// </summary>
	public enum CollectionChangeType
	{
		Insert,
		Remove,
		Set,
		Clear
	}
}
