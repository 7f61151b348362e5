using System;
using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer.Simulation
{
	/// <summary>
	/// The check of one command before a procedure runs. The procedure check calls, per command,
	/// PreSimulate, Validate (or PostValidate), Simulate, then the same for the child commands, and
	/// PostSimulate last. Subclasses report findings into SimulatedData.ResultInfoList and add the
	/// memory their command's data takes through GetMemoryFootPrint.
	/// </summary>
	public class SimulatorBase
	{
		private readonly IExecCommand _execCommand;

		public SimulatorBase(IExecCommand execCommand)
		{
			_execCommand = execCommand;
		}

		/// <summary>
		/// The command this simulator checks.
		/// </summary>
		public IExecCommand ExecCommand
		{
			get { return _execCommand; }
		}

		/// <summary>
		/// Checks the command's settings before the run; with fix set, a subclass may correct what
		/// it can instead of only reporting it.
		/// </summary>
		public virtual void Validate(SimulatedData simulatorData, bool fix)
		{
		}

		/// <summary>
		/// Checks that need the whole procedure simulated first.
		/// </summary>
		public virtual void PostValidate(SimulatedData simulatorData)
		{
		}

		public void PreSimulate(SimulatedData simulatorData)
		{
			OnPreSimulate(simulatorData);
		}

		/// <summary>
		/// Simulates the command and adds its memory, times the repeats around it, to the
		/// estimate.
		/// </summary>
		public void Simulate(SimulatedData simulatorData)
		{
			OnSimulate(simulatorData);
			simulatorData.MemoryFootPrint += GetMemoryFootPrint() * simulatorData.MemoryFootPrintMultiplier;
		}

		public void PostSimulate(SimulatedData simulatorData)
		{
			OnPostSimulate(simulatorData);
		}

		protected virtual void OnPreSimulate(SimulatedData simulatorData)
		{
		}

		protected virtual void OnSimulate(SimulatedData simulatorData)
		{
		}

		protected virtual void OnPostSimulate(SimulatedData simulatorData)
		{
		}

		/// <summary>
		/// An error with the given message when the input parameter is not linked, that is when no
		/// other parameter in the procedure shares its value; empty when it is linked.
		/// </summary>
		protected List<ResultInfo> ValidateCommandParameterIsLinked(ICommandParameter commandParameter, string message, bool fix)
		{
			List<ResultInfo> result = new List<ResultInfo>();
			if (commandParameter == null
				|| CommandModel.FindAllReferencingCommandParameters(ExecCommand, commandParameter).Count <= 1)
			{
				result.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
			}
			return result;
		}

		/// <summary>
		/// The memory, in bytes, the command's data takes in one run. A command holds no bulk data
		/// of its own; simulators of commands that record data add theirs.
		/// </summary>
		protected virtual ulong GetMemoryFootPrint()
		{
			return 0;
		}
	}
}
