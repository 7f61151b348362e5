using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;

using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

using LanvaVan.Maths;
using LanvaVan.Maths.Parser;

using LanvaVan.Shared.Extensions;

namespace LanvaVan.Shared
{
	/// <summary>
	/// This commands evaluates a mathematical function and assigns the output to the
	/// command parameters of preceding command(s).
	/// </summary>
	[Serializable]
	[System.ComponentModel.Editor(typeof(MathParserEditorEx), typeof(UITypeEditor))]
	[MainParameter("Function", "Function", true)]
	public class MathParser : ExecCommandBase, IRerunableExecCommand
	{
        #region ParameterNames
        public class ParameterNames
        {
            public const string Function = "Function";
            public const string TargetDepth = "TargetDepth";
        }
        #endregion

        /// <summary>
		/// Constant values for all constants in the function.
		/// </summary>
		private Dictionary<string, double> _constantValues = null;
		private readonly CommandParameter _destination;
		private readonly List<string> _keys;
		private bool _destinationSingleValue;
		private string _destinationName;
		private string _destinationUnit;

		/// <summary>
		/// Initializes a new instance of the <see cref="MathParser"/> class.
		/// </summary>
		public MathParser()
		{
			// A single destination object is kept for the command's lifetime and moved between
			// targets by AddOrRenameDestination.
			_destination = new CommandParameter("Target", "", new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.None);
			_keys = new List<string>();
			Name = LocalizedText = ViewDataID = @"MathParser";

			CommandParameters13.Add(new CommandParameter(ParameterNames.Function, ParameterNames.Function, new ParameterObject(string.Empty), IParameterDirection.In));
			CommandParameters13.Add(new CommandParameter(ParameterNames.TargetDepth, ParameterNames.TargetDepth, new ParameterObject(1), IParameterDirection.In));
			// Parent must be set on the initial parameters so they are seen as owned by this
			// command.
			CommandParameters13.SetParent(this);
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="args">The args.</param>
		protected override void OnPrepare(object[] args)
		{
            // Clearing before the run keeps array results from an earlier run from showing while
            // this run has not written yet.
            ClearDestination();
			base.OnPrepare(args);
		}


		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="args">The args.</param>
		protected override void OnStart(object[] args)
		{
            var parser = new ExpressionParserArray();
            var dict = new Dictionary<string, object>();
			foreach (string key in Keys)
            {
                dict.Add(key, CommandParameters13[key].Parameter.Value);
            }

			// Only destinations that were registered as dynamic for this command on the target are
			// accepted; a missing name stops the run.
			CommandParameters13 dynamicSection = TargetCommand.CommandParameters13.GetDynamic(this);
            if (string.IsNullOrEmpty(DestinationName) || !dynamicSection.Contains(DestinationName))
                throw new Exception("No destination in MathParser");

            ///////////Calculate   
            var ar = parser.Parse(SkipSpaces(Function), dict);

            ///////////Result
			if (_destinationSingleValue)
			{
				// Single-value mode takes the first element; an empty result is stored as 0.
				if (ar.Length != 0)
					dynamicSection[DestinationName].Parameter.Value = ar[0];
				else
					dynamicSection[DestinationName].Parameter.Value = 0d;
			}
			else
			{
				// A scalar result with no variables is repeated to the length of the longest
				// signal of the target, e.g. 3.5 with signals of 10 and 20 points gives 20 copies.
				// An empty longest signal still yields one value.
				if (ar.Length == 1 && dict.Count == 0) // EXPAND function expand single value to all signal values
                {
                    int count = TargetCommand.CommandParameters13.SignalCommandParameters.Select(cp => cp.Value).OfType<IList>().Select(list => list.Count).Max();
                    if (count == 0)
                        count = 1;
                        
                    dynamicSection[DestinationName].Parameter.Value = Enumerable.Repeat(ar[0], count).ToList();
                }
				else
					dynamicSection[DestinationName].Parameter.Value = new List<double>(ar);
			}
            
			base.OnStart(args);
		}
		
		/// <summary>
		/// Resets the command.
		/// </summary>
		protected override void OnReset()
		{
            ClearDestination();
			base.OnReset();
		}

		private void ClearDestination()
		{
			var varSection = TargetCommand.CommandParameters13.GetDynamic(this);

			// Clear the dynamic destination scalar value
			if (varSection.Contains(DestinationName) && !_destinationSingleValue)
				varSection[DestinationName].Parameter.Value = new List<double>();
		}

		# region Utility
		/// <summary>
		/// Function to remove some invalid characters in the parameter names.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		public string SkipUnallowedParameterCharacters(string str)
		{
			StringBuilder builder = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				// Spaces and parentheses are dropped, e.g. "I (mA)" becomes "ImA".
				if (c != ' ' && c != ')' && c != '(')
					builder.Append(c);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Function to remove the spaces from a string.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		public string SkipSpaces(string str)
		{
			StringBuilder builder = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				if (c != ' ')
					builder.Append(c);
			}
			return builder.ToString();
		}
		#endregion

		/// <summary>
		/// Removes the destination from the specified command.
		/// </summary>
		private void RemoveDestination()
		{
			// Find the target parser
	        if (TargetCommand == null || TargetCommand.CommandParameters13 == null)
		        return;

            TargetCommand.CommandParameters13.RemoveDynamic(this);			
		}

		/// <summary>
		/// Adds or renames the destinatination within the command parameters of the parser parent.
		/// </summary>
		/// <param name="newName">The new destination name.</param>
		/// <param name="newUnit">The new destination unit.</param>
		public void AddOrRenameDestination(string newName, string newUnit)
		{
            // Test
			if (TargetCommand == null || TargetCommand.CommandParameters13 == null || newName == null)
				return;

            // Adjust single/array value.
			Destination.Parent = this;
			Destination.Unit = newUnit;
			Destination.Name = newName;
			Destination.Text = newName;
			if (DestinationSingleValue)
			{
				// The Signal flag tracks the mode, so a single value is not listed as a signal and
				// an array is.
				Destination.ParameterType &= ~ParameterType.Signal;		
			}
			else
			{
				Destination.ParameterType |= ParameterType.Signal;
			}
			// Switching to a single value keeps the first array element, or 0 for an empty array;
			// switching to an array wraps the scalar as a one-element list.
			if ((Destination.Value != null && Destination.Value is IList) && DestinationSingleValue)
			{
				IList list = Destination.Value as IList;
				if (list.Count > 0)
					Destination.Parameter.Value = list[0];
				else
					Destination.Value = 0d;
			}
			if ((Destination.Value != null && !(Destination.Value is IList)) && !(DestinationSingleValue))
			{
				List<double> list = new List<double>();
				list.Add(Convert.ToDouble(Destination.Value));
				Destination.Value = list;
			}

			// Clean-up destinations
			var dynamicSection = TargetCommand.CommandParameters13.RemoveDynamic(this);
			if (!dynamicSection.Contains(Destination))
				dynamicSection.Add(Destination);

			// Remove this result binding from all other GenericCommands
			foreach (var cmd in CommandModel.CollectCommands<IExecCommand>(CommandModel.FindRootOfCommandModel(this)))
            {
                if (cmd != null &&
                    !cmd.Equals(TargetCommand) &&
                    cmd.CommandParameters13 != null)
                    cmd.CommandParameters13.RemoveDynamic(this);
            }
			TargetCommand.CommandParameters13.AddDynamic(this, dynamicSection);

			DestinationName = newName;
			DestinationUnit = newUnit;
		}

		/// <summary>
		/// Gets the destination command parameter.
		/// </summary>
		/// <value>The destination command parameter.</value>
		private CommandParameter Destination
		{
			get { return _destination; }
		}

		/// <summary>
		/// Gets or sets the parent.
		/// parent is the base command that is affected.
		/// </summary>
		/// <value>The parent.</value>
		public override IExecCommand Parent
		{
			get
			{
				return base.Parent;
			}
			set
			{
				// The destination is removed from the old target before the parent changes because
				// TargetCommand depends on Parent.
				RemoveDestination();
				base.Parent = value;
				AddOrRenameDestination(DestinationName, DestinationUnit);
			}
		}

		/// <summary>
		/// Gets or sets the target depth. The depth counted from the location of the mathparser command within the commandmodel.
		/// </summary>
		/// <value>The target depth.</value>
		public int TargetDepth
		{
			get
			{
				return CommandParameters13[ParameterNames.TargetDepth].Parameter.ValueAsInt;
			}

			set
			{
				// The old target is found from the old depth, so removal must come before the new
				// depth is stored.
				RemoveDestination();
				CommandParameters13[ParameterNames.TargetDepth].Parameter.Value = value;
				AddOrRenameDestination(DestinationName, DestinationUnit);
			}
		}

		/// <summary>
		/// Gets the parent of the head of the command structure where override was made
		/// </summary>
		/// <value>The target command.</value>
		private IExecCommand TargetCommand
		{
			get 
            {
                IExecCommand cmd = this;
                var depth = TargetDepth;
                // Depth counts parent steps and stops at the root, e.g. depth 1 is the direct
                // parent and depth 0 is this command itself.
                while (depth-- > 0 && cmd.Parent != null)
                    cmd = cmd.Parent; 

                return cmd; 
            }
		}

		/// <summary>
		/// Gets the keys.
		/// </summary>
		/// <value>The keys.</value>
		public List<string> Keys
		{
			get { return _keys; }
		}

		/// <summary>
		/// Sets the keys.
		/// </summary>
		/// <param name="keys">The keys.</param>
		public void SetKeys(List<String> keys)
		{
			// Keys to remove are collected first because Keys cannot be changed while it is being
			// enumerated.
			List<String> removed_keys = new List<string>();

			foreach (String key in Keys)
			{
				if (!keys.Contains(key))
				{
					CommandParameters13.Remove(CommandParameters13[key]);
					removed_keys.Add(key);
				}
			}
			foreach (String key in removed_keys)
			{				
				Keys.Remove(key);
			}
			foreach (String key in keys)
			{
				if (!Keys.Contains(key))
				{
					// New variables start as unlinked signal inputs owned by this command; the
					// simulator warns until they are linked.
					CommandParameters13.Add(new CommandParameter(key, "NULL", new ParameterObject(), IParameterDirection.In));
					CommandParameters13[key].ParameterType = ParameterType.Signal;
					CommandParameters13[key].Parent = this;
					Keys.Add(key);
				}
			}			
		}

		/// <summary>
		/// Updates the keys.
		/// </summary>
		public void UpdateKeys()
		{
            var parser = new ExpressionParserArray();
			List<String> keys = parser.Variables(Function);
			SetKeys(keys);
		}		
				
		/// <summary>
		/// Gets or sets a value indicating whether [destination single value].
		/// </summary>
		/// <value><c>true</c> if [destination single value]; otherwise, <c>false</c>.</value>
		public bool DestinationSingleValue
		{
			get
			{
				return _destinationSingleValue;
			}
			set
			{
				// Changing the mode re-registers the destination so its value and Signal flag are
				// converted.
				RemoveDestination();
				_destinationSingleValue = value;
				AddOrRenameDestination(DestinationName, DestinationUnit);
			}
		}

		/// <summary>
		/// Gets or sets the function.
		/// </summary>
		/// <value>The function.</value>
		public string Function
		{
			get
			{
				return CommandParameters13[ParameterNames.Function].Parameter.Value as string;
			}
			set
			{
				CommandParameters13[ParameterNames.Function].Parameter.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the destination.
		/// </summary>
		/// <value>The name of the destination.</value>
		public string DestinationName
		{
			get { return _destinationName; }
			set { _destinationName = value; }
		}

		/// <summary>
		/// Gets or sets the destination the unit.
		/// </summary>
		/// <value>The destination the unit.</value>
		public string DestinationUnit
		{
			get { return _destinationUnit; }
			set { _destinationUnit = value; }
		}

		/// <summary>
		/// Gets the type of the command.
		/// </summary>
		/// <value>The type of the command.</value>
		public override EnumCommandType Type
		{
			get { return EnumCommandType.Measurement; }
		}

		/// <summary>
		/// Gets the simulator of the command.
		/// </summary>
		/// <returns></returns>
		public override SimulatorBase GetSimulator()
		{
			return new SimMathParser(this);
		}

		/// <summary>
		/// Method for replacing the content of the expression to all entities with value
		/// </summary>
		private void UpdateConstantValues()
		{
            var parser = new ExpressionParserArray();
            _constantValues = parser.ConstantValues(Function);
		}

		private void ReplaceConstantValues()
		{
			string function = Function;
			// Longer names are replaced first so that a name which is a prefix of another is not
			// replaced inside it.
			foreach (KeyValuePair<string, double> constantValue in _constantValues.OrderByDescending(kvp => kvp.Key.Length))
				function = function.Replace(constantValue.Key, constantValue.Value.ToString());
			Function = function;
		}

		[OnSerializing]
		internal void OnSerializing(StreamingContext context)
		{
			UpdateConstantValues();
		}

		[OnDeserialized]
		internal void OnDeserialized(StreamingContext context)
		{
			// Stored functions that use "interpolate" are renamed to EXPAND, and the first
			// argument of each EXPAND call is then dropped.
			bool isOk = Function.IndexOf("interpolate", StringComparison.InvariantCultureIgnoreCase) >= 0; //old interpolate function in deserialized measurement
			Function = Function.Replace("interpolate", "EXPAND", StringComparison.InvariantCultureIgnoreCase);
			// Without stored constant values only the argument separators are converted; otherwise
			// the constants are written back into the function.
			if (_constantValues == null)
			{
				Function = ExpressionParser.ConvertFunctionArgumentSeparators(Function);
				if (isOk)
					RemoveFirstArgumentFromExpand();
			}
			else {
				if (isOk)
					RemoveFirstArgumentFromExpand();
				_constantValues.OnDeserialization(this);
				ReplaceConstantValues();
			}
		}

		private void RemoveFirstArgumentFromExpand()
		{
			// The search resumes after the previous match because removing an argument changes the
			// later positions in the string.
			for (int expandIndex = Function.IndexOf("EXPAND", StringComparison.InvariantCultureIgnoreCase); expandIndex >= 0; expandIndex = Function.IndexOf("EXPAND", expandIndex + 1, StringComparison.InvariantCultureIgnoreCase))
			{
				int start = Function.IndexOf("(", expandIndex, StringComparison.InvariantCultureIgnoreCase);
				Function = ExpressionParser.RemoveFirstArgumentFromFunction(Function, start + 1);
			}
			// Removing arguments can drop variables, so the keys are rebuilt from the new
			// function.
			UpdateKeys();
		}
	}
	
	public class MathParserEditorEx : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null) return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null)
			{
				MathParser activeItem = value as MathParser;
				if (activeItem != null)
				{
					MathParserEditor DD = new MathParserEditor();
					DD.SetKeys(activeItem.Keys);
					DD.Expression = activeItem.Function;
					DD.DestinationName = activeItem.DestinationName;
					DD.DestinationUnit = activeItem.DestinationUnit;
					DD.Single = activeItem.DestinationSingleValue;

					// Keys are applied before the mode and destination so the parameters match the
					// new function.
					if (DD.ShowDialog() == DialogResult.OK)
					{
						activeItem.SetKeys(DD.Keys);
						activeItem.Function = DD.Expression;
						activeItem.DestinationSingleValue = DD.Single;
						activeItem.AddOrRenameDestination(DD.DestinationName, DD.DestinationUnit);
					}

				}
			}
			return value;
		}
	}
}
