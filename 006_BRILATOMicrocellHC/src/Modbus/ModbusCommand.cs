/*
 * Modbus function codes: read holding registers, write a single register, and write multiple
 * registers.
 */
namespace BRILATO.MicrocellHC.Modbus
{
	public enum ModbusCommand : int
	{
		ReadRegisters = 3,
		WriteSingleRegister = 6,
		WriteRegisters = 16
	}
}
