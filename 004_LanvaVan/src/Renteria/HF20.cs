/*
 * Wraps an F20 in HRenteriaModuleBase with the Filter role. CreateEmbeddedObject builds the F20
 * from the FunctionCallLayer, OnInitialize switches its filter off, and the F20 property reads it
 * back from EObjectBase. F20GetSetValueDescriptor publishes the single FilterRCTime value by name
 * and id, and GetSetValueRCTime converts between RCTime and the byte held in an EmbValue.
 */
using System; 
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
namespace LanvaVan.Renteria
{
	[Serializable]
	public class HF20 : HRenteriaModuleBase, IGetSetValueDescriptor, IRedirection
	{
		public HF20( int index ) : base( index )
		{
		}
		public HF20() : this (0)
		{}
    
        #region HObjectBase Members

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new F20( fcl );
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Filter;
		}

        protected override void OnInitialize()
        {
            // Relies on EObjectBase already holding an F20, since the as cast in the F20 property
            // gives null otherwise; writes byte 3 under FI20_GetSet_FilterControl.
            F20.FilterRCTime = F20.RCTime.NoFilter;
        }
		#endregion

		public override RenteriaModule RenteriaModule
		{
			get { return RenteriaModule.F20; }
		}

		public F20 F20
		{
			get { return this.EObjectBase as F20; }
		}

	    /// <summary>
		/// Return GetSetValueDescriptor for an instace of HF20.
		/// </summary>
		/// <returns></returns>
		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new F20GetSetValueDescriptor( this );
		}

		#region IRedirection Members

		public SystemSignal RedirectionRoleCurrent
		{
			get { return SystemSignal.CurrentFI20; }
		}

		public SystemSignal RedirectionRolePotential
		{
			get { return SystemSignal.None; }
		}

		public int Signature
		{
			get { return 2; }
		}

		#endregion

		#region substructures

		public class F20GetSetValueDescriptor : GetSetValueDescriptor
		{
			public F20GetSetValueDescriptor( HF20 module ) : base(module) {}

			private	HF20	HF20 { get { return this.Target as HF20; } }

            public override GetSetValues GetSetValues()
			{
				GetSetValues list = base.GetSetValues();
				// Appends one entry to the base list, bound to this module and the filter-control
				// id.
				list.Add( new GetSetValueRCTime( HF20, (short)F20.ValueId.FI20_GetSet_FilterControl, ValueNames.FilterRCTime ) );
				return list;
			}
			public override int GetValueID( string name )
			{
				// Only FilterRCTime is known; it maps to 2, FI20_GetSet_FilterControl, and any
				// other name, null included, gives -1.
				if( name == ValueNames.FilterRCTime )
				{ return (int)F20.ValueId.FI20_GetSet_FilterControl; }

				return -1;
			}

			public override List<string> GetSupportValueNames()
			{				
				return F20GetSetValueDescriptor.ValueNames.GetSupportValueNames();
			}

			public class ValueNames
			{
				public const string FilterRCTime = "FilterRCTime";

				internal static List<string> GetSupportValueNames()
				{
					return new List<string>( new string[]{ ValueNames.FilterRCTime } );					
				}
			}
		}

		#endregion //substructures
	}

	[Serializable]
	public class GetSetValueRCTime : GetSetValue<F20.RCTime>
	{
		public GetSetValueRCTime( HF20 hF20, int valueId, string name ) : base(hF20, valueId, name)
		{}

		#region IGetSetValue Members

		protected override F20.RCTime ConvertTo( EmbValue e )
		{
			// Enum.ToObject does not range-check, so a byte above 3 becomes an unnamed RCTime
			// rather than an error.
			return (F20.RCTime) Enum.ToObject( typeof(F20.RCTime), e.byteVal );
		}

		protected override EmbValue ConvertFrom( F20.RCTime value)
		{
			return new EmbValue( (byte) value );
		}
		#endregion
	}
}
