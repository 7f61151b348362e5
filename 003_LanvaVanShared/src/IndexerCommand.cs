using System.Collections.Generic;
using LanvaVan.Maths;
using LanvaVan.Maths.Parser;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared
{
    /// <summary>
    /// This command generates an index signal for the signals of its parent.
    /// </summary>
    [System.Serializable]
    public class IndexerCommand : ExecCommandBase, IRerunableExecCommand
    {
        /// <summary>
        /// The parent's parameter with this name is excluded when picking the source signal, so the
        /// index never sizes itself from its own previous output.
        /// </summary>
        private readonly string _destinationName = "Index";
        private readonly string _parameter = "parameter1";
        private readonly string _function = string.Empty;
        private readonly List<string> _keys = new List<string>();

        #region ParameterNames
        public class ParameterNames
        {
            public const string Function = "Function";
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexerCommand"/> class.
        /// </summary>
        public IndexerCommand()
        {
            Name = @"IndexerCommand";
            LocalizedText = @"IndexerCommand";
            ViewDataID = Name;
            // The single parser variable is bound to the chosen signal list in OnStart, so the
            // function INDEXER(parameter1) sees the longest signal.
            _keys.Add(_parameter);
            _function = string.Format("INDEXER({0})", _parameter);
        }

        /// <summary>
        /// Gets or sets the parent.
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
                // Skipping an unchanged parent avoids removing and re-adding the destination,
                // which would reset its value.
                if (value == Parent)
                {
                    return;
                }
                // The destination must be removed while the old parent is still set; after the
                // assignment it would be looked up on the new parent.
                RemoveDestination();
                base.Parent = value;
                AddOrRemoveDestination(_destinationName);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The args.</param>
        protected override void OnStart(object[] args)
        {
            var parser = new ExpressionParserArray();

            List<ICommandParameter> list = CommandDataController.GetSignals(Parent);          
            // Starting at int.MinValue lets even an empty list be picked, so an index is still
            // written when every signal is empty. Ties keep the first signal found.
            int longestCount = int.MinValue;
            System.Collections.IList longestList = null;
            foreach (var signal in list)
            {
                var values = signal.Parameter.Value as System.Collections.IList;
                if (values != null)
                {
                    if (signal.Name != _destinationName)
                        if (values.Count > longestCount)
                        {
                            longestCount = values.Count;
                            longestList = values;
                        }
                }
            }

            // If the parent has no list-valued signal, the destination keeps its previous value
            // and nothing is parsed.
            if (longestList != null)
            {
                var dict = new Dictionary<string, object>();
                foreach (var key in _keys)
                    dict.Add(key, longestList);
                Parent.CommandParameters13[_destinationName].Parameter.Value = new List<double>(parser.Parse(_function, dict));
            }
            base.OnStart(args);
        }

        /// <summary>
        /// Resets the command.
        /// </summary>
        protected override void OnReset()
        {
            if (Parent != null)
            {
                ICommandParameter paramDestination;

                // Clear the dynamic destination scalar value           
                if (Parent.CommandParameters13 != null &&
                Parent.CommandParameters13.Contains(_destinationName))
                {
                    paramDestination = Parent.CommandParameters13[_destinationName];
                    // Only a destination owned by this command is cleared, so a parameter with the
                    // same name added by another command is left alone.
                    if (paramDestination.Parent == this)
                    {
                        paramDestination.Parameter.Value = new List<double>();
                    }
                }
            }
            base.OnReset();
        }

        /// <summary>
        /// Removes the destination from the parent of the parser.
        /// </summary>
        private void RemoveDestination()
        {
            if (Parent == null || Parent.CommandParameters13 == null)
                return;
            List<ICommandParameter> removeCollection = new List<ICommandParameter>();

            // Matches are collected first and removed afterwards because removing while
            // enumerating the collection would invalidate the enumerator.
            foreach (var cp in Parent.CommandParameters13)
                if (Equals(cp.Parent))
                    removeCollection.Add(cp);

            foreach (var cp in removeCollection)
                Parent.CommandParameters13.Remove(cp);
        }



        /// <summary>
        /// Adds or renames the destinatination within the command parameters of the parser parent.
        /// </summary>
        public void AddOrRemoveDestination(string name)
        {
            if (Parent == null || Parent.CommandParameters13 == null)
                return;

            List<ICommandParameter> renamedParameters = new List<ICommandParameter>();

            // Collect all auto generated destinations
            foreach (var cp in Parent.CommandParameters13)
                if (Equals(cp.Parent))
                    renamedParameters.Add(cp);

            // Add the destination if it is not found
            if (renamedParameters.Count == 0)
            {
                var param = new CommandParameterDataArray(name, new ParameterObject(new List<double>()));
                param.Parent = this;
                Parent.CommandParameters13.Add(param);
            }
            else // Or rename all auto-generated destinations
            {
                foreach (var cp in renamedParameters)
                {
                    cp.Unit = string.Empty;
                    cp.Text = name;
                    cp.Name = name;
                }
            }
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
            return new SimIndexerCommand(this);
        }
    }
}
