/*
 * Square-root-scaled axis on top of LogAbsAxis: world values map to proportional positions through
 * Math.Sqrt and back by squaring, and no small ticks are drawn. Each constructor runs Init after
 * the base constructor to set the base and large-tick limits.
 */
using System;

namespace LanvaVan.NPlot
{
	public abstract class SquareRootAxis : LogAbsAxis
	{
		protected void DoClone(SquareRootAxis b, SquareRootAxis a)
		{
			// Copies the shared Axis state first, then this class's three tick fields.
			Axis.DoClone (b, a);
			a._numberSmallTicks = b._numberSmallTicks;
			a._largeTickValue = b._largeTickValue;
			a._largeTickStep = b._largeTickStep;
		}

		public SquareRootAxis()
		{
			Init();
		}

		public SquareRootAxis(Axis a) : base( a )
		{
			Init();
		}

		public SquareRootAxis(double worldMin, double worldMax) :
			base(worldMin, worldMax)
		{
			Init();
		}

		private void Init()
		{
			Base = 2.0;
			_maxLargeTicks = 10;
			_maxLargeTicksWhereNoSmallTicks = 4;
		}

		protected override double BaseFunction(double val)
		{
			return Math.Sqrt (val);
		}

		protected override double BaseFunctionReversed(double val)
		{
			return val * val;
		}

		/// <summary>
		/// Function to determine how many small tick marks should be
		/// shown per large tick - given their size in pixels.
		/// </summary>
		/// <param name="bigTickDist"></param>
		protected override int DetermineNumberSmallTicks(double bigTickDist)
		{
			// No small ticks, whatever the large-tick spacing.
			return 0;
		}

		protected override double CalculateWorldFromProportional(float prop)
		{
			double worldMinBase = BaseFunction(WorldMin);
			double worldMaxBase = BaseFunction(WorldMax);

			// Interpolates in square-root space, e.g. WorldMin 0, WorldMax 100, prop 0.5 gives 0 +
			// 0.5·10 = 5, squared to 25.
			double resultBase = worldMinBase + prop * (worldMaxBase - worldMinBase);
			double result = BaseFunctionReversed(resultBase);

			return result;	
		}
		
		public override void IncreaseRange( double percent )
		{
			double range = WorldMax-WorldMin;
			if (!Utils.DoubleAlmostEquals(range, 0.0))
			{      
				// Widens each end by range·percent, e.g. range 10 and percent 0.1 extend both ends
				// by 1.
				range *= percent;
				WorldMax = WorldMax + range;
				WorldMin = WorldMin - range;			
			}
			else
			{
				// A zero range instead scales max by 1.0201 and min by 0.9801.
				WorldMax = WorldMax * BaseFunctionReversed(1.01);
				WorldMin = WorldMin * BaseFunctionReversed(0.99);
			}
		}
	}
}
