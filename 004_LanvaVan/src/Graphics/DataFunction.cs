/*
 * Builds a DataArray by applying a ResultFunction to each element, either to pairs taken from two
 * inputs or to every value of one input.
 */
namespace LanvaVan.Graphics
{
	public class DataFunction: DataArray
	{		
		public DataFunction(LanvaVan.Maths.ResultFunction<double> function, DataArray inputA, DataArray inputB, int count)
		{
            // Reads inputA and inputB at indices 0 to count - 1, so both must hold at least count
            // values.
            for (int i = 0; i < count; i++)
				Add(function.Value(inputA[i], inputB[i]));
			
			return;
		}	

        public DataFunction(LanvaVan.Maths.ResultFunction<double> function, DataArray input)
		{
            foreach (double input_i in input)
                Add(function.Value(input_i));
						
			return;
		}
	}
}
