/*
 * Maps the symbols "=", ">" and "<" onto three ActionConfiguration values, on top of the base
 * converter's dictionary.
 */
namespace LanvaVan.Renteria.Options {
	using System.Collections.Generic;
	using LanvaVan.Utils;
	

	#region ActionConfigurationTypeConverter
    public class ActionConfigurationTypeConverter : EnumTypeConverter<ActionConfiguration> {
		protected override Dictionary<string, ActionConfiguration> GetDictionary() {
			Dictionary<string, ActionConfiguration> enums = base.GetDictionary();
            // Dictionary.Add throws ArgumentException if a symbol is already a key.
            enums.Add( "=", ActionConfiguration.ValueEqualsCheckValue );
            enums.Add( ">", ActionConfiguration.ValueGreaterThenCheckValue );
            enums.Add( "<", ActionConfiguration.ValueSmallerThenCheckValue );
			return enums;
		}
	}
	#endregion
}
