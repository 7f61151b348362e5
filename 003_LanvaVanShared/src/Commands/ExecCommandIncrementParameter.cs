using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Commands
{
	/// <summary>
	/// This command increments values of the specified command parameters of type int, double or bool by the specified increment.
	/// </summary>
	[Serializable]
	public class ExecCommandIncrementParameter : ExecCommandBase
	{
		#region Enumerations
		/// <summary>
		/// Specifies the order of all parameters including the parent class.
		/// </summary>
		public enum Indices
		{
			/// <summary>
			/// This parameter contains the offset to the command parameters specified by the parameters with index 1..5
			/// </summary>
			IncrementValue = 0,
			/// <summary>
			/// Indices 1..5 must match the order in which the constructor adds parameters, because
			/// the ParameterNToIncrement getters read by position.
			/// </summary>
			Parameter1ToIncrement,
			Parameter2ToIncrement,
			Parameter3ToIncrement,
			Parameter4ToIncrement,
			Parameter5ToIncrement,
		}
		#endregion

		#region ParameterNames class
		/// <summary>
		/// Class holding the parameter names.
		/// </summary>
		public class ParameterNames
		{
			#region Constants
			/// <summary>
			/// Name for parameter.
			/// </summary>
			public const string Parameter1ToIncrement = "Parameter1ToIncrement";
			/// <summary>
			/// Name for parameter.
			/// </summary>
			public const string Parameter2ToIncrement = "Parameter2ToIncrement";
			/// <summary>
			/// Name for parameter.
			/// </summary>
			public const string Parameter3ToIncrement = "Parameter3ToIncrement";
			/// <summary>
			/// Name for parameter.
			/// </summary>
			public const string Parameter4ToIncrement = "Parameter4ToIncrement";
			/// <summary>
			/// Name for parameter.
			/// </summary>
			public const string Parameter5ToIncrement = "Parameter5ToIncrement";

			/// <summary>
			/// Name for the increment value.
			/// </summary>
			public const string IncrementValue = "IncrementValue";
			#endregion
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Default ctor
		/// </summary>
		public ExecCommandIncrementParameter()
		{
			Name = LocalizedText = "ExecCommandIncrementParameter";

			// Insertion order matters: IncrementValue must be index 0 and the five targets indices
			// 1..5, matching the Indices enum.
			CommandParameters13.Add(new CommandParameter(ParameterNames.IncrementValue, "IncrementValue", new ParameterObject(1D)));
			// Each target starts as an unlinked 0 placeholder; only a link to another command's
			// parameter makes it a target.
			CommandParameters13.Add(new CommandParameter(ParameterNames.Parameter1ToIncrement, "Parameter1ToIncrement", new ParameterObject(0D)));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Parameter2ToIncrement, "Parameter2ToIncrement", new ParameterObject(0D)));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Parameter3ToIncrement, "Parameter3ToIncrement", new ParameterObject(0D)));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Parameter4ToIncrement, "Parameter4ToIncrement", new ParameterObject(0D)));
			CommandParameters13.Add(new CommandParameter(ParameterNames.Parameter5ToIncrement, "Parameter5ToIncrement", new ParameterObject(0D)));
			CommandParameters13.SetParent(this);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets/sets the 'IncrementValue'. This number specifies the amount by which the data should increase for the specified parameters. This parameter value can be negative.
		/// </summary>
		public virtual double IncrementValue
		{
			// Virtual so the signal-based subclass can supply a computed increment instead of the
			// stored parameter value.
			get { return CommandParameters13[ParameterNames.IncrementValue].ValueAsDouble; }
			set { CommandParameters13[ParameterNames.IncrementValue].Value = value; }
		}
		/// <summary>
		/// Gets the parameter that has to be incremented.
		/// </summary>
		[TypeConverter(typeof(LinkedCommandParameterTypeConverter))]
		public ICommandParameter Parameter1ToIncrement
		{
			// Read by index, not name, so reordering the Add calls in the constructor would change
			// which parameter this returns.
			get { return CommandParameters13[1]; }
		}
		/// <summary>
		/// Gets the parameter that has to be incremented.
		/// </summary>
		[TypeConverter(typeof(LinkedCommandParameterTypeConverter))]
		public ICommandParameter Parameter2ToIncrement
		{
			get { return CommandParameters13[2]; }
		}
		/// <summary>
		/// Gets the parameter that has to be incremented.
		/// </summary>
		[TypeConverter(typeof(LinkedCommandParameterTypeConverter))]
		public ICommandParameter Parameter3ToIncrement
		{
			get { return CommandParameters13[3]; }
		}
		/// <summary>
		/// Gets the parameter that has to be incremented.
		/// </summary>
		[TypeConverter(typeof(LinkedCommandParameterTypeConverter))]
		public ICommandParameter Parameter4ToIncrement
		{
			get { return CommandParameters13[4]; }
		}
		/// <summary>
		/// Gets the parameter that has to be incremented.
		/// </summary>
		[TypeConverter(typeof(LinkedCommandParameterTypeConverter))]
		public ICommandParameter Parameter5ToIncrement
		{
			get { return CommandParameters13[5]; }
		}
		#endregion

		#region Base class override
		/// <summary>
		/// Uses OnStart to increment the ICommandParameter Values of the parameters specified by the indices 1..5 by the 'incrementvalue'
		/// </summary>
		protected override void OnStart()
		{
			// The parameterless start runs Prepare, Start and Complete itself with an empty
			// argument array, so the increment also happens on this entry path.
			object[] args = new object[] { };

			Prepare(args);
			Start(args);
			Complete(args);

			base.OnStart();
		}

		/// <summary>
		/// The rest happens here
		/// </summary>
		protected override void OnStart(object[] args)
		{
			// The increment is read once so all five targets get the same amount, even when the
			// subclass computes it from a live signal.
			double incrementValue = IncrementValue;
			IncrementCommandParameter(Parameter1ToIncrement, incrementValue);
			IncrementCommandParameter(Parameter2ToIncrement, incrementValue);
			IncrementCommandParameter(Parameter3ToIncrement, incrementValue);
			IncrementCommandParameter(Parameter4ToIncrement, incrementValue);
			IncrementCommandParameter(Parameter5ToIncrement, incrementValue);
			base.OnStart(args);
		}

		/// <summary>
		/// Adds the increment to one target as a double; for example, 2.5 plus -1 gives 1.5.
		/// </summary>
		private void IncrementCommandParameter(ICommandParameter commandParameter, double incrementValue)
		{
			// An unlinked slot, where Parameter is null, is skipped, so leaving any of the five
			// empty is allowed.
			if (commandParameter.Parameter != null)
			{
				double oldValue = commandParameter.ValueAsDouble;
				double newValue = oldValue + incrementValue;
				commandParameter.Value = newValue;
				EcoTrace.TraceVerbose("Incr.Param.[{0}]: {1} + {2} = {3}", commandParameter.Text, oldValue, incrementValue, newValue);
			}
		}

		/// <summary>
		/// Gets the <see cref="EnumCommandType"/>.
		/// </summary>
		public override EnumCommandType Type
		{
			get { return EnumCommandType.Other; }
		}
		#endregion
	}
}
