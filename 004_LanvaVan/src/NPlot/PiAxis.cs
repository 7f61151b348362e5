using System;
using System.Collections.Generic;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Linear axis for angles in radians: large ticks fall on multiples of pi (or of pi/2, pi/4,
	/// ... when the range is short) and are written as multiples of pi ("2π").
	/// </summary>
	public class PiAxis : LinearAxis
	{
		public PiAxis()
		{
		}

		public PiAxis(Axis a)
			: base(a)
		{
		}

		public PiAxis(double worldMin, double worldMax)
			: base(worldMin, worldMax)
		{
		}

		public override object Clone()
		{
			PiAxis a = new PiAxis();
			if (this.GetType() != a.GetType())
			{
				throw new NPlotException("Clone not defined in derived type. Help!");
			}
			DoClone(this, a);
			return a;
		}

		internal override void WorldTickPositions_FirstPass(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions)
		{
			largeTickPositions = new List<double>();
			smallTickPositions = null;

			double min = Math.Min(WorldMin, WorldMax) / Math.PI;
			double max = Math.Max(WorldMin, WorldMax) / Math.PI;
			double range = max - min;
			if (!Utils.IsFinite(range) || range <= 0.0)
				return;

			double length = Utils.Distance(physicalMin, physicalMax);
			double count = Math.Max(2.0, length / 50.0);
			// Steps in units of pi: 1/8, 1/4, 1/2, then 1, 2, 5 times a power of ten.
			double step = 0.125;
			for (int i = 0; range / step > count && i < 400; ++i)
			{
				if (step < 1.0)
					step *= 2.0;
				else
				{
					double power = Math.Pow(10.0, Math.Floor(Math.Log10(step) + 1e-9));
					double mantissa = Math.Round(step / power);
					step = (mantissa == 1.0 ? 2.0 : mantissa == 2.0 ? 5.0 : 10.0) * power;
				}
			}

			double first = Math.Ceiling(min / step - 1e-9) * step;
			for (double v = first; v <= max + 1e-9 * step; v += step)
			{
				largeTickPositions.Add(v * Math.PI);
				if (largeTickPositions.Count > 1000)
					break;
			}
			smallTickPositions = new List<double>();
		}

		protected override string TickText(double world)
		{
			double n = world / Math.PI;
			if (Math.Abs(n) < 1e-9)
				return "0";
			string s = Math.Round(n, 6).ToString("G6");
			if (s == "1")
				s = string.Empty;
			else if (s == "-1")
				s = "-";
			return s + "\u03c0";
		}
	}
}
