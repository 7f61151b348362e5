/*
 * Picks commands with a filter and pulls values from each through a chain of selectors. The
 * filter's result for a start command, or its sub-filter's result for each of those, gives the
 * commands to read. Each one goes through SelectFunction and then down the SubSelector chain, and
 * the outputs are flattened into one list. Filter must be set before GetProviders, GetResults or
 * GetUnit are called. Clone copies the sub-selector chain but shares the filter.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.FilterAndSelect
{
	[Serializable]
	public abstract class Selector : ICloneable
	{
		private FilterBase _filter;
		private Selector _subSelector;
		private string _text;

		public Selector(string Text)
		{
			_text = Text;
		}

		public Selector SubSelector
		{
			get
			{
				return _subSelector;
			}
			set
			{
				_subSelector = value;
			}
		}
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		/// <summary>
		/// Reads and writes the text of the last selector in the chain, not this one's own text.
		/// </summary>
		public string SelectorText
		{
			get
			{
				if(_subSelector != null)
				{
					return _subSelector.SelectorText;
				}
				return _text;
			}
			set
			{
				if(_subSelector != null)
				{
					this.SubSelector.SelectorText = value;
				}
				else
				{
					_text = value;
				}
			}
		}

		public FilterBase Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}
		/// <summary>
		/// Keeps each command once, in order of first appearance, with equality decided by the
		/// command's Equals.
		/// </summary>
		public List<ICommand> GetProviders(ICommand command)
		{
			List<ICommand> retVal = new List<ICommand>();
	
			foreach (ICommand provider in _filter.Result(command))
			{
				if(_filter.SubFilter == null)
				{
					if(!retVal.Contains(provider))
					{
						retVal.Add(provider);
					}
				}
                else
                {
                    foreach (ICommand subProvider in _filter.SubFilter.Result(provider))
                    {
                        if (!retVal.Contains(subProvider))
                        {
                            retVal.Add(subProvider);
                        }
                    }
                }
			}
			return retVal;
		}

		/// <summary>
		/// Unlike GetProviders, no duplicates are removed, so a command reached twice adds its
		/// values twice.
		/// </summary>
		public List<object> GetResults(ICommand command)
		{
			var retVal = new List<object>();
			foreach (ICommand provider in _filter.Result(command))
			{
				if(_filter.SubFilter == null)
				{
					AddResults(ref retVal,Select(provider));
				}
				else
				{
					foreach (ICommand subProvider in _filter.SubFilter.Result(provider))
					{
						AddResults(ref retVal,Select(subProvider));
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Without a sub-filter the last non-empty unit wins; units "", "m", "s" give "s". With a
		/// sub-filter, the break stops only the inner loop, so a later provider can still replace
		/// the unit. An empty string is returned when no unit is found.
		/// </summary>
		public string GetUnit(ICommand command)
		{
			string retVal = string.Empty;
			foreach (ICommand provider in _filter.Result(command))
			{
				if (_filter.SubFilter == null)
				{
				    string result = Unit(provider);
				    if (!string.IsNullOrEmpty(result))
				    {
				        retVal = result;
				    }
				}
				else
				{
					foreach (ICommand subProvider in _filter.SubFilter.Result(provider))
					{
						string result = Unit(subProvider);
                        if (!string.IsNullOrEmpty(result))
                        {
                            retVal = result;
                            break;
                        }
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Flattens one result into the list. Null is ignored. Strings are added whole even though
		/// they are enumerable, and other collections add their items one by one.
		/// </summary>
		protected void AddResults(ref List<object> list,object result)
		{
			if (result == null) return;
			// Covariance makes reference-type collections match here. Value-type ones, such as
			// List<int>, fall through to the non-generic loop below.
			if (result is IEnumerable<object>)
			{
				list.AddRange((IEnumerable<object>)result);
				return;
			}
			if(result is System.Collections.IEnumerable && !(result is string))
			{
				foreach (var o in ((System.Collections.IEnumerable)result))
				{
				    list.Add(o);
				}
			}
			else
			{
				list.Add(result);
			}
		}

		private object Select(object obj)
		{
			if (_subSelector == null) return SelectFunction(obj);
			// A chain A→B→C computes C(B(A(x))), each selector working on the previous one's
			// output.
			return _subSelector.Select(SelectFunction(obj));
		}
		private string Unit(object obj)
		{
			if (_subSelector == null) return SelectUnit(obj);
			// Each sub-selector receives the unit string from the selector above it as input, not
			// the original command.
			return _subSelector.Unit(SelectUnit(obj));
		}

		protected abstract object SelectFunction(object obj);
		/// <summary>
		/// The default empty unit is treated by GetUnit as "no unit".
		/// </summary>
		protected virtual string SelectUnit(object obj)
		{
			return string.Empty;
		}

		#region ICloneable Members

		public object Clone()
		{
			// MemberwiseClone copies references, so the clone shares the filter and the text. Only
			// the sub-selector chain is cloned, recursively.
			Selector clone = this.MemberwiseClone() as Selector;
			if (SubSelector != null)
			{
				clone.SubSelector = SubSelector.Clone() as Selector;
			}
			return clone;
		}

		#endregion


	}
}
