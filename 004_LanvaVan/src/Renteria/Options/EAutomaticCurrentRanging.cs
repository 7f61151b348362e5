
/*
 * Wraps an automatic current ranging option object that the constructor creates through the
 * function call layer, storing the result in _handle. Each property then reads or writes one
 * integer value of that object through GetValue and SetValue, keyed by its own fixed value id.
 */
namespace LanvaVan.Renteria.Options
{
	public class EAutomaticCurrentRanging : EmbeddedOptionBase
	{
		/// <summary>
		/// Ids 21 to 25 are distinct, so each property maps to exactly one value slot.
		/// </summary>
		const int ValueId_GetSetCurrentrangeObject = 21;
		const int ValueId_GetSetCheckOvlUnlObject = 22;
		const int ValueId_CalculatedProperty	   = 23;
		const int ValueId_CalculatedProperty1      = 24;
		const int ValueId_CalculatedProperty2      = 25;

		internal EAutomaticCurrentRanging(LanvaVan.Renteria.Apk.FunctionCallLayer fcl):base(fcl)
		{
			_handle = CreateEmbeddedObject(FGH.Options.FunctionId.CreateOptionAutomaticCurrentranging);
		}

		internal int GetSetCurrentRangeHandle
		{
			// Only the intVal member of the fetched value is returned.
			get { return GetValue(ValueId_GetSetCurrentrangeObject).intVal; }
			set { SetValue(ValueId_GetSetCurrentrangeObject, value); }
		}

		internal int GetSetCheckOverloadUnderloadHandle
		{
			get { return GetValue(ValueId_GetSetCheckOvlUnlObject).intVal; }
			set { SetValue(ValueId_GetSetCheckOvlUnlObject, value); }
		}

		internal int CalculatedPropertyHandle
		{
			get { return GetValue(ValueId_CalculatedProperty).intVal; }
			set { SetValue(ValueId_CalculatedProperty, value); }
		}

		internal int CalculatedProperty1Handle
		{
			get { return GetValue(ValueId_CalculatedProperty1).intVal; }
			set { SetValue(ValueId_CalculatedProperty1, value); }
		}

		internal int CalculatedProperty2Handle
		{
			get { return GetValue(ValueId_CalculatedProperty2).intVal; }
			set { SetValue(ValueId_CalculatedProperty2, value); }
		}
	}
}
