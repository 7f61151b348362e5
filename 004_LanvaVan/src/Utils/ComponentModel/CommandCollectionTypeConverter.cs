/*
 * Turns a command collection into a short text that states how many commands it holds, for places
 * such as a property grid; other targets and other value types go to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Utils.ComponentModel
{
	public class CommandCollectionTypeConverter : TypeConverter
	{
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType ) {
			if( destinationType == typeof( string ) )
				return true;
			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType ) {
			if( destinationType == typeof( string ) ) {
				if( value == null )
					return "null";
				// The text depends on the count: 0 gives "no commands", 1 gives "1 command." and 5
				// gives "5 commands.".
				if( value is CommandCollection ) {
					CommandCollection x = value as CommandCollection;
					if( x.Count == 0 )
						return "no commands";
					if( x.Count == 1 )
						return "1 command.";
					return x.Count + " commands.";
				}
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

	}
}
