using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Simulation
{
	/// <summary>
	/// What a check of a procedure carries from command to command: the findings (ResultInfoList),
	/// the estimated memory the run will take, and keyed state such as the simulated instrument
	/// ("Instrument").
	/// </summary>
	public class SimulatedData : Dictionary<string, object>
	{
		private readonly List<ResultInfo> _resultInfoList = new List<ResultInfo>();
		private ulong _memoryFootPrintMultiplier = 1;

		/// <summary>
		/// The value stored under key, or null when there is none.
		/// </summary>
		public new object this[string key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		public List<ResultInfo> ResultInfoList
		{
			get { return _resultInfoList; }
		}

		/// <summary>
		/// The estimated memory of the simulated commands, in bytes.
		/// </summary>
		public ulong MemoryFootPrint { get; set; }

		/// <summary>
		/// How often the commands simulated now will run: the product of the counts of the repeats
		/// around them.
		/// </summary>
		public ulong MemoryFootPrintMultiplier
		{
			get { return _memoryFootPrintMultiplier; }
		}

		/// <summary>
		/// Entering a repeat of count times multiplies the footprint of what follows by count.
		/// </summary>
		public void IncreaseMemoryFootPrintMultiplier(ulong count)
		{
			_memoryFootPrintMultiplier *= count;
		}

		/// <summary>
		/// Leaving the repeat undoes IncreaseMemoryFootPrintMultiplier with the same count.
		/// </summary>
		public void DecreaseMemoryFootPrintMultiplier(ulong count)
		{
			if (count != 0)
				_memoryFootPrintMultiplier /= count;
		}
	}
}
