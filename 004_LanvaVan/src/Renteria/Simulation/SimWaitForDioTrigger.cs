/*
 * Validates a command that waits for a digital I/O trigger. It requires a real, non-surrogate DIO.
 * Systat-type DIOs must use connector P1, port B; other DIOs must have the chosen port configured
 * as input on the simulated instrument. It then checks the trigger mask against the port width.
 * Base validation runs after these checks.
 */
using System;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
	public class SimWaitForDioTrigger : SimFHSimulatorBase
	{
		public SimWaitForDioTrigger(WaitForDioTrigger waitForDioTrigger)
			: base (waitForDioTrigger)
		{
		}

		/// <summary>
		/// The as-cast yields null when ExecCommand is not a WaitForDioTrigger.
		/// </summary>
		private WaitForDioTrigger WaitForDioTrigger
		{
			get
			{
				return ExecCommand as WaitForDioTrigger;
			}
		}
		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			var simulator = SimFHSimulatorBase.GetInstrumentSimulator(simulatorData);

			HDio dio = this.WaitForDioTrigger.Dio;
			// A missing or surrogate DIO gets a single error and skips every port and mask check
			// below.
			if ((dio == null) || dio.IsSurrogate)
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringDio_NoDio, this.WaitForDioTrigger));
			}
			else
			{
				if (dio is HDioSystat)
				{
					if (this.WaitForDioTrigger.Connector != DioGroup.P1 || this.WaitForDioTrigger.Port != DioPorts.Port_B)
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringDio_IllegalPort, this.WaitForDioTrigger));
				}
				else
				{
					// Builds a descriptor of the form "connector.port:Direction" from the
					// converted names; the simulator checks it against Input.
					var descriptor = HDio.DioGetSetValueDescriptor.ConnectorName2String(this.WaitForDioTrigger.Connector) +
												"." + HDio.DioGetSetValueDescriptor.PortName2String(this.WaitForDioTrigger.Port) + ":" + "Direction";

					if (!simulator.GetSetValue_Check(dio, descriptor, DioPortDirection.Input))
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringDio_PortNotInput, this.WaitForDioTrigger));
				}

				byte mask;
				// A mask that parses as a byte is checked by value, unless it is a bit pattern of '0'
				// and '1' with a leading zero; anything else is only checked for length.
				if (!this.WaitForDioTrigger.MaskIsBitPattern && Byte.TryParse(this.WaitForDioTrigger.Mask, out mask))
				{
					// Byte.MaxValue / 2 is integer division and gives 127. On the upper or lower C
					// port, or on a Systat DIO, a mask value of 128 to 255 is an error.
					if ((this.WaitForDioTrigger.Port == DioPorts.Port_C_Upper || this.WaitForDioTrigger.Port == DioPorts.Port_C_Lower || dio is HDioSystat) && mask > Byte.MaxValue / 2)
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringDio_TriggerByteTooLarge, this.WaitForDioTrigger));
				}
				else
				{
					// A mask that is not checked by value is only checked for length. It should be
					// 4 characters on the C port halves and on Systat DIOs and 8 otherwise, and a
					// mismatch is only a warning.
					if (this.WaitForDioTrigger.Port == DioPorts.Port_C_Upper || this.WaitForDioTrigger.Port == DioPorts.Port_C_Lower || dio is HDioSystat)
					{
						if (this.WaitForDioTrigger.Mask.Length != 4)
							simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, String.Format(global::LanvaVan.Properties.Resource.ValidationStringDio_MaskLength, 4), this.WaitForDioTrigger));
					}
					else
					{
						if (this.WaitForDioTrigger.Mask.Length != 8)
							simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, String.Format(global::LanvaVan.Properties.Resource.ValidationStringDio_MaskLength, 8), this.WaitForDioTrigger));
					}
				}
			}

			// Base validation runs after this command's own checks, so its messages follow these
			// in ResultInfoList.
			base.Validate(simulatorData, fix);
		}
	}
}
