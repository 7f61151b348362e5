using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Shows a non-ATS revision in property grids as its text ("Yes: 1.2", "No") and lets the
	/// Major/Minor members be edited below it.
	/// </summary>
	public class EEPromMainNonAtsRevisionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			EEPromMainNonAtsRevision revision = value as EEPromMainNonAtsRevision;
			if (destinationType == typeof(string) && revision != null)
			{
				return revision.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
