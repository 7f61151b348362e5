/*
 * Times a pulse within an interval: the embedded wait subtracts the sampler's duration and a fixed
 * overhead from the interval, while the actual interval adds both onto the base result.
 */
using System;

using LanvaVan.Utils.Sequencer;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria.PulseMeasurement
{
	[Serializable]
	public class HVAPulse : HVAPulseBase
	{
		private const int pulseTimeOverheadInµs = 10;

		internal HVAPulse(IExecCommand command, string formatRename, double value, double step, double pulseTime) 
			: base(command, formatRename, value, step, pulseTime)
		{
			FractionOfPulseToSample = 0.5;
		}

		protected HVAPulse(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		protected override double CalcEmbeddedWaittime(HEISampler sampler, double intervalTime)
		{
			// Seconds become whole microseconds so they subtract directly from the sampler's
			// microsecond Duration; e.g. 0.001 s with 200 µs sampling gives (1000 - 200 - 10) /
			// 1e6 = 0.00079 s.
			var intervalTimeInµs = Convert.ToInt32(intervalTime * 1e6);

			var samplingTime = 0;
			// A null sampler counts as zero sampling time, here and when adding back below.
			if (sampler != null)
			{
				samplingTime = sampler.Duration;
			}

			var embeddedWaitingTime = Convert.ToDouble(intervalTimeInµs - samplingTime - pulseTimeOverheadInµs) / 1000000;
			
			return embeddedWaitingTime;
		}
		protected override double CalcActualIntervalTime(HEISampler sampler)
		{
			var actualIntervalTime = base.CalcActualIntervalTime(sampler);

			if (sampler != null)
			{
				actualIntervalTime += Convert.ToDouble(sampler.Duration) / 1e6;
			}

			actualIntervalTime += Convert.ToDouble(pulseTimeOverheadInµs) / 1e6;

			return actualIntervalTime;
		}
	}
}
