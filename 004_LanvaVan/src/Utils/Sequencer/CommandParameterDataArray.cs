using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// A command parameter holding an array of measured or calculated data (a signal, an index or
	/// scan number list). Its name is also its property name.
	/// </summary>
	[Serializable]
	public class CommandParameterDataArray : CommandParameter
	{
		public CommandParameterDataArray(string name, IParameter parameter)
			: base(name, name, parameter, IParameterDirection.Out)
		{
		}

		public CommandParameterDataArray(string name, IParameter parameter, IParameterDirection direction, ParameterType parameterType)
			: base(name, name, parameter, direction, parameterType)
		{
		}

		public CommandParameterDataArray(string name, IParameter parameter, IParameterDirection direction, string unit, ParameterType parameterType)
			: base(name, name, parameter, direction, unit, parameterType)
		{
		}
	}
}
