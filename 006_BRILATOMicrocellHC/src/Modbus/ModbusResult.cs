/*
 * Outcome codes for a Modbus exchange: OK for a fully checked reply, and the others name the check
 * or condition that ended it.
 */
namespace BRILATO.MicrocellHC.Modbus
{
	public enum ModbusResult : int
	{
		OK               = 0,
		InvalidRegister  = 1,
		Timeout          = 2,
		CRCwrong         = 3,
		Disconnect       = 4,
		InvalidSID       = 5,
        InvalidCommand   = 6,
        InvalidDataLength = 7,
        ErrorResponse    = 8,
        ErrorResponseCRCWrong = 9,
	}
}
