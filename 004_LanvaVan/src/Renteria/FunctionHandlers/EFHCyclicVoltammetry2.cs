/*
 * Reports its get and set method pointers by reading two inherited value indexes through GetValue
 * and returning each as an int; the constructor only passes the function id and call layer on.
 */
using LanvaVan.Renteria.Apk;


namespace LanvaVan.Renteria.FunctionHandlers
{
	internal class EFHCyclicVoltammetry2 : EFunctionHandler
	{
		#region Constructors

		public EFHCyclicVoltammetry2(int functionId, FunctionCallLayer fcl) 
			: base(functionId, fcl)
		{

		}

		public override int PointerToMyGetValueMethod
		{
			get
			{
				return GetValue(Value_index_Get_FunctionpointerGetValue).IntValue;
			}
		}

		public override int PointerToMySetValueMethod
		{
			get
			{
                return GetValue(Value_index_Get_FunctionpointerSetValue).IntValue;
			}
		}



		#endregion
	}
}
