using LanvaVan.Renteria.EI.EIParameters;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The objects of an electrochemical interface offered as command parameters, so commands can
	/// link their parameters to them: the interface itself and its setpoints.
	/// </summary>
	public class EIParameters
	{
		private readonly CommandHParameter _electrochemicalInterfaceAsCommandParameter;
		private readonly PropertyAsHCommandParameterCollection _setpointParameters;

		internal EIParameters(HEI ei)
		{
			_electrochemicalInterfaceAsCommandParameter = new CommandHParameter(
				DevStrings.ParameterName_ElectroChemicalInterface, "ElectroChemicalInterface", new HObjectParameter(ei));
			_setpointParameters = new PropertyAsHCommandParameterCollection(ei);
		}

		/// <summary>
		/// The electrochemical interface as a command parameter.
		/// </summary>
		public CommandHParameter ElectrochemicalInterfaceAsCommandParameter
		{
			get { return _electrochemicalInterfaceAsCommandParameter; }
		}

		/// <summary>
		/// The setpoints of the interface as command parameters, one per setpoint, named after the
		/// setpoint.
		/// </summary>
		public PropertyAsHCommandParameterCollection SetpointParameters
		{
			get { return _setpointParameters; }
		}
	}
}
