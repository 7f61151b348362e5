/*
 * Carries a result, the command it answers and, when a list is given, the received registers
 * wrapped read-only. With null data, ReceivedData stays null, and no value changes after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace BRILATO.MicrocellHC.Modbus
{
	public class ModbusRTUResponse
	{
		public ModbusRTUResponse(ModbusResult result, ModbusCommand command, IList<UInt16> receivedData)
		{
            Result = result;
            Command = command;
            if (receivedData != null)
            {
                ReceivedData = new RegisterCollection(receivedData);
            }
		}

		public ModbusResult Result
		{
			get;
		}

		public ModbusCommand Command
		{
			get;
		}

		public RegisterCollection ReceivedData
		{
			get;
		}
	}
}
