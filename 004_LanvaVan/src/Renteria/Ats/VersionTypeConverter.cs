using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Shows and parses LayoutVersion values by member name in property grids.
	/// </summary>
	public class VersionTypeConverter : EnumConverter
	{
		public VersionTypeConverter()
			: base(typeof(LayoutVersion))
		{
		}
	}
}
