/*
 * Base for calibrations that switch between two correction regions at RegionSelectionFrequency;
 * derived classes use region 1 at or below it and region 2 above it.
 */
using LanvaVan.Renteria.FIA.IA;
using static LanvaVan.Renteria.IA;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
	internal abstract class RegionCalibration : IACalibrationFunction
	{
		protected RegionCalibration(double regionSelectionFrequency)
		{
			RegionSelectionFrequency = 1000000.0;
		}

		public double RegionSelectionFrequency
		{
			get;
			set;
		}
	}
}
