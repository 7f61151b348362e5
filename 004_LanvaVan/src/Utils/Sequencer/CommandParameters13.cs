using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// The parameter list of a command (ICommand.CommandParameters13): the command's own
	/// parameters, and the dynamic sections other commands (or the command itself) add to it at
	/// run or edit time. A dynamic parameter is one flagged ParameterType.Dynamic; its Parent is the
	/// command owning the section.
	/// </summary>
	[Serializable]
	public class CommandParameters13 : CommandParameterCollection
	{
		public CommandParameters13()
		{
		}

		/// <summary>
		/// Makes the given command the Parent of every parameter in the list that has none yet;
		/// parameters another command placed here keep their owner.
		/// </summary>
		public void SetParent(object parent)
		{
			IExecCommand command = parent as IExecCommand;
			foreach (ICommandParameter cp in this)
			{
				if (cp != null && cp.Parent == null)
					cp.Parent = command;
			}
		}

		#region Dynamic sections

		private static bool IsDynamicOf(ICommandParameter cp, IExecCommand owner)
		{
			return cp != null
				&& ReferenceEquals(cp.Parent, owner)
				&& (cp.ParameterType & ParameterType.Dynamic) == ParameterType.Dynamic;
		}

		/// <summary>
		/// Adds the parameters as the dynamic section of owner: each becomes Dynamic with owner as
		/// its Parent.
		/// </summary>
		public void AddDynamic(IExecCommand owner, IEnumerable<ICommandParameter> section)
		{
			if (section == null)
				return;
			foreach (ICommandParameter cp in section.ToList())
			{
				if (cp == null)
					continue;
				cp.Parent = owner;
				cp.ParameterType |= ParameterType.Dynamic;
				if (!Contains(cp))
					Add(cp);
			}
		}

		/// <summary>
		/// Takes the dynamic section of owner out of the list and returns it, in list order; the
		/// result is empty when owner has none.
		/// </summary>
		public CommandParameters13 RemoveDynamic(IExecCommand owner)
		{
			CommandParameters13 section = GetDynamic(owner);
			foreach (ICommandParameter cp in section)
			{
				Remove(cp);
			}
			return section;
		}

		/// <summary>
		/// The dynamic section of owner, as a separate list; the parameters stay in this one.
		/// </summary>
		public CommandParameters13 GetDynamic(IExecCommand owner)
		{
			CommandParameters13 section = new CommandParameters13();
			foreach (ICommandParameter cp in this)
			{
				if (IsDynamicOf(cp, owner))
					section.Add(cp);
			}
			return section;
		}

		#endregion

		#region Queries

		private List<ICommandParameter> OfParameterType(ParameterType parameterType)
		{
			List<ICommandParameter> result = new List<ICommandParameter>();
			foreach (ICommandParameter cp in this)
			{
				if (cp != null && (cp.ParameterType & parameterType) == parameterType)
					result.Add(cp);
			}
			return result;
		}

		/// <summary>
		/// The parameters flagged ParameterType.Signal, in list order.
		/// </summary>
		public List<ICommandParameter> SignalCommandParameters
		{
			get { return OfParameterType(ParameterType.Signal); }
		}

		public List<ICommandParameter> CommandParameters(ParameterType parameterType)
		{
			return OfParameterType(parameterType);
		}

		public List<ICommandParameter> SignalCommandParameterList()
		{
			return OfParameterType(ParameterType.Signal);
		}

		public List<ICommandParameter> ResultCommandParameterList()
		{
			return OfParameterType(ParameterType.Result);
		}

		public List<ICommandParameter> DrawableCommandParameterList()
		{
			return OfParameterType(ParameterType.Drawable);
		}

		public bool ContainsResults
		{
			get { return ResultCommandParameterList().Count > 0; }
		}

		/// <summary>
		/// The first signal whose name is one of names; names are tried in the order given, so the
		/// first name is preferred. Null when none is there.
		/// </summary>
		public ICommandParameter FindSignal(params string[] names)
		{
			return FindSignal((IEnumerable<string>)names);
		}

		public ICommandParameter FindSignal(IEnumerable<string> names)
		{
			if (names == null)
				return null;
			List<ICommandParameter> signals = SignalCommandParameters;
			foreach (string name in names)
			{
				ICommandParameter found = signals.FirstOrDefault(cp => cp.Name == name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The first parameter holding the given value object, or null.
		/// </summary>
		public ICommandParameter FindParameter(IParameter parameter)
		{
			foreach (ICommandParameter cp in this)
			{
				if (cp != null && Equals(cp.Parameter, parameter))
					return cp;
			}
			return null;
		}

		/// <summary>
		/// The parameters of type T, in list order.
		/// </summary>
		public IEnumerable<T> CommandParameters<T>()
		{
			foreach (ICommandParameter cp in this)
			{
				if (cp is T)
					yield return (T)cp;
			}
		}

		/// <summary>
		/// The parameters whose value is a T, in list order.
		/// </summary>
		public IEnumerable<ICommandParameter> CommandParametersValue<T>()
		{
			foreach (ICommandParameter cp in this)
			{
				if (cp != null && cp.Value is T)
					yield return cp;
			}
		}

		public int LastIndexOf(ICommandParameter commandParameter)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (ReferenceEquals(this[i], commandParameter))
					return i;
			}
			return -1;
		}

		#endregion
	}
}
