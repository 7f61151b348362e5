/*
 * Module record that adds no fields to its base. It accepts only layout Version_0 and throws
 * NotSupportedException when any other version is set.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromPGxxxDig : EEPromModule
	{
		public EEPromPGxxxDig(Byte[] specificData)
			: base(specificData)
		{ }

		public override LayoutVersion Version
		{
			get { return base.Version; }
			set
			{
				if (value == LayoutVersion.Version_0)
				{
					base.Version = value;
				}
				else
				{
					throw new NotSupportedException(String.Format("EEPromPGxxxDig.set_Version: Layout version {0}, not supported", value));
				}
			}
		}
	}
}
