using System;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Class enables access to Eqcm values via a <see cref="GetSetValueOnOff"/>.
	/// </summary>
	/// <remarks>Support the following: <see cref="HEqcm.EqcmGetSetValueDescriptor.ValueNames.Status">Status</see>.</remarks>
	[Serializable]
	public class GetSetValueOnOffEqcm : GetSetValue<OnOff> 
	{
		#region construction

		public GetSetValueOnOffEqcm( HEqcm hEqcm, int valueId, string name )
			: base( hEqcm, valueId, name )
		{
		}

		#endregion

		protected override OnOff ConvertTo( EmbValue e )
		{
			// Only the lowest bit carries the state; other bits are ignored, so 0x02 reads as Off.
			if ( ( e.byteVal & (byte)1 /*overload with explicit cast*/ ) == 0 )
			{
				return OnOff.Off;
			}
			return OnOff.On;
		}

		protected override EmbValue ConvertFrom( OnOff value )
		{
			// Everything other than On is written as 0.
			if ( value == OnOff.On )
			{
				return new EmbValue( 1 );
			}
			return new EmbValue( 0 );
		}
	}
}
