/*
 * Switch box module record that adds nothing to its base. Setting the layout version accepts only
 * Version_0 and throws NotSupportedException for any other value.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromSwitchBox : EEPromModule
	{
		public EEPromSwitchBox(Byte[] specificData) : base(specificData)
		{ }

		public override LayoutVersion Version
		{
			get { return base.Version; }
			set
			{
				switch (value)
				{
					case LayoutVersion.Version_0:
						base.Version = value;
						break;

					default:
						string message = String.Format("EEPromSwitchBox.set_Version: Layout version {0}, not supported", value);
						throw new NotSupportedException(message);
				}
			}
		}
	}
}
