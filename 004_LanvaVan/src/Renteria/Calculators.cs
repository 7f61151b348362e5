/*
 * Keeps named calculation functions in a serializable dictionary and lets a designer open them in
 * a list editor. Callers can look a function up by name, find a function's name by equality, or
 * enumerate only the functions with a given input and output type. ImpedanceCalculation builds its
 * processing chains through that last lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.Serialization;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
    [Serializable]
    [Editor( typeof( CalculatorsCollectionEditor ), typeof( UITypeEditor ) )]
    public class ImpedanceCalculators : Dictionary< string, IFunction >
	{
		#region Construction

		public ImpedanceCalculators()
		{}

        /// <summary>
        /// Deserialization constructor; the Dictionary base restores the entries from the
        /// serialized data.
        /// </summary>
        public ImpedanceCalculators( SerializationInfo info, StreamingContext context ) : base( info, context )
        { }
		
		#endregion

		public IFunction<Tin, Tout> GetFunction<Tin, Tout>( string key )
		{
			// A missing key throws KeyNotFoundException; a function stored under the key with
			// another signature yields null.
			return this[ key ] as IFunction<Tin, Tout>;
		}

		public string GetFunctionID( IFunction f )
		{
			// Linear search by Equals: the first matching key in enumeration order wins, and no
			// match returns an empty string.
			foreach ( string calibratorName in Keys )
			{
				if ( this[ calibratorName ].Equals( f ) )
				{
					return calibratorName;
				}
			}
			return string.Empty;
		}

		public IEnumerable<IFunction<Tin, Tout>> GetFunctions<Tin, Tout>()
		{
			foreach ( IFunction function in Values )
			{
				if ( function is IFunction<Tin, Tout> )
				{
					yield return function as IFunction<Tin, Tout>;
				}
			}
		}
	}

    public class CalculatorsCollectionEditor : CollectionEditor
    {
        public CalculatorsCollectionEditor() : base(typeof(IFunction))
        {
        }

        public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
        {
            var calculators = value as ImpedanceCalculators;
            var calcList =new List<IFunction>();
            foreach ( IFunction item in calculators.Values )
            {
                calcList.Add(item);
            }
            var form = new GenericListEditorForm< IFunction > { SourceT = calcList };
            form.ShowDialog();
            form.Dispose();
            // The same dictionary instance goes back, so the edited property keeps its reference.
            return value;
        }
    }
}
