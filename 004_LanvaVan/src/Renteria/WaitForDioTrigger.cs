using System;
using System.Reflection;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Holds the sequence until the input lines of a port of the DIO module match the mask (or the
	/// time limit expires).
	/// </summary>
	[Serializable]
	public class WaitForDioTrigger : WaitForTrigger, ISimulatable
	{
		#region Parameter names
		/// <summary>
		/// Names of the parameters this command adds to those of <see cref="WaitForTrigger"/>.
		/// </summary>
		public new class ParameterNames
		{
			public const string Connector = "Connector";
			public const string Port = "Port";
		}
		#endregion

		public WaitForDioTrigger()
		{
			LocalizedText = ViewDataID = MethodBase.GetCurrentMethod().DeclaringType.Name;
			Name = MethodBase.GetCurrentMethod().DeclaringType.Name;

			CommandParameters13.Add(new CommandParameter(ParameterNames.Connector, ParameterNames.Connector, new ParameterObject<DioGroup>(DioGroup.P1), IParameterDirection.In));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Port, ParameterNames.Port, new ParameterObject<DioPorts>(DioPorts.Port_B), IParameterDirection.In));
			CommandParameters13.SetParent(this);
		}

		/// <summary>
		/// The DIO connector (P1 or P2) whose port is watched.
		/// </summary>
		public DioGroup Connector
		{
			get { return (DioGroup)CommandParameters13[ParameterNames.Connector].Value; }
			set { CommandParameters13[ParameterNames.Connector].Value = value; }
		}

		/// <summary>
		/// The port whose input lines are watched.
		/// </summary>
		public DioPorts Port
		{
			get { return (DioPorts)CommandParameters13[ParameterNames.Port].Value; }
			set { CommandParameters13[ParameterNames.Port].Value = value; }
		}

		/// <summary>
		/// The DIO module of the instrument, or null when it has none.
		/// </summary>
		public HDio Dio
		{
			get { return TheRenteria.DefaultInstance.FindDio(); }
		}

		/// <summary>
		/// A half of port C and the ports of the Systat DIO have 4 lines, the other ports 8.
		/// </summary>
		protected override int NumberOfBits
		{
			get
			{
				if (Port == DioPorts.Port_C_Upper || Port == DioPorts.Port_C_Lower || Dio is HDioSystat)
					return 4;
				return 8;
			}
		}

		/// <summary>
		/// The check runs on the host, so no embedded object is needed outside a sequence.
		/// </summary>
		public override bool AlwaysNeedsEmbeddedObject
		{
			get { return false; }
		}

		/// <summary>
		/// Reads the input lines of the selected port.
		/// </summary>
		protected override byte GetCurrentValue()
		{
			HDio dio = Dio;
			if (dio == null || dio.Dio == null)
				throw new ApkExceptionNotConnected("WaitForDioTrigger: DIO");
			return dio.Dio.GetDioConnector(Connector).GetDioPort(Port).Value;
		}

		#region ISimulatable
		public SimulatorBase GetSimulator()
		{
			return new SimWaitForDioTrigger(this);
		}
		#endregion
	}
}
