/*
 * Narrows MruQueue's Add and Remove to strings with hiding overloads; a caller holding an MruQueue
 * reference still reaches the object versions.
 */
using System;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Implements a MRU queue
	/// </summary>
	[Serializable]
	public class MruStringQueue : MruQueue
	{
		public MruStringQueue() : base()
		{
		}

		public MruStringQueue(int capacity)
			: base(capacity)
		{

		}
		public void Add(string aString)
		{
			base.Add(aString);
		}

		public void Remove(string aString)
		{
			base.Remove(aString);
		}
	}
}
