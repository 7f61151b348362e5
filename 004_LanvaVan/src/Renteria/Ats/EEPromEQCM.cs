/*
 * An EEPromModule over raw bytes whose Version setter admits only Version_10. Other values throw
 * NotSupportedException and leave the stored version unchanged, and the getter passes straight
 * through.
 */
using System;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromEQCM : EEPromModule
	{
		public EEPromEQCM(byte[] specificData)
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
								"EEPromEQCM.set_Version: Layout version {0}, not supported", value));
				base.Version = value;
			}
		}
	}
}
