/*
 * Records named intermediate results of a calculation for later inspection. A caller opts in by
 * adding a list keyed to a result name, typically one of the IntermediateResultNames constants.
 * StoreIntermediate then appends to that list and ignores names with no registered list, and
 * RetrieveIntermediate returns it.
 */
namespace LanvaVan.Renteria
{
    using System.Collections;
    using System.Collections.Generic;

    public class IntermediateResultNames
    {
		public const string AdcRawData = "AdcRawData";
		public const string AdcRawData_fft = "AdcRawData_fft";
		public const string AdcVoltage = "AdcVoltage";
		public const string AdcVoltage_fft = "AdcVoltage_fft";
		public const string BncBiased = "BncBiased";
		public const string BncBiased_fft = "BncBiased_fft";
		public const string BncCoupled = "BncCoupled";
		public const string BncCoupled_fft = "BncCoupled_fft";
		public const string BncVoltage = "BncVoltage";
		public const string BncVoltage_fft = "BncVoltage_fft";

		public const string Physical = "Physical";
		public const string Physical_fft = "Physical_fft";

		public const string FFTComplete = "FFTComplete";
		public const string FFTOfInterest = "FFTOfInterest";


    	public const string H_Raw = "H_Raw";
        public const string H_Calibrated = "H_Calibrated";
        public const string H_Physical = "H_Physical";

        
    }

    /// <summary>
    /// The dictionary is keyed by the list itself, with the name as value, so lookups by name scan
    /// every entry and the first match wins.
    /// </summary>
    public class Intermediates : Dictionary<IList, string>
    {
        public IList<T> RetrieveIntermediate<T>( string id )
        {
            foreach ( KeyValuePair<IList, string> pair in this )
            {
                if ( pair.Value.Equals( id ) )
                {
                    // Null when the stored list is not an IList<T> or the name is absent.
                    return pair.Key as IList<T>;
                }
            }
            return null;
        }

        public void StoreIntermediate<T>( string id, IList<T> results )
        {
            if ( !ContainsValue( id ) )
                return;
            foreach ( KeyValuePair<IList, string> pair in this )
            {
                if ( pair.Value.Equals( id ) )
                {
                    IList storedResult = pair.Key;
                    // A matching List<T> gets the new results appended, so repeated calculations
                    // accumulate in it rather than replace it.
                    if ( storedResult is List<T> )
                    {
                        (( List<T> )storedResult).AddRange( results );
                        break; ;
                    }
                    if ( storedResult.GetType().GetElementType() is T )
                    {
                        foreach ( T element in results )
                        {
                            storedResult.Add( element );
                        }
                    }
                    break;
                }
            }
        }
    }
}
