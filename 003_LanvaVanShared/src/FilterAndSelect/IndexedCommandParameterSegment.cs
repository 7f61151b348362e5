using System;

namespace LanvaVan.Shared.FilterAndSelect
{
    /// <summary>
    /// Object that marks the segment of a <see cref="CommandParameterSelector"/> that need to be selectoed.
    /// </summary>
    [Serializable]
    public class IndexedCommandParameterSegment : ICloneable
    {
		/// <summary>
		/// Both ends start at 1, so a new segment reads "1".
		/// </summary>
		private int _indexStart = 1;
		private int _indexEnd = 1;

        public int StartIndex { get => _indexStart; set => _indexStart = value; }

		public int EndIndex { get => _indexEnd; set => _indexEnd = value; }

		/// <summary>
		/// A single index prints on its own, and a range prints as "2..5".
		/// </summary>
		public override string ToString()
		{
			if (_indexStart == _indexEnd)
			{
				return _indexStart.ToString();
			}
			return string.Format("{0}..{1}", _indexStart, _indexEnd);
		}

        #region ICloneable Implementation
        /// <summary>
        /// A shallow copy is complete here because both fields are ints.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
		#endregion
	}
}
