using System;
using System.Collections;
using System.Collections.Generic;


namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Ring buffer over a List: once full, Add overwrites the oldest slot and moves the start on.
	/// Index 0 is always the oldest item.
	/// </summary>
	public class GenericQueueList<T> : IList<T> 
	{
		private int _startPosition;
		private readonly List<T> _innerList = new List<T>();
		private int _endPosition = -1;
		
		public GenericQueueList()
		{}

		/// <summary>
		/// The parameterless constructor leaves MaximumCapacity at 0, so Add then never overwrites
		/// and the list grows without limit.
		/// </summary>
		public GenericQueueList(int maximumCapacity)
		{
			if (maximumCapacity < 0)
			{
				throw new Exception("Illegal capacity value");
			}
			MaximumCapacity = maximumCapacity;
		}

		public int MaximumCapacity
		{
			get;
		}

		/// <summary>
		/// The value is converted to double before the cast to T, which only works when T is
		/// double.
		/// </summary>
		public new int Add(object value){Add((T)(object)Convert.ToDouble(value)); return Count;}

		public void Add(T value)
		{
			if(MaximumCapacity == 0 || Count < MaximumCapacity)
			{
				_innerList.Add(value);
				_endPosition++;
			}
			else
			{
				// Full: the new value replaces the oldest. With capacity 3 holding A,B,C and start
				// 0, adding D gives D,B,C with start 1, read as B,C,D.
				_innerList[_startPosition] = value;

				_endPosition = _startPosition;
				_startPosition++;
				if(_startPosition >= _innerList.Count)
				{
					_startPosition = 0;
				}
			}
		}
		
		public void Enqueue(T value)
		{
			this.Add(value);
		}

		public T Dequeue()
		{
			if (_innerList.Count < 1)
			{
				return default(T);
			}

			T returnValue = _innerList[_startPosition];
			// Removes the slot at the start position.
			_innerList.RemoveAt(_startPosition);
			
			//move back indexes
			_endPosition--;
			if (_endPosition < 0)
			{
				_endPosition = _innerList.Count - 1;
			}
			
			if (_startPosition >= _innerList.Count)
			{
				_startPosition = 0;
			}
			return returnValue;
		}


		public T DequeueNewest()
		{
			if (_innerList.Count < 1)
			{
				return default(T);
			}

			int currentEndIndex = _endPosition;
			
			T returnValue = _innerList[_endPosition];
			_innerList.RemoveAt(_endPosition);

			_endPosition--;
			if (_endPosition < 0)
			{
				_endPosition = _innerList.Count - 1;
			}
			
			if (_startPosition > currentEndIndex && currentEndIndex != -1)
			{
				_startPosition--;
			}
				//When both positions are -1, we have an empty list, so we are at sequence begin
			else if (currentEndIndex == -1)
			{
				_startPosition = 0;
			}

			return returnValue;
		}

		public new void Remove(object value){Remove((T)(object)Convert.ToDouble(value));}

		public bool Remove(T value)
		{
			int indexValueRemoved = _innerList.IndexOf(value);
			
			bool returnValue = _innerList.Remove(value);
			
			int endIndex = indexValueRemoved - 1;
			
			if (endIndex < 0)
			{
				endIndex = _innerList.Count - 1;
			}

			_endPosition = endIndex;
			
			if (_startPosition > endIndex && endIndex != -1)
			{
				_startPosition--;
			}
			else if (endIndex == -1)
			{
				_startPosition = 0;
			}

			return returnValue;
		}

		public T this[int index]
		{
			get
			{
				if (index > Count)
				{
					throw new ArgumentOutOfRangeException("Index too large.");
				}
				// Maps a logical index to a slot: with start 1 and Count 3, index 2 reads slot
				// (2+1)%3 = 0. Count of 0 divides by zero.
				return _innerList[(index + _startPosition)%Count];
			}

			set
			{
				if (index > Count)
				{
					throw new ArgumentOutOfRangeException("Index too large.");
				}
				_innerList[(index + _startPosition)%Count] = value;
			}
		}

		public int IndexOf(T value)
		{
			// Converts a slot number back to a logical index; a missing value gives -1.
			int returnValue = _innerList.IndexOf(value);
			if(returnValue < 0)
			{
				return -1;
			}
			returnValue -= _startPosition;
			if(returnValue<0)
			{
				returnValue += _innerList.Count;
			}
			return returnValue;
		}


		public void RemoveAt(int index)
		{
			throw new Exception("Not supported");
		}

		public virtual void Clear()
		{
			_startPosition = 0;
			_endPosition = -1;
			_innerList.Clear();
		}

		public void Insert(int index, T item)
		{
			throw new Exception("Not supported");
		}

		public bool Contains(T item)
		{
			return _innerList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			// Copies in storage order, not in oldest-to-newest order.
			_innerList.CopyTo(array, arrayIndex);
		}


		public int Count
		{
			get{
				return _innerList.Count;
			}
		}

		public bool IsReadOnly
		{
			get{
				return false;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new QueueListEnumerator<T>(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Walks logical indexes 0..Count-1 through the indexer, so items come out oldest first.
		/// </summary>
		internal class QueueListEnumerator<T1>: IEnumerator<T1>
		{
			private readonly GenericQueueList<T1> _queueList;

			public QueueListEnumerator(GenericQueueList<T1> queueList)
			{
				_index = -1;
				_queueList = queueList;
			}

			public object Current
			{
				get{
					return _queueList[_index];
				}
			}

			T1 IEnumerator<T1>.Current {

				get{
					return _queueList[_index];
				}
			}

			public bool MoveNext()
			{

				if (_index < (_queueList.Count - 1))
				{
					_index++;
					return true;
				}

				return false;
			}

			public void Reset()
			{
				_index = -1;
			}

			private int _index;

			public void Dispose(){}
		}
	}
	

	

	/// <summary>
	/// An ArrayList descendant that implements a queue of fixed size.
	/// </summary>
	public class QueueList : ArrayList
	{
		public QueueList(){ }

		public QueueList(int maximumCapacity)
		{
			if (maximumCapacity < 0)
			{
				throw new Exception("Illegal capacity value");
			}
			MaximumCapacity = maximumCapacity;
		}

		public int MaximumCapacity{
			get;
		}
		
		public override int Add(object value)
		{
			if(MaximumCapacity == 0 || Count < MaximumCapacity)
			{
				base.Add(value);
				endPosition++;
			}
			else
			{
				base[startPosition] = value;

				endPosition = startPosition;
				startPosition++;
				if(startPosition >= Count)
				{
					startPosition = 0;
				}
			}
			return Count;
		}
		
		public void Enqueue(object value)
		{
			this.Add(value);
		}

		public object Dequeue()
		{
			if (Count < 1)
			{
				return null;
			}

			object returnValue = base[startPosition];
			base.RemoveAt(startPosition);
			
			//move back indexes
			endPosition--;
			if (endPosition < 0)
			{
				endPosition = Count - 1;
			}
			
			if (startPosition >= Count)
			{
				startPosition = 0;
			}
		
			return returnValue;
		}


		public object DequeueNewest()
		{
			if (Count < 1)
			{
				return null;
			}

			int currentEndIndex = endPosition;
			
			object returnValue = base[endPosition];
			base.RemoveAt(endPosition);

			endPosition--;
			if (endPosition < 0)
			{
				endPosition = Count - 1;
			}
			
			if (startPosition > currentEndIndex && currentEndIndex != -1)
			{
				startPosition--;
			}
				//When both positions are -1, we have an empty list, so we are at sequence begin
			else if (currentEndIndex == -1)
			{
				startPosition = 0;
			}

			return returnValue;
		}

		public override void Remove(object value)
		{
			int indexValueRemoved = base.IndexOf(value);
		
			if (indexValueRemoved >= 0)
			{
				base.RemoveAt(indexValueRemoved);
			}
		
		
			
			int endIndex = indexValueRemoved - 1;
			
			if (endIndex < 0)
			{
				endIndex = Count - 1;
			}
			
			
			endPosition = endIndex;
			
			if (startPosition > endIndex && endIndex != -1)
			{
				startPosition--;
			}
			else if (endIndex == -1)
			{
				startPosition = 0;
			}
		}

		public override object this[int index]
		{
			get
			{
				if (index > Count)
				{
					throw new ArgumentOutOfRangeException("Index too large.");
				}
				// Reading at index Count is let through by the check and wraps to the oldest item.
				return base[(index + this.startPosition) % Count];
			}

			set
			{
				throw new Exception("Not supported");
			}
		}

		public override int IndexOf(object value)
		{
			int returnValue = base.IndexOf(value);
			if(returnValue < 0)
			{
				return -1;
			}
			returnValue -= startPosition;
			if(returnValue<0)
			{
				returnValue += Count;
			}
			return returnValue;
		}


		public override void Clear()
		{
			startPosition = 0;
			endPosition = -1;
			base.Clear();
		}

		public override void Insert(int index, object value)
		{
			throw new Exception("Not supported");
		}

		#region Private fields


		private int startPosition;
		private int endPosition = -1;

		#endregion
	}
	
	/// <summary>
	/// Collection descendant that implements a queue of fixed size
	/// </summary>
	public class QueueList2 : ArrayList
	{
		/// <summary>
		/// Empty constructor
		/// </summary>
		public QueueList2()
		{}

		/// <summary>
		/// Full constructor
		/// </summary>
		/// <param name="maximumCapacity">Maximum capacity of the queue</param>
		public QueueList2(int maximumCapacity)
		{
			if (maximumCapacity < 0)
			{
				throw new Exception("Illegal capacity value");
			}
			this._maximumCapacity = maximumCapacity;
		}

		/// <summary>
		/// Maximum capacity of the collection.
		/// If the capacity of the queue increases beyond this value, older values will be deleted
		/// If you change the capacity to a smaller value, the oldest values will be deleted
		/// </summary>
		public int MaximumCapacity{
			get{
				return this._maximumCapacity;
			}
			set
			{
				// The check reads the old capacity, not the new value, so a negative value is
				// stored.
				if (this._maximumCapacity < 0)
				{
					throw new Exception("Illegal capacity value");
				}
				this._maximumCapacity = value;
				if(this._maximumCapacity>0)
				{
					// If the maximum capacity is set to a smaller value,
					// start deleting until the new capacity is reached
					while(this.Count>this._maximumCapacity)
					{
						this.Dequeue();
					}
				}
			}
		}

		/// <summary>
		/// Adds a value to the collection. 
		/// If the maximum capacity is reached, the first value is removed.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override int Add(object value)
		{
			// Only one item is dropped per Add, so the count stays at most the capacity once it is
			// reached.
			if(this.Count>=this._maximumCapacity && this._maximumCapacity > 0)
			{
				this.RemoveAt(0);
			}
			base.Add(value);
			return this.Count;
		}

		/// <summary>
		/// Adds a value to the collection. 
		/// If the maximum capacity is reached, the first value is removed.
		/// </summary>
		/// <param name="value"></param>
		public void Enqueue(object value)
		{
			this.Add(value);
		}
		
		/// <summary>
		/// Removes the first value of the collection
		/// </summary>
		public void Dequeue()
		{
			if(this.Count>0)
				this.RemoveAt(0);
		}

		/// <summary>
		/// Returns an Array object which contains the values of the collection
		/// </summary>
		/// <returns></returns>
		public Array GetArrayAsDoubles()
		{
			double[] returnArray = new double[this.Count];
			// CopyTo into double[] throws if any item is not a double.
			this.CopyTo(returnArray, 0);
			return returnArray;
		}

		/// <summary>
		/// Returns an ArrayList object containing the collection values.
		/// </summary>
		/// <returns></returns>
		public ArrayList GetArrayList()
		{
			return new ArrayList(this);
		}

		#region Private fields

		private int _maximumCapacity;

		#endregion
	}
	
	/// <summary>
	/// Array based queue list of fixed size, or of unlimited size without a capacity. Remove and
	/// Dequeue are not supported.
	/// </summary>
	public class QueueList3 : IList
	{
		public QueueList3()
		{ }

		public QueueList3(int maximumCapacity)
		{
			if (maximumCapacity < 0)
			{
				throw new Exception("Illegal capacity value");
			}

			MaximumCapacity = maximumCapacity;
			array = new object[maximumCapacity];
		}

		public int MaximumCapacity{
			get;
			private set;
		}
		
		public int Add(object value)
		{
			if(MaximumCapacity == 0 || count < MaximumCapacity)
			{
				count++;
				endPosition++;
				// Compares with Length, not Length-1, but endPosition only reaches Length-1 before
				// the buffer is full and the other branch takes over.
				if(endPosition > array.Length)
				{
					endPosition = 0;
				}
				// Without a capacity the array grows, so the queue takes unlimited values.
				if(MaximumCapacity == 0 && endPosition == array.Length)
				{
					Array grown = new object[Math.Max(4, 2 * array.Length)];
					array.CopyTo(grown, 0);
					array = grown;
				}
				array.SetValue(value, endPosition);
			}
			else
			{
				array.SetValue(value, startPosition);

				endPosition = startPosition;
				startPosition++;
				if(startPosition >= MaximumCapacity)
				{
					startPosition = 0;
				}
			}
			return count;
		}
		
		public void Enqueue(object value)
		{
			this.Add(value);
		}
		
		/// <summary>
		/// Sorry. Not supported
		/// </summary>
		public void Dequeue()
		{
			throw new Exception ("Not supported");
		}

		/// <summary>
		/// Sorry. Not supported
		/// </summary>
		public void Remove(object value)
		{
			throw new Exception ("Not supported");
		}

		public object this[int index]
		{
			get{
				if (index > count)
				{
					throw new ArgumentOutOfRangeException("Index too large.");
				}
				// Logical index to slot with wrap-around over the array length.
				return array.GetValue((index + this.startPosition) % array.Length);
			}
			set{
				// Setting by index overwrites the slot; it does not shift items.
				this.Insert(index, value);
			}
		}

		public bool IsFixedSize{
			// If capacity is not set, the collection will accept unlimited values
			// Therefore, this function will return false
			// Otherwise, it will return true only if the capacity is reached
			get
			{
				if(this.MaximumCapacity == 0)
				{
					return false;
				}
				else if(this.Count == MaximumCapacity)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public int IndexOf(object value){
			int returnValue = Array.IndexOf(this.array, value);
			if(returnValue < 0)
			{
				return -1;
			}
			returnValue -= startPosition;
			if(returnValue<0)
			{
				returnValue += MaximumCapacity;
			}
			return returnValue;
		}

		public void Insert(int index, object value)
		{
			if (index > count)
			{
				throw new ArgumentOutOfRangeException("Index too large.");
			}
			array.SetValue(value, (index + this.startPosition) % array.Length);
		}
		public void RemoveAt(int index)
		{
			throw new Exception("Not supported");
		}
		public void Clear()
		{
			startPosition = 0;
			endPosition = -1;
			count=0;
			// Clear swaps in a new array of the same capacity.
			array = new object[MaximumCapacity];
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		public bool Contains(object obj)
		{
			throw new Exception("Not supported");
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates the raw array in storage order and includes unused slots.
			return array.GetEnumerator();
		}

		public void CopyTo(Array array, int start)
		{
			Array.Copy(this.array, 0, array, start, count);
		}

		public object SyncRoot
		{
			get{
				throw new Exception ("Not supported");
			}
		}


		public Array GetArrayAsDoubles()
		{
			double[] returnArray = new double[Count];
			Array.Copy(array, returnArray, Count);
			return returnArray;
		}

		public ArrayList GetArrayList()
		{
			return new ArrayList(array);
		}
		
		#region Private fields
		private int startPosition;
		private int endPosition = -1;
		private Array array = new object[0];
		private int count;

		#endregion
	}
}
