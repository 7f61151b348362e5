/*
 * A fixed-size ring buffer that keeps the latest items up to its size, overwrites the oldest item
 * once it is full, and enumerates from newest to oldest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.Collections {
    [Serializable]
    public class Pipe<T> : IEnumerable<T>, IHistory<T>, IReset {
        private int _size;
        /// <summary>
        /// The array slot of the newest item; it is -1 until the first Add and again after Reset.
        /// </summary>
        private int _lastElementIndex;
        private int _count;
        private readonly T[] _list;

        public Pipe(int size) {
            _lastElementIndex = -1;
            _count = 0;
            Size = size;
            _list = new T[size];
        }

        public int Size {
            get { return _size; }
            private set { _size = value; }
        }

        public int Count {
            get { return _count; }
        }

        public bool IsFull {
            get { return _count == _size; }
        }

        public void Add(T item) {
            if (_count < _size)
                _count++;

            // The index wraps to 0 past the end. With size 3, adding a, b, c, d puts d in slot 0
            // over a, and the count stays at 3.
            _lastElementIndex++;
            if (_lastElementIndex >= _size)
                _lastElementIndex -= _size;
            _list[_lastElementIndex] = item;
        }

        public void AddRange(IEnumerable<T> range) {
            foreach (var item in range)
                Add(item);
        }

        private int ConvertIndexToArrayIndex(int index) {
            // Index 0 is the newest item. Continuing the example, i=0 maps to slot 0 (d), i=1 to
            // -1+3=2 (c) and i=2 to 1 (b), giving d, c, b.
            var getElementIndex = _lastElementIndex - index;

            if (getElementIndex < 0)
                getElementIndex += _size;

            return getElementIndex;
        }

        public IEnumerator<T> GetEnumerator() {
            for (var i = 0; i < _count; i++)
                yield return _list[ConvertIndexToArrayIndex(i)];
        }

        IEnumerator IEnumerable.GetEnumerator() {
            for (var i = 0; i < _count; i++)
                yield return _list[ConvertIndexToArrayIndex(i)];
        }

        public void Reset() {
            _lastElementIndex = -1;
            _count = 0;
        }
    }
}
