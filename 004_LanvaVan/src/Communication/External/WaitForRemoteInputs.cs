using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Reflection;

using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Communication.External
{
	/// <summary>
	/// Waits on eight remote inputs by reading them as one byte from an external device through its
	/// GET special command, with the device chosen by name.
	/// </summary>
	[Serializable]
	public class WaitForRemoteInputs : WaitForTrigger, ISimulatable
	{

		public WaitForRemoteInputs()
		{
			// Both are set to the declaring type's name, so renaming the class changes these
			// strings too.
			LocalizedText	= ViewDataID  = MethodBase.GetCurrentMethod().DeclaringType.Name;
			Name			= MethodBase.GetCurrentMethod().DeclaringType.Name; 

			//Parameters
			this.CommandParameters13.Add(new CommandParameter(DeviceNameParameter, DeviceNameParameter, new ParameterObject<string>("DigitalIO_1"), IParameterDirection.In));

			CommandParameters13.SetParent(this);
		}

		#region Parameters

		public const string DeviceNameParameter = "DeviceName";

		[Editor(typeof(ExternalDeviceCommandSpecialHelper), typeof(UITypeEditor))]
		public string DeviceName
		{
			get
			{
				// The cast relies on the parameter added in the constructor, whose default value
				// is "DigitalIO_1".
				return (string)CommandParameters13[DeviceNameParameter].Value;
			}
			set
			{
				CommandParameters13[DeviceNameParameter].Value = value;
			}
		}

		#endregion

		/// <summary>
		/// Eight matches the width of the byte that GetCurrentValue returns.
		/// </summary>
		protected override int NumberOfBits
		{
			get { return 8; }
		}

		public override bool AlwaysNeedsEmbeddedObject
		{
			get
			{
				return false;
			}
		}

		protected override byte GetCurrentValue()
		{
			IExternalDevice device = ExternalDeviceRepository.Find(DeviceName);

			if (device != null)
			{
				// The code treats an empty or null validation reply as GET being accepted; any
				// other text skips the read.
				if (string.IsNullOrEmpty(device.ValidateSpecial("GET", string.Empty)) == true)
				{
					string response = device.Special("GET", string.Empty);
					// Parses the reply as a base-2 string, so "00000101" gives 5. More than
					// eight digits, or any character other than 0 or 1, throws, so a failed
					// read gives no value and the wait goes on.
					return Convert.ToByte(response, 2);
				}
			}

			// A missing device or a refused GET reads as 0, so a trigger of 0 is met by either.
			return 0;
		}

		#region ISimulatable

		public SimulatorBase GetSimulator()
		{
			return new WaitForRemoteInputsSimulator(this);
		}

		#endregion
	}

	/// <summary>
	/// Checks the command's configuration without touching hardware, by looking up the named device
	/// and its supported specials.
	/// </summary>
	class WaitForRemoteInputsSimulator : SimulatorBase
	{
		public WaitForRemoteInputsSimulator(WaitForRemoteInputs command)
			: base(command)
		{
		}

		private WaitForRemoteInputs WaitForRemoteInputsCommand
		{
			get
			{
				return (WaitForRemoteInputs)ExecCommand;
			}
		}

		protected override void OnSimulate(SimulatedData simulatorData)
		{
			IExternalDevice device = ExternalDeviceRepository.Find(WaitForRemoteInputsCommand.DeviceName);
			// The else-if adds at most one error: a missing device is reported, and the GET check
			// only runs for a device that exists.
			if (device == null)
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ExternalDeviceNotAvailable, WaitForRemoteInputsCommand.DeviceName), WaitForRemoteInputsCommand));
			else if (device.Specials.Contains("GET") == false)
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ExternalDeviceNotSupportSpecial, WaitForRemoteInputsCommand.DeviceName, "GET"), WaitForRemoteInputsCommand));

			// Runs after the checks whether or not an error was added, so the errors are returned
			// together with the base simulation results.
			base.OnSimulate(simulatorData);
		}
	}
}
