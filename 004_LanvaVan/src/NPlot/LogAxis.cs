using System;
using System.Collections.Generic;
using System.Drawing;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Axis with a logarithmic scale of base Base (10 by default). Values are mapped through
	/// BaseFunction, so a derived axis (square root) can change the scale by overriding it. Large
	/// ticks fall on whole LargeTickStep steps in that scale, at most _maxLargeTicks of them.
	/// </summary>
	public class LogAxis : Axis
	{
		public LogAxis()
		{
			Init();
		}

		public LogAxis(Axis a)
			: base(a)
		{
			Init();
			var la = a as LogAxis;
			if (la != null)
				DoClone(la, this);
		}

		public LogAxis(double worldMin, double worldMax)
			: base(worldMin, worldMax)
		{
			Init();
		}

		private void Init()
		{
			if (_base == 0.0)
				_base = 10.0;
		}

		public override object Clone()
		{
			LogAxis a = new LogAxis();
			if (this.GetType() != a.GetType())
			{
				throw new NPlotException("Clone not defined in derived type. Help!");
			}
			DoClone(this, a);
			return a;
		}

		protected static void DoClone(LogAxis b, LogAxis a)
		{
			Axis.DoClone(b, a);
			a._base = b._base;
			a._largeTickStep = b._largeTickStep;
			a._largeTickValue = b._largeTickValue;
			a._numberSmallTicks = b._numberSmallTicks;
			a._maxLargeTicks = b._maxLargeTicks;
			a._maxLargeTicksWhereNoSmallTicks = b._maxLargeTicksWhereNoSmallTicks;
		}

		#region Settings

		private double _base;

		/// <summary>
		/// Step between large ticks in the scale of BaseFunction (1 = one decade); null = 1.
		/// </summary>
		protected double? _largeTickStep;

		/// <summary>
		/// A large tick falls on this value (in world units); null = on whole steps.
		/// </summary>
		protected double? _largeTickValue;

		/// <summary>
		/// Small ticks between two large ticks; null = DetermineNumberSmallTicks decides.
		/// </summary>
		protected int? _numberSmallTicks;

		/// <summary>
		/// The step grows until there are no more large ticks than this.
		/// </summary>
		protected int _maxLargeTicks = 8;

		/// <summary>
		/// With more large ticks than this no small ticks are drawn.
		/// </summary>
		protected int _maxLargeTicksWhereNoSmallTicks = 8;

		public double Base
		{
			get { return _base; }
			set { _base = value; }
		}

		public double LargeTickStep
		{
			get { return _largeTickStep ?? 1.0; }
			set { _largeTickStep = value; }
		}

		public double LargeTickValue
		{
			get { return _largeTickValue ?? double.NaN; }
			set { _largeTickValue = value; }
		}

		public int NumberSmallTicks
		{
			get { return _numberSmallTicks ?? 0; }
			set { _numberSmallTicks = value; }
		}

		#endregion

		#region Scale

		protected virtual double BaseFunction(double val)
		{
			return Math.Log(val) / Math.Log(_base);
		}

		protected virtual double BaseFunctionReversed(double val)
		{
			return Math.Pow(_base, val);
		}

		protected override double WorldToProportion(double coord)
		{
			double bMin = BaseFunction(WorldMin);
			double bMax = BaseFunction(WorldMax);
			return (BaseFunction(coord) - bMin) / (bMax - bMin);
		}

		protected override double CalculateWorldFromProportional(float prop)
		{
			double bMin = BaseFunction(WorldMin);
			double bMax = BaseFunction(WorldMax);
			return BaseFunctionReversed(bMin + prop * (bMax - bMin));
		}

		/// <summary>
		/// Widens the range by percent of its length in the log scale at each end.
		/// </summary>
		public override void IncreaseRange(double percent)
		{
			double bMin = BaseFunction(WorldMin);
			double bMax = BaseFunction(WorldMax);
			double range = bMax - bMin;
			if (!Utils.DoubleAlmostEquals(range, 0.0))
			{
				range *= percent;
				WorldMax = BaseFunctionReversed(bMax + range);
				WorldMin = BaseFunctionReversed(bMin - range);
			}
			else
			{
				WorldMax = WorldMax * _base;
				WorldMin = WorldMin / _base;
			}
		}

		#endregion

		#region Ticks

		/// <summary>
		/// Small ticks per large tick, given the distance of two large ticks in pixels: Base - 2
		/// (the values 2..Base-1 times the large tick) when there is room for them.
		/// </summary>
		protected virtual int DetermineNumberSmallTicks(double bigTickDist)
		{
			if (bigTickDist < 30.0)
				return 0;
			return Math.Max(0, (int)Math.Round(_base) - 2);
		}

		private double _usedStep;

		internal override void WorldTickPositions_FirstPass(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions)
		{
			largeTickPositions = new List<double>();
			smallTickPositions = null;
			_usedStep = double.NaN;

			double bMin = BaseFunction(Math.Min(WorldMin, WorldMax));
			double bMax = BaseFunction(Math.Max(WorldMin, WorldMax));
			if (!Utils.IsFinite(bMin) || !Utils.IsFinite(bMax) || bMax <= bMin)
				return;

			double step = LargeTickStep;
			if (!(step > 0.0))
				step = 1.0;
			int maxTicks = Math.Max(2, _maxLargeTicks);
			while ((bMax - bMin) / step > maxTicks)
				step *= 2.0;
			_usedStep = step;

			double origin = 0.0;
			if (_largeTickValue.HasValue && _largeTickValue.Value > 0.0)
				origin = BaseFunction(_largeTickValue.Value);
			double first = origin + Math.Ceiling((bMin - origin) / step - 1e-9) * step;
			for (double b = first; b <= bMax + 1e-9 * step; b += step)
			{
				largeTickPositions.Add(BaseFunctionReversed(b));
				if (largeTickPositions.Count > 1000)
					break;
			}
		}

		internal override void WorldTickPositions_SecondPass(Point physicalMin, Point physicalMax, List<double> largeTickPositions, ref List<double> smallTickPositions)
		{
			if (smallTickPositions != null)
				return;
			smallTickPositions = new List<double>();
			if (double.IsNaN(_usedStep) || largeTickPositions.Count > _maxLargeTicksWhereNoSmallTicks)
				return;

			double bMin = BaseFunction(Math.Min(WorldMin, WorldMax));
			double bMax = BaseFunction(Math.Max(WorldMin, WorldMax));
			double length = Utils.Distance(physicalMin, physicalMax);
			double bigTickDist = length * _usedStep / (bMax - bMin);

			int n = _numberSmallTicks ?? DetermineNumberSmallTicks(bigTickDist);
			if (n <= 0)
				return;

			double min = Math.Min(WorldMin, WorldMax);
			double max = Math.Max(WorldMin, WorldMax);
			// Between two large ticks v and the next: v * 2, v * 3, ... v * (n + 1).
			double first = Math.Floor(bMin / _usedStep) * _usedStep;
			for (double b = first; b <= bMax; b += _usedStep)
			{
				double v = BaseFunctionReversed(b);
				double next = BaseFunctionReversed(b + _usedStep);
				for (int m = 2; m <= n + 1; ++m)
				{
					double s = v * m;
					if (s >= next)
						break;
					if (s >= min && s <= max)
						smallTickPositions.Add(s);
				}
			}
		}

		#endregion
	}
}
