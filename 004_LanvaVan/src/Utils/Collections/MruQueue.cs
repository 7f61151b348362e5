using System;
using System.Collections;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Implements a MRU queue
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(MruStringQueue))]
	public class MruQueue
	{
		#region Private fields
		
		/// <summary>
		/// Oldest entry sits at the head, most recent at the tail.
		/// </summary>
		private XmlSerializableQueue _queue;
		
		#endregion

		#region Constructors

		public MruQueue(int capacity):this()
		{
			_capacity = capacity;
		}

		/// <summary>
		/// -1 means unlimited; DequeueToCapacity does nothing for it.
		/// </summary>
		private int _capacity = -1;

		public MruQueue()
		{
			_queue = new XmlSerializableQueue();
		}

		#endregion

		#region Inner Queue property and event

		[XmlElement("XmlSerializableQueue")]
		public XmlSerializableQueue InnerQueue
		{
			get{return _queue;}
			set
			{
				XmlSerializableQueue oldValue = _queue;
				_queue = value;
				// Raised on every assignment, including the one XML deserialization makes.
				OnInnerCollectionChanged(new CollectionEventArgs(oldValue, _queue));
			}
		}

		[NonSerialized]
		private CollectionChangeEventhandler _innerCollectionChanged;

		public event CollectionChangeEventhandler InnerCollectionChanged
		{
			add { _innerCollectionChanged += value; }
			remove { _innerCollectionChanged -= value; }
		}

		protected void OnInnerCollectionChanged(CollectionEventArgs e)
		{
			if (_innerCollectionChanged != null)
			{
				_innerCollectionChanged(this, e);
			}
		}

		#endregion Inner Queue property and event

		#region Add method and event

		/// <summary>
		/// Adds an object. If it is already added, it will be removed and added on top.
		/// </summary>
		/// <param name="obj"></param>
		public void Add(Object obj)
		{
			// If it is already added, remove it
			if(_queue.Contains(obj))
				Remove(obj);
			// Re-adding an existing item moves it to the tail; the RemoveComplete event fires
			// first for it.
			_queue.Enqueue(obj);
			// Trims from the head after enqueueing, so with capacity 3 and items A,B,C adding D
			// leaves B,C,D.
			DequeueToCapacity(this._capacity);
			OnAdd(new CollectionEventArgs(obj));
		}

		[NonSerialized]
		private CollectionChangeEventhandler _add;

		public event CollectionChangeEventhandler AddComplete
		{
			add { _add += value; }
			remove { _add -= value; }
		}

		protected void OnAdd(CollectionEventArgs e)
		{
			if (_add != null)
			{
				_add(this, e);
			}
		}

		#endregion Add method and event

		#region Remove method and event

		public void Remove(Object obj)
		{
			// Throws rather than ignoring unknown objects; callers should check Contains first.
			if(!_queue.Contains(obj))throw new ArgumentException("No such object in queue");
			// Rebuilds the queue without every element equal to obj, so duplicates are all dropped
			// and order is kept.
			Queue tempQueue = new Queue(_queue);
			_queue.Clear();
			while(tempQueue.Count>0)
			{
				Object o = tempQueue.Dequeue();
				// A null element in the queue throws here, since Equals is called on it.
				if(!o.Equals(obj)) _queue.Enqueue(o);
			}
			OnRemove(new CollectionEventArgs(obj));
		}

		/// <summary>
		/// Makes sure the queue has the sepcified capacity. If there are more elements, they are dequeued
		/// </summary>
		/// <param name="capacity"></param>
		private void DequeueToCapacity(int capacity)
		{
			if(capacity == -1)return;
			while(_queue.Count>capacity)_queue.Dequeue();
		}

		[NonSerialized]
		private CollectionChangeEventhandler _remove;

		public event CollectionChangeEventhandler RemoveComplete
		{
			add { _remove += value; }
			remove { _remove -= value; }
		}

		protected void OnRemove(CollectionEventArgs e)
		{
			if (_remove != null)
			{
				_remove(this, e);
			}
		}


		#endregion Remove method and event

		/// <summary>
		/// A string representation of the queue (just number of elements)
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("MruQueue(count={0})", _queue.Count);
		}
		/// <summary>
		/// Overloaded ToString to indicate if the contents of the queue should 
		/// be shown as well
		/// </summary>
		/// <param name="showQueue"></param>
		/// <returns></returns>
		public string ToString(bool showQueue)
		{
			if(!showQueue) 
				return this.ToString();
			else
			{
				string txt = "";
				IEnumerator tempEnum = _queue.GetEnumerator();
				while(tempEnum.MoveNext())
				{
					// Each element goes on its own line, including after the last.
					txt += tempEnum.Current + Environment.NewLine;
				}
				return txt;
			}
		}

		#region Properties

		[XmlElement("Capacity")]
		public int Capacity
		{
			get{return _capacity;}
			// A smaller value takes effect only at the next Add; existing items are not trimmed
			// here.
			set{this._capacity = value;}
		}
		

		public int Count
		{
			get{return _queue.Count;}
		}


		public bool Contains(Object obj)
		{
			return _queue.Contains (obj);
		}

		#endregion Properties


		#region IEnumerator Methods

		public IEnumerator GetEnumerator()
		{
			return _queue.GetEnumerator();
		}

		#endregion IEnumerator Methods
	}
}
