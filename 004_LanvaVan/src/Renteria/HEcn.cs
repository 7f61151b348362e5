using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Host side of the ECN module (electrochemical noise input). Its signals (role uri "Ecn_0")
	/// are sampled while the cell is off; its one setting is the reference voltage subtracted
	/// from the measured potential.
	/// </summary>
	[Serializable]
	public class HEcn : HPxEcn, IGetSetValueDescriptor
	{
		public HEcn(int index)
			: base(index)
		{
		}

		public HEcn()
			: this(0)
		{
		}

		public override RenteriaModule RenteriaModule
		{
			get { return RenteriaModule.Ecn; }
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Ecn;
		}

		public override string ToString()
		{
			return "HEcn";
		}

		#region GetSetValueDescriptor support
		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new EcnGetSetValueDescriptor(this);
		}

		public class EcnGetSetValueDescriptor : GetSetValueDescriptor
		{
			public EcnGetSetValueDescriptor(HEcn ecn)
				: base(ecn)
			{
			}

			private HEcn HEcn
			{
				get { return Target as HEcn; }
			}

			public override GetSetValues GetSetValues()
			{
				GetSetValues values = base.GetSetValues();
				values.Add(new GetSetValueDouble(HEcn, PxEcn.Index_GetSet_ReferenceVoltage, ValueNames.ReferenceVoltage, 0.0));
				return values;
			}

			public override int GetValueID(string name)
			{
				if (name == ValueNames.ReferenceVoltage)
					return PxEcn.Index_GetSet_ReferenceVoltage;
				return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				return ValueNames.GetSupportValueNames();
			}

			public class ValueNames
			{
				public const string ReferenceVoltage = "ReferenceVoltage";

				internal static List<string> GetSupportValueNames()
				{
					return new List<string>(new string[] { ReferenceVoltage });
				}
			}
		}
		#endregion
	}
}
