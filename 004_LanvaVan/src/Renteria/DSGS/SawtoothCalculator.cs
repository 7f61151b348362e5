/*
 * Builds a triangle signal from four ramps of equal length: up, down, down, up, starting at DC. It
 * therefore rises to DC+Amplitude, falls to DC-Amplitude and returns to DC. The Step and Amplitude
 * setters both recompute Npts as four times PointsPerRamp and snap the other value so that
 * Amplitude equals Step times PointsPerRamp.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths;

namespace LanvaVan.Renteria.DSGS
{
	class SawtoothCalculator : SignalCalculator
	{
		public SawtoothCalculator()
		{
			// _step is already 0.01 here, so 1/0.01 gives 100 points per ramp and Npts 400.
			this.Amplitude = 1;
		}

		public int PointsPerRamp()
		{
			// At least 2 points per ramp; for example, Amplitude 1 and Step 0.3 round 3.33 to 3.
			return Math.Max(2, Convert.ToInt32(Math.Round(this.Amplitude / this.Step)));
		}
		
		public double Step
		{
			set
			{
				this._step = value;
				int PointsPerRamp = this.PointsPerRamp();
				this.Npts = PointsPerRamp * 4;
				// Snaps the step to the ramp count; in the 0.3 example it becomes 0.333.
				this._step = this.Amplitude / PointsPerRamp;
			}
			get
			{
				return this._step;
			}
		}

		public override double Amplitude
		{
			get
			{
				return base.Amplitude;
			} 
			set 
			{
				base.Amplitude = value;
				int PointsPerRamp = this.PointsPerRamp();
				this.Npts = PointsPerRamp * 4;
				base.Amplitude = this.Step * PointsPerRamp;
			}
		}

		private double _step = 0.01;

		#region implemented abstract members of SignalCalculator
		public override int TperiodToTstep(int tp)
		{
			// Integer division truncates: tp 1000 with Npts 400 gives 2.
			return tp/Npts;
		}

		public override int TstepToTperiod(int tpulse)
		{
			return tpulse * Npts;
		}

		private List<double> CalcRamp(int n, ref double start, double step, double ramp)
		{
			List<double> signal = new List<double>();
			while (n-- > 0)
			{
				start += step * ramp;
				signal.Add(start);
			}
			return signal;
		}
		public override List<double> GetSignal()
		{
			List<double> signal = new List<double>();
			int PointsPerRamp = this.Npts / 4;
			double DAC_RealValue = this.DC;
			// With two points per ramp, step 0.5 and DC 0, the signal is 0.5, 1, 0.5, 0, -0.5, -1,
			// -0.5, 0.
			signal.AddRange(CalcRamp(PointsPerRamp, ref DAC_RealValue, this.Step, 1));
			signal.AddRange(CalcRamp(PointsPerRamp, ref DAC_RealValue, this.Step, -1));
			signal.AddRange(CalcRamp(PointsPerRamp, ref DAC_RealValue, this.Step, -1));
			signal.AddRange(CalcRamp(PointsPerRamp, ref DAC_RealValue, this.Step, 1));
			return signal;
		}
		public override SignalCalculator.SignalTestSetSettings GetTestSetSettings()
		{
		    return null;
		}
	    public override List<SignalCalculator> CreateTestSet(List<double> frequencies, SignalCalculator.SignalTestSetSettings testSetSettings)
		{
			List<SignalCalculator> list = new List<SignalCalculator>();
			frequencies.ForEach(f => 
			{
				// Frequency is assigned after Tstep, so its setter replaces Tstep with the value
				// derived from f.
				list.Add(new SawtoothCalculator() { Amplitude = 1, Tstep = 25, Frequency = f });
			});
			return list;
		}
		#endregion
	}
}
