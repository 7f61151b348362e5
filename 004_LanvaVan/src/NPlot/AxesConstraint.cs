using System;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// A rule the 2D surface applies to the physical axes after layout.
	/// </summary>
	public abstract class AxesConstraint
	{
		/// <summary>
		/// Adjusts the physical ends of the axes.
		/// </summary>
		public abstract void ApplyConstraint(PhysicalAxis pXAxis1, PhysicalAxis pYAxis1, PhysicalAxis pXAxis2, PhysicalAxis pYAxis2);

		/// <summary>
		/// Keeps world units per pixel of the chosen Y axis at Ratio times those of the chosen X
		/// axis, by narrowing the plot area in x or in y (centred).
		/// </summary>
		public class AspectRatio : AxesConstraint
		{
			public AspectRatio(double ratio, PlotSurface.XAxisPosition xAxis, PlotSurface.YAxisPosition yAxis)
			{
				Ratio = ratio;
				XAxisPosition = xAxis;
				YAxisPosition = yAxis;
			}

			public double Ratio { get; }

			public PlotSurface.XAxisPosition XAxisPosition { get; }

			public PlotSurface.YAxisPosition YAxisPosition { get; }

			public override void ApplyConstraint(PhysicalAxis pXAxis1, PhysicalAxis pYAxis1, PhysicalAxis pXAxis2, PhysicalAxis pYAxis2)
			{
				PhysicalAxis px = XAxisPosition == PlotSurface.XAxisPosition.Bottom ? pXAxis1 : pXAxis2;
				PhysicalAxis py = YAxisPosition == PlotSurface.YAxisPosition.Left ? pYAxis1 : pYAxis2;
				if (px == null || py == null || px.Axis == null || py.Axis == null)
					return;
				if (px.PhysicalLength == 0 || py.PhysicalLength == 0)
					return;

				double xPerPixel = px.Axis.WorldLength / px.PhysicalLength;
				double yPerPixel = py.Axis.WorldLength / py.PhysicalLength;
				if (!(xPerPixel > 0.0) || !(yPerPixel > 0.0) || Ratio <= 0.0)
					return;
				double wantedY = xPerPixel * Ratio;

				if (yPerPixel < wantedY)
				{
					// Too many pixels for the y range: make the y extent shorter.
					int newLength = (int)(py.Axis.WorldLength / wantedY);
					int cut = (py.PhysicalLength - newLength) / 2;
					Shrink(pYAxis1, pYAxis2, cut, true);
				}
				else
				{
					int newLength = (int)(px.Axis.WorldLength * Ratio / yPerPixel);
					int cut = (px.PhysicalLength - newLength) / 2;
					Shrink(pXAxis1, pXAxis2, cut, false);
				}
			}

			private static void Shrink(PhysicalAxis a1, PhysicalAxis a2, int cut, bool vertical)
			{
				foreach (PhysicalAxis a in new[] { a1, a2 })
				{
					if (a == null)
						continue;
					Point min = a.PhysicalMin;
					Point max = a.PhysicalMax;
					if (vertical)
					{
						// Y axes run from the bottom (min) up to the top (max).
						min.Y -= cut;
						max.Y += cut;
					}
					else
					{
						min.X += cut;
						max.X -= cut;
					}
					a.PhysicalMin = min;
					a.PhysicalMax = max;
				}
			}
		}
	}
}
