/*
 * Narrows what the base parameter selector returns to a 1-based, inclusive range of list items. A
 * single value that is not a list is first wrapped as a one-item list. With no segment set, the
 * whole list is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace LanvaVan.Shared.FilterAndSelect
{
	[Serializable]
	public class IndexedCommandParameterSegmentSelector : CommandParameterSelector
	{
		private IndexedCommandParameterSegment _segment;

		public IndexedCommandParameterSegmentSelector(string text, string parameterName) : base(text, parameterName)
		{
		}

		[Editor(typeof(SegmentUITypeEditor), typeof(UITypeEditor))]
		public IndexedCommandParameterSegment Segment
		{
			get
			{
				return _segment;
			}	
			set
			{
				_segment = value;
			}	
		}

		protected override object SelectFunction(object command)
		{
			object selected = base.SelectFunction (command);
			if(selected == null) return null;
			System.Collections.IList list = null;
			if(selected is System.Collections.IList)
			{
				list = selected as System.Collections.IList;
			}
			else
			{
				list = new List<object>();
				list.Add(selected);
			}
			if(list == null) return null;

			if(_segment == null) return list;

			List<object> resultList = new List<object>();
			// StartIndex is 1-based and EndIndex is inclusive, so start 2 and end 4 read items 1
			// to 3. Indices outside the list are skipped, so a range past the end yields an empty
			// list instead of throwing.
			for(int i = _segment.StartIndex - 1; i < _segment.EndIndex; i++)
			{
				if(i >= 0 && i < list.Count)
				{
					resultList.Add(list[i]);
				}
			}
			return resultList;
		}

	}
}
