using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Common host side of the pX module (<see cref="HPx"/>) and the ECN module
	/// (<see cref="HEcn"/>): both wrap the embedded <see cref="LanvaVan.Renteria.PxEcn"/> object of
	/// their module index, and their signals come from the ADC inputs their outputs are connected
	/// to in the hardware setup.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class HPxEcn : HRenteriaModuleBase
	{
		protected HPxEcn(int index)
			: base(index)
		{
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new PxEcn(Index, fcl);
		}

		[Category("Embedded")]
		public PxEcn PxEcn
		{
			get { return EObjectBase as PxEcn; }
		}
	}
}
