using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Ats;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
	#region class HEqcm

	/// <summary>
	/// Represents the Electrochemical Quartz Crystal Microbalance
	/// Renteria Module in a <see cref="TheRenteria">TheRenteria instance</see>.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class HEqcm : HRenteriaModuleBase, 
		IGetSetValueDescriptor,
		IAtsSupport
	{
		#region construction

		/// <summary>
		/// Constructor that takes the 1 based index of the instance
		/// </summary>
		/// <param name="index">1 based instance index</param>
		public HEqcm( int index ) 
			: base( index )
		{

		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public HEqcm()
			: this( 0 )
		{

		}

		#endregion

		#region protected overrides

		/// <summary>
		/// Supplies the embedded object that the Eqcm property casts back; returning another type
		/// would make Eqcm null.
		/// </summary>
		protected override EObjectBase CreateEmbeddedObject( Apk.FunctionCallLayer fcl )
		{
			return new Eqcm( fcl );
		}

		#endregion

		#region public properties

		/// <Summary>See <see cref="Eqcm">Eqcm class</see> for more information.</Summary>
		[System.ComponentModel.DefaultValue(true), System.ComponentModel.Description("Eqcm EObject")]
		[System.ComponentModel.Category("Embedded")]
		public Eqcm Eqcm
		{
			get
			{
				// Null when the embedded object is not an Eqcm, so callers such as IsInitialized
				// would throw.
				return EObjectBase as Eqcm;
			}
		}

		/// <summary>
		/// ToString overridden
		/// </summary>
		public override string ToString()
		{
			return "HEqcm";
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Eqcm;
		}

		public override bool IsInitialized
		{
			get
			{
				// IsConnected is checked first so Eqcm is not queried while the module is
				// disconnected.
				return IsConnected && Eqcm.IsInitialized;
			}
		}

		protected override void OnInitialize()
		{
			Eqcm.Initialize();
		}

		#endregion

		#region public methods

		/// <summary>
		/// Returns the corresponding Renteria module type for the Input ADC of this signal module, <see cref="LanvaVan.Renteria.RenteriaModule.EQCM"/>.
		/// </summary>
		/// <value><see cref="LanvaVan.Renteria.RenteriaModule.EQCM"/></value>
		public override RenteriaModule RenteriaModule
		{
			get
			{
				return RenteriaModule.EQCM;
			}
		}

		#endregion

		#region IGetSetValueDescriptor Members

		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new EqcmGetSetValueDescriptor( this );	
		}

		#region EqcmGetSetValueDescriptor

		public class EqcmGetSetValueDescriptor : GetSetValueDescriptor
		{
			#region ValueNames

			public class ValueNames
			{
				/// <summary>
				/// Represents the status of the Eqcm module.
				/// </summary>
				public const string Status = 
				@"Active";

				/// <summary>
				/// Returns a new list on each call, so callers may modify it freely.
				/// </summary>
				static internal List<string> GetSupportValueNames()
				{
					return new List<string>( new string[] {Status} );
				}
			}

			#endregion

			public EqcmGetSetValueDescriptor( HEqcm hEqcm	)
				: base( hEqcm )
			{
			}

			HEqcm HEqcm
			{
				get
				{
					return Target as HEqcm;
				}
			}

			public override GetSetValues GetSetValues()
			{
				GetSetValues values = base.GetSetValues();

				// The id 0 must match what GetValueID returns for Status, or name lookups and
				// value access disagree.
				values.Add( new GetSetValueOnOffEqcm( HEqcm, (int)Eqcm.ValueId.Status, ValueNames.Status ) );

				return values;
			}

			public override int GetValueID( string name )
			{
				// Any name other than Status yields -1, meaning the value is not supported.
				if ( name == ValueNames.Status )
					return (int)Eqcm.ValueId.Status;
				else
					return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				return ValueNames.GetSupportValueNames();
			}
		}

		#endregion

		#endregion

		#region public static methods

		/// <summary>
		/// Calculates the frequency (in Hz) out of a raw value.
		/// </summary>
		/// <param name="rawValue">The raw value to be converted.</param>
		/// <returns>Frequency (in Hz) out of a raw value.</returns>
		public static double GetCalcValueFromRawValue( int rawValue )
		{
			// Linear calibration with zero offset: frequency = 38.1563e-6 * rawValue, e.g.
			// 1,000,000 gives about 38.16 Hz.
			Polynomial<double> polynomial = new Polynomial<double>( 
				new double[]{ 0.0, 38.1563e-6 } ); //calibration factors
			return polynomial.Value( rawValue );
		}

		#endregion

		#region IAtsSupport Members

		AtsSupport IAtsSupport.GetAtsSupport()
		{
			// Acquisition setup needs the function call layer of a connected module, so this fails
			// early instead.
			if ( !IsConnected )
			{
				throw new ApkExceptionNotConnected();
			}
			AtsSupport atsSupport = new AtsSupport( 
				(int)ATSModuleType.EQCM, 	Index, 
				2, 			Eqcm.FunctionCallLayer );
			
			return atsSupport;
		}

		#endregion

	}

	#endregion
}
