/*
 * An EEPromModule over raw bytes that accepts only layout Version_10. Assigning any other version
 * throws NotSupportedException before the base version changes, while reading simply returns the
 * base value.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromAutoDummy : EEPromModule
	{
		public EEPromAutoDummy(byte[] specificData)
			: base(specificData)
		{
		}

		public override LayoutVersion Version
		{
			get
			{
				return base.Version;
			}
			set
			{
				if (value != LayoutVersion.Version_10)
					throw new NotSupportedException(string.Format(
								"EEPromAutoDummy.set_Version: Layout version {0}, not supported", value));
				base.Version = value;
			}
		}
	}
}
