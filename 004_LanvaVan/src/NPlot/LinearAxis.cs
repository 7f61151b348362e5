using System;
using System.Collections.Generic;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Axis with a linear scale. Large ticks fall on a mantissa (1, 2 or 5) times a power of ten,
	/// about every 50 pixels; SmallTickCounts gives the number of small ticks between two large
	/// ones for each mantissa.
	/// </summary>
	public class LinearAxis : Axis
	{
		public LinearAxis()
		{
			Init();
		}

		public LinearAxis(Axis a)
			: base(a)
		{
			Init();
			var la = a as LinearAxis;
			if (la != null)
			{
				Mantissas = (double[])la.Mantissas.Clone();
				SmallTickCounts = (int[])la.SmallTickCounts.Clone();
			}
		}

		public LinearAxis(double worldMin, double worldMax)
			: base(worldMin, worldMax)
		{
			Init();
		}

		private void Init()
		{
			if (Mantissas == null)
				Mantissas = new double[] { 1.0, 2.0, 5.0 };
			if (SmallTickCounts == null)
				SmallTickCounts = new int[] { 4, 1, 4 };
		}

		public override object Clone()
		{
			LinearAxis a = new LinearAxis();
			if (this.GetType() != a.GetType())
			{
				throw new NPlotException("Clone not defined in derived type. Help!");
			}
			DoClone(this, a);
			return a;
		}

		protected static void DoClone(LinearAxis b, LinearAxis a)
		{
			Axis.DoClone(b, a);
			a.Mantissas = (double[])b.Mantissas.Clone();
			a.SmallTickCounts = (int[])b.SmallTickCounts.Clone();
		}

		/// <summary>
		/// Leading digits a large tick step may have.
		/// </summary>
		public double[] Mantissas { get; set; }

		/// <summary>
		/// Small ticks between two large ticks, one entry per mantissa.
		/// </summary>
		public int[] SmallTickCounts { get; set; }

		/// <summary>
		/// Wanted distance between two large ticks in pixels.
		/// </summary>
		private const double LargeTickSpacing = 50.0;

		private double _largeTickStep;
		private int _mantissaIndex;

		/// <summary>
		/// The smallest mantissa times power of ten that is not below step.
		/// </summary>
		private double NiceStep(double step, out int mantissaIndex)
		{
			double exponent = Math.Floor(Math.Log10(step));
			double power = Math.Pow(10.0, exponent);
			double mantissa = step / power;
			for (int i = 0; i < Mantissas.Length; ++i)
			{
				if (Mantissas[i] >= mantissa - 1e-9)
				{
					mantissaIndex = i;
					return Mantissas[i] * power;
				}
			}
			mantissaIndex = 0;
			return Mantissas[0] * power * 10.0;
		}

		internal override void WorldTickPositions_FirstPass(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions)
		{
			largeTickPositions = new List<double>();
			smallTickPositions = null;
			_largeTickStep = double.NaN;

			double min = Math.Min(WorldMin, WorldMax);
			double max = Math.Max(WorldMin, WorldMax);
			double range = max - min;
			if (!Utils.IsFinite(range) || range <= 0.0)
				return;

			double length = Utils.Distance(physicalMin, physicalMax);
			double count = Math.Max(2.0, length / LargeTickSpacing);
			double step = NiceStep(range / count, out _mantissaIndex);
			_largeTickStep = step;

			double first = Math.Ceiling(min / step - 1e-9) * step;
			for (int i = 0; ; ++i)
			{
				double v = first + i * step;
				if (v > max + step * 1e-9)
					break;
				// A value that only misses zero by rounding is written as zero.
				if (Math.Abs(v) < step * 1e-9)
					v = 0.0;
				largeTickPositions.Add(v);
				if (i > 1000)
					break;
			}
		}

		internal override void WorldTickPositions_SecondPass(Point physicalMin, Point physicalMax, List<double> largeTickPositions, ref List<double> smallTickPositions)
		{
			if (smallTickPositions != null)
				return;
			smallTickPositions = new List<double>();
			if (double.IsNaN(_largeTickStep))
				return;

			int n = (_mantissaIndex < SmallTickCounts.Length) ? SmallTickCounts[_mantissaIndex] : 0;
			if (n <= 0)
				return;

			double min = Math.Min(WorldMin, WorldMax);
			double max = Math.Max(WorldMin, WorldMax);
			double step = _largeTickStep / (n + 1);
			double first = Math.Floor(min / _largeTickStep) * _largeTickStep;
			for (int i = 1; ; ++i)
			{
				double v = first + i * step;
				if (v > max)
					break;
				if (i % (n + 1) == 0 || v < min)
					continue;
				smallTickPositions.Add(v);
				if (i > 20000)
					break;
			}
		}
	}
}
