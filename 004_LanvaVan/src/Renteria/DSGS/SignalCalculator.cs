/*
 * Abstract base for periodic DAC signals timed by a step time Tstep per point and a point count
 * Npts. Subclasses map between step and period, and Frequency converts through that mapping, so
 * frequencies are quantized to whole microsecond steps. Setting Tstep or Npts raises its change
 * event on every assignment, even when the value is unchanged. GetDacValues turns the subclass's
 * real-valued GetSignal output into 16-bit setpoint values.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.DSGS
{
	public abstract class SignalCalculator
	{
		private int _tStep;
		public int Tstep
		{
		    get { return _tStep; }
		    set 
			{ 
				_tStep = value;
				this.OnTstepChanged(new ValueChangeEventArgs<int>(_tStep));
			}
		}
		public event ValueChangeEventHandler<int> TstepChanged;
		protected void OnTstepChanged(ValueChangeEventArgs<int> e)
		{
			if (TstepChanged != null)
			{
				TstepChanged(this, e);
			}
		}

		public virtual double Frequency
		{
		    get { return TstepToFrequency(this.Tstep, this.NrOfWavesPerCycle); }
		    // Round trip is lossy: with Npts 400, 1000 Hz gives a period of 1000, a step of 2, a
		    // period of 800 and back 1250 Hz.
		    set { this.Tstep = FrequencyToTstep(value, this.NrOfWavesPerCycle); }
		}
		public virtual double Amplitude { get; set; }
		public double DC { get; set; }
		public int NrOfWavesPerCycle { get; set; }
		public double ModulationTime 
		{
		    get { return NrOfWavesPerCycle / Frequency; }
		}

		// defines the number of points per cycle
		private int _npts;
		public int Npts
		{
			get { return this._npts; }
			set
			{
				this._npts = value;
				this.OnNptsChanged(new ValueChangeEventArgs<int>(_npts));
			}
		}
		public event ValueChangeEventHandler<int> NptsChanged;
		protected void OnNptsChanged(ValueChangeEventArgs<int> e)
		{
			if (NptsChanged != null)
			{
				NptsChanged(this, e);
			}
		}

		public SignalCalculator()
		{
			this.NrOfWavesPerCycle = 1;
		}

		public static double TperiodToFrequency(int tperiod_us, int loops)
		{
		    // For example, a period of 1000 with loops 1 gives 1000 Hz; a period of 0 gives
		    // infinity.
		    return 1e6 / Convert.ToDouble(tperiod_us) * loops;
		}
		public static int FrequencyToTperiod(double f, int loops)
		{
			// Math.Round rounds midpoints to even; f of 0 makes Convert.ToInt32 throw
			// OverflowException.
			return Convert.ToInt32(Math.Round(1e6 / f * loops));
		}
		public double TstepToFrequency(int tstep, int loops)
		{
		    return TperiodToFrequency(this.TstepToTperiod(tstep), loops);
		}
		public int FrequencyToTstep(double f, int loops)
		{
			int TPeriod = SignalCalculator.FrequencyToTperiod(f, loops);
			return this.TperiodToTstep(TPeriod);
		}
		public List<short> GetDacValues()
		{
			List<short> dacValues = new List<short>();
			this.GetSignal().ForEach(v =>
			{
				// Each real value is converted by Dac164Convert and then cast to short.
				dacValues.Add((short)Dac164Convert.RealToSetpointValue(v));
			});
			return dacValues;
		}

		public static List<double> GetDefaultTestFrequencies()
		{
		    return new List<double>() 
			{10000, 7000, 5000, 2250, 1000, 
				700, 500, 250, 210, 190, 160, 140, 
				110, 100, 90, 80, 65, 50, 37, 27,
				21, 18, 15, 12, 10, 8, 5, 1
			};

		}
		public class SignalTestSetSettings
		{
			public int TIntervalMin { get; set; }
		}

		#region abstract methods

		public abstract int TstepToTperiod(int tstep);
		public abstract int TperiodToTstep(int tp);
		public abstract List<double> GetSignal();
		public abstract SignalCalculator.SignalTestSetSettings GetTestSetSettings();
		public abstract List<SignalCalculator> CreateTestSet(List<double> frequencies, SignalCalculator.SignalTestSetSettings testSetSettings);
		#endregion


	}
}
