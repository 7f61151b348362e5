using System.Collections.Generic;

namespace LanvaVan.Renteria.FunctionHandlers {
	/// <summary>
	/// Indexing of values allows to identify them during a GetSetValues call. 
	/// Therefore it is very important that the <see cref="GetValueID(string)">GetValueID</see>, 
	/// returns always the right number for a value. Other applications might depend on this indexing.
	/// </summary>
	public class FHCVGetSetValueDescriptor : GetSetValueDescriptor {
		/// <summary>
		/// Binds the descriptor to one FHCyclicVoltammetry2; FHCV casts the stored target back to
		/// that type.
		/// </summary>
		public FHCVGetSetValueDescriptor(FHCyclicVoltammetry2 fhcv) : base(fhcv) { }

		#region ValueNames
		/// <summary>
		/// This class can be used to get the names of the values of a descriptor without 
		/// needing to instantiate a descriptor.
		/// </summary>
		public class ValueNames {
			public const string ReverseScanDirection = "ReverseScanDirection";
		} 
		#endregion

		#region names of values
		/// <summary>
		/// Holds only the values this descriptor adds on top of the base descriptor.
		/// </summary>
		static readonly List<string> _valueNames = new List<string>(new string[] {
			ValueNames.ReverseScanDirection
		});
		#endregion

		#region FHCV
		private FHCyclicVoltammetry2 FHCV {
			get { return Target as FHCyclicVoltammetry2; }
		}
		#endregion

		#region GetSupportValueNames
		/// <inheritdoc/>   
		public override List<string> GetSupportValueNames() {
			return _valueNames;
		}
		#endregion

		#region GetSetValues
		/// <inheritdoc/>       
		public override GetSetValues GetSetValues() {
			GetSetValues gsvs = base.GetSetValues();          
			// The id 50 here must match the one GetValueID returns for the same name, or lookups
			// by name find the wrong value.
			gsvs.Add(
				new GetSetValue(FHCV, FHCyclicVoltammetry2.Value_index_Get_ToggleScanDirection, ValueNames.ReverseScanDirection, GetSetValue.EnumReadWriteMode.Read)
				);	
			return gsvs;
		}
		#endregion

		#region GetValueID
		/// <summary>
		/// Names this descriptor does not know return -1.
		/// </summary>
		public override int GetValueID(string name) {
			switch (name) {
				case ValueNames.ReverseScanDirection: return FHCyclicVoltammetry2.Value_index_Get_ToggleScanDirection;
				default: return -1;
			}
		} 
		#endregion
	}
}
