/*
 * Declares a history that takes items singly or in ranges and reports its size, count and whether
 * it is full.
 */
using System.Collections.Generic;

namespace LanvaVan.Utils.Collections
{
	interface IHistory<T> : IReset
	{
		void Add(T item);
		void AddRange(IEnumerable<T> range);
		int Size { get; }
		bool IsFull { get; }
		int Count { get; }
	}
}
