using System;
using System.Linq;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.FilterAndSelect
{
	/// <summary>
	/// A selector that can link on an <see cref="ICommandParameter"/> object with a specified parameter name
	/// </summary>
	[Serializable]
	public class CommandParameterSelector : Selector
	{
		/// <summary>
		/// Creates a new and empty <see cref="CommandParameterSelector"/> instance
		/// </summary>
		/// <param name="text">A descriptive user text</param>
		/// <param name="parameterName">Name of the command parameter</param>
		public CommandParameterSelector(string text, string parameterName) : this(text, parameterName, string.Empty, null)
		{
		}
		/// <summary>
		/// Creates a new and empty <see cref="CommandParameterSelector"/> instance
		/// </summary>
		/// <param name="text">A descriptive user text</param>
		/// <param name="parameterName">Name of the command parameter</param>
		/// <param name="defaultUnit">Default character unit</param>
		/// <param name="signalName">SignalName used for For live plotting of this value.</param>
		public CommandParameterSelector(string text, string parameterName, string defaultUnit, string signalName = null) : base(text)
		{
			// The default unit is returned when the command has no matching parameter.
			this._parameterName = parameterName;
			this._defaultUnit = defaultUnit;
			this.SignalName = signalName;
		}
		/// <summary>
		/// Name of the <see cref="ICommandParameter"/>
		/// </summary>
		public string ParameterName { get => _parameterName; }
		protected string _parameterName;
		/// <summary>
		/// Default character unit
		/// </summary>
		protected string _defaultUnit;
		/// <summary>
		/// SignalName used for For live plotting of this value.
		/// </summary>
		public string SignalName { get => _signalName; set { if (_signalName != value) { _signalName = value; } } }

		private string _signalName;

		/// <summary>
		/// Null when the object is not an ICommand or lacks the named parameter.
		/// </summary>
		protected override object SelectFunction(object command)
		{
			var cmdp = GetCommandParameter(command);
			if (cmdp == null)
			{
				return null;
			}
			return cmdp.Value;
		}

		protected override string SelectUnit(object command)
		{
			// Falls back to the default unit, which is empty when the selector was built with the
			// two-argument constructor.
			var cmdp = GetCommandParameter(command);
			if (cmdp == null)
			{
				return _defaultUnit;
			}
			return cmdp.Unit;
		}
		private ICommandParameter GetCommandParameter(object command)
		{
			if (command == null)
			{
				return null;
			}
			if (!(command is ICommand))
			{
				return null;
			}
			// Contains is checked first so that a missing name yields null rather than an indexer
			// lookup.
			if (((ICommand)command).CommandParameters13.Contains(this._parameterName))
			{
				return ((ICommand)command).CommandParameters13[this._parameterName];
			}
			return null;
		}
	}
}
