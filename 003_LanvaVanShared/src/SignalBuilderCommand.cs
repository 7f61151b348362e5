/*
 * Collects the values picked by a chain of filter selectors and publishes them as output list
 * parameters, registered dynamically in the parent's parameter collection; a simulator class
 * validates that setup. Whenever the filter or the parent changes, on prepare, and after
 * deserialization, CreateDestinations rebuilds one output per distinct selector name and reuses
 * any existing parameter of that name. A run goes OnPrepare (rebuild and empty the lists), then
 * OnStart (fill each list from selector results found under an ancestor SearchDepth levels up,
 * then optionally sort the lists together), then OnReset (empty them again).
 * GetCommandParameterName is shared by the builder, filling, sorting and validation, so all of
 * them address the same parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using LanvaVan.Maths;
using LanvaVan.Overall;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.ViewData;
using Resources = LanvaVan.Shared.Properties.Resources;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;


namespace LanvaVan.Shared
{
    [Serializable()]
    [Editor(typeof(FilterUITypeEditor), typeof(UITypeEditor))]
    public class SignalBuilderCommand : ExecCommandBase, IRerunableExecCommand, IRealtimeBehaviorSupport
    {
        /// <summary>
        /// Sort direction flags. The setters keep at most one of them true, and OnStart sorts only
        /// when one is set.
        /// </summary>
        private bool _sortArraysLowToHigh;
        private bool _sortArraysHighToLow;
        /// <summary>
        /// Number of parent levels to climb before searching for providers and results. The
        /// constructor sets 1, which means the direct parent.
        /// </summary>
        private int _searchDepth;

        /// <summary>
        /// Key of the filter parameter, used as both its name and its property name.
        /// </summary>
        public class ParameterNames
        {
            public const String Filter = "Filter";
        }

        public SignalBuilderCommand()
        {
            _searchDepth = 1;
            this.LocalizedText = this.Name = "SignalBuilderCommand";
            ViewDataID = "SignalBuilderCommand";
            // The filter is stored as an input command parameter rather than a field, so the
            // Filter property reads and writes through this entry.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Filter, ParameterNames.Filter,
                                                         new ParameterObject(new ParameterProviderFilter(Resources.ParameterProviderFilter)),
                                                         IParameterDirection.In));
            CommandParameters13.SetParent(this);
        }

        public SignalBuilderCommand(FilterBase filter)
            : this()
        {
            // Assigning through the property also builds the destinations; with no parent yet,
            // that step returns without effect.
            this.Filter = filter;
        }

        /// <summary>
        /// Returns null when the stored value is not a FilterBase. Setting it rebuilds the output
        /// parameters to match the new selectors.
        /// </summary>
        public FilterBase Filter
        {
            get
            {
                return CommandParameters13[ParameterNames.Filter].Value as FilterBase;
            }
            set
            {
                CommandParameters13[ParameterNames.Filter].Value = value;
                CreateDestinations();
            }
        }

        /// <summary>
        /// Setting true clears SortArraysHighToLow. Setting false leaves the other flag untouched,
        /// so the mutual setter calls stop after one step.
        /// </summary>
        public bool SortArraysLowToHigh
        {
            get
            {
                return _sortArraysLowToHigh;
            }
            set
            {
                _sortArraysLowToHigh = value;
                if (value)
                {
                    SortArraysHighToLow = false;
                }
            }
        }

        public bool SortArraysHighToLow
        {
            get
            {
                return _sortArraysHighToLow;
            }
            set
            {
                _sortArraysHighToLow = value;
                if (value)
                {
                    SortArraysLowToHigh = false;
                }
            }
        }

        public int SearchDepth
        {
            get
            {
                return _searchDepth;
            }
            set
            {
                _searchDepth = value;
            }
        }

        /// <summary>
        /// Adds every provider that each selector of filter and of its sub-filter chain reports
        /// under root, skipping nulls and duplicates. Does nothing when there is no parent with
        /// parameters.
        /// </summary>
        private void GetProviders(ref List<ICommand> providers, ICommand root, FilterBase filter)
        {
            if (filter == null || Parent == null || Parent.CommandParameters13 == null)
            {
                return;
            }

            foreach (Selector selector in filter.Selectors)
            {
                foreach (ICommand provider in selector.GetProviders(root))
                {
                    if (provider != null &&
                        !providers.Contains(provider))
                    {
                        providers.Add(provider);
                    }
                }
            }
            if (filter.SubFilter != null)
            {
                GetProviders(ref providers, root, filter.SubFilter);
            }
        }

        /// <summary>
        /// Builds a fresh list on each read. With SearchDepth 1 the pre-decrement gives 0, so one
        /// step to Parent is taken and the next test at -1 stops. SearchDepth 0 or a negative value
        /// keeps this as root, and climbing also stops at the top of the tree.
        /// </summary>
        public List<ICommand> Providers
        {
            get
            {
                List<ICommand> result = new List<ICommand>();

                IExecCommand root = this;
                int localSearchDepth = this.SearchDepth;
                while (root.Parent != null &&
                      --localSearchDepth >= 0)
                {
                    root = root.Parent;
                }

                GetProviders(ref result, root, this.Filter);
                return result;
            }
        }

        /// <summary>
        /// Holds the dynamic parameters taken from the old parent while Parent changes, so they can
        /// be moved to the new parent.
        /// </summary>
        private CommandParameters13 Removed { get; set; }

        public override IExecCommand Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // Detaches this command's dynamic parameters from the old parent before the
                // switch. If the new parent is null, they stay held in Removed until a later
                // assignment.
                if (Parent != null &&
                    Parent.CommandParameters13 != null)
                {
                    Removed = Parent.CommandParameters13.RemoveDynamic(this);
                }
                base.Parent = value;
                if (Parent != null &&
                    Parent.CommandParameters13 != null &&
                    Removed != null)
                {
                    // Re-registers the carried parameters under the new parent so their values
                    // survive the move; CreateDestinations then reconciles them with the filter by
                    // name.
                    Parent.CommandParameters13.AddDynamic(this, Removed);
                    Removed = null;
                }
                CreateDestinations();
            }
        }

        protected override void OnPrepare(object[] args)
        {
            // Rebuilding before clearing ensures the lists being emptied are the current
            // destination set.
            CreateDestinations();
            ClearDestinations();
            base.OnPrepare(args);
        }

        protected override void OnStart(object[] args)
        {
            // Filling must come before sorting, since DoSorting reorders the lists just filled. A
            // new list is passed, so removing the sort key inside DoSorting leaves the parent's
            // collection intact.
            FillDestinations(Filter);
            if (SortArraysLowToHigh ||
                SortArraysHighToLow)
            {
                DoSorting(new List<ICommandParameter>(Parent.CommandParameters13.GetDynamic(this)));
            }
            base.OnStart(args);
        }

        protected override void OnReset()
        {
            // Empties the destination lists in place; the parameters themselves stay registered.
            ClearDestinations();
            base.OnReset();
        }

        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.StateDependent;
            }
        }

        #region Helper

        /// <summary>
        /// Flattens the CommandParameterSelectors of filter and of every sub-filter in chain order.
        /// GetCommandParameterName uses positions in this list as suffixes.
        /// </summary>
        private static List<CommandParameterSelector> GetAllCommandParameterSelectors(FilterBase filter)
        {
            List<CommandParameterSelector> result =
                filter.Selectors.OfType<CommandParameterSelector>().ToList();
            if (filter.SubFilter != null)
            {
                result.AddRange(GetAllCommandParameterSelectors(filter.SubFilter));
            }
            return result;
        }

        /// <summary>
        /// Called when a sequence was loaded and a provider of a selector has probably changed its signal name.
        /// </summary>
        public void UpdateSignalNames()
        {
            // Names follow SignalName, so a renamed signal yields a new empty destination and the
            // parameter under the old name is dropped.
            CreateDestinations();
        }

        /// <summary>
        /// Other selectors use SelectorText. A CommandParameterSelector uses its SignalName, or
        /// else its ParameterName, and gets its flat index appended unless it is the first in the
        /// chain with that ParameterName. Example: two selectors with ParameterName Speed and no
        /// SignalName at indices 0 and 1 give Speed and Speed[1]. First throws when no selector in
        /// Filter shares the ParameterName, so cps is expected to be reachable from Filter.
        /// </summary>
        public string GetCommandParameterName(Selector s)
        {
            string result = s.SelectorText;
            CommandParameterSelector cps = s as CommandParameterSelector;
            if (cps != null)
            {
                result = cps.SignalName ?? cps.ParameterName;

                List<CommandParameterSelector> commandParameterSelectors = GetAllCommandParameterSelectors(Filter);
                if (commandParameterSelectors.First(cps2 => cps2.ParameterName == cps.ParameterName) != cps)
                {
                    result += string.Format("[{0}]", commandParameterSelectors.IndexOf(cps));
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the selectors in filter order, then the sub-filter, and returns the first
        /// parameter in collection whose name equals a selector's destination name. Returns null
        /// when nothing matches or filter is null.
        /// </summary>
        private ICommandParameter GetFirstParameter(List<ICommandParameter> collection, FilterBase filter)
        {
            if (filter == null)
            {
                return null;
            }
            foreach (Selector s in filter.Selectors)
            {
                String cpName = GetCommandParameterName(s);
                ICommandParameter first = collection.Find(cp => cp != null && cp.Name != null && cp.Name.Equals(cpName));
                if (first != null)
                {
                    return first;
                }
            }
            return GetFirstParameter(collection, filter.SubFilter);
        }

        private void DoSorting(List<ICommandParameter> collection)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            // The parameter of the earliest matching selector becomes the sort key. If its value
            // is not an IList, nothing is sorted.
            ICommandParameter sortOnParameter = GetFirstParameter(collection, Filter);

            IList sortOn = null;
            if (sortOnParameter != null)
            {
                sortOn = sortOnParameter.Value as IList;
            }

            if (sortOn == null)
            {
                return;
            }

            IList coupledList = new ArrayList();
            // The key is removed so it is not also coupled to itself.
            collection.Remove(sortOnParameter);
            collection.ForEach(
                cp =>
                    {
                        // Only lists at least as long as the key are coupled, which keeps indexing
                        // them with the key's indices in range; other parameters are left as they
                        // are.
                        if (cp != null &&
                            cp.Value != null &&
                            cp.Value is IList &&
                            (cp.Value as IList).Count >= sortOn.Count
                           )
                        {
                            coupledList.Add(cp.Value);
                        }
                    });
            // The key list and the coupled lists are handed together to Sort.HeapSort_Collection;
            // high-to-low order is produced afterwards by the reversal below.
            Sort.HeapSort_Collection(ref sortOn, ref coupledList);

            if (SortArraysHighToLow)
            {
                // Reverses only the first sortOn.Count entries of each list. Example: the reversal
                // turns key [1, 2, 3] into [3, 2, 1] and a coupled [a, b, c, d] into [c, b, a, d].
                for (int i = 0, j = sortOn.Count - 1;
                    i < j;
                    ++i, --j)
                {
                    Object swap = sortOn[i];
                    sortOn[i] = sortOn[j];
                    sortOn[j] = swap;
                    foreach (IList coupled in coupledList)
                    {
                        Object coupledSwap = coupled[i];
                        coupled[i] = coupled[j];
                        coupled[j] = coupledSwap;
                    }
                }
            }
        }

        /// <summary>
        /// Actually create the destination parameters in Parent.CommandParameters
        /// </summary>
        private void CreateDestinations()
        {
            if (Parent == null ||
                Parent.CommandParameters13 == null)
            {
                return;
            }

            // All current destinations are taken out first, and only those a selector still names
            // are put back, so parameters for removed selectors disappear.
            CommandParameters13 existing = Parent.CommandParameters13.RemoveDynamic(this);
            CommandParameters13 destinations = new CommandParameters13();

            AddDestinations(existing, destinations, Filter);

            Parent.CommandParameters13.AddDynamic(this, destinations);
        }

        private void AddDestinations(CommandParameters13 existing, CommandParameters13 destinations, FilterBase filter)
        {
            if (filter == null)
            {
                return;
            }
            // Same SearchDepth climb as Providers, used here only to ask each selector for its
            // unit.
            IExecCommand root = this;
            int localSearchDepth = this.SearchDepth;
            while (root.Parent != null &&
                  --localSearchDepth >= 0)
            {
                root = root.Parent;
            }

            foreach (Selector selector in filter.Selectors)
            {
                String name = GetCommandParameterName(selector);
                String unit = selector.GetUnit(root);
                String text = (selector as CommandParameterSelector)?.SignalName ?? selector.SelectorText;
                // A name already produced by an earlier selector is skipped, so duplicate names
                // yield one destination.
                if (!destinations.Contains(name))
                {
                    if (!existing.Contains(name))
                    {
                        // New destinations are output lists of Double, owned by this command and
                        // tagged as SignalBuilder parameters.
                        ICommandParameter destination = new CommandParameter(
                                                         this,
                                                         name,
                                                         String.Empty,
                                                         new ParameterObject(new List<Double>()),
                                                         IParameterDirection.Out,
                                                         unit,
                                                         ParameterType.SignalBuilder
                                                     );
                        // Example: text "Speed (m/s)" with unit m/s becomes "Speed". Only new
                        // destinations get this trimming; reused ones take the text unchanged.
                        String parForText = String.Format(" ({0})", unit);
                        if (text.EndsWith(parForText))
                        {
                            // Remove parameter for
                            text = text.Substring(0, text.Length - parForText.Length);
                        }
                        destination.Text = text;
                        destination.Parent = this;
                        destinations.Add(destination);
                    }
                    else
                    {
                        // An existing parameter keeps its value and object identity; only its text
                        // and unit are refreshed.
                        existing[name].Text = text;
                        existing[name].Unit = unit;
                        destinations.Add(existing[name]);
                    }
                }
            }

            if (filter.SubFilter != null)
            {
                AddDestinations(existing, destinations, filter.SubFilter);
            }
        }

        private void ClearDestinations()
        {
            if (Parent == null ||
                Parent.CommandParameters13 == null)
            {
                return;
            }

            // Lists are cleared in place, so anything holding the same list object sees it empty.
            foreach (ICommandParameter par in Parent.CommandParameters13.GetDynamic(this))
            {
                if (par.Value is IList)
                {
                    (par.Value as IList).Clear();
                }
            }
        }

        private void FillDestinations(FilterBase filter)
        {
            if (filter == null)
            {
                return;
            }
            if (Parent == null ||
                Parent.CommandParameters13 == null)
            {
                return;
            }

            IExecCommand root = this;
            int localSearchDepth = this.SearchDepth;
            while (root.Parent != null &&
                  --localSearchDepth >= 0)
            {
                root = root.Parent;
            }

            foreach (Selector selector in filter.Selectors)
            {
                // Results are fetched fresh on each start and replace the destination's value
                // object.
                List<Object> result = selector.GetResults(root);
                String unit = selector.GetUnit(root);
                // When the selector reports no unit and its filter selects by command type, the
                // unit is looked up in that command's view data by matching a parameter element's
                // ParameterName.
                if (String.IsNullOrEmpty(unit) &&
                    selector.Filter is CommandTypeFilter)
                {
                    ViewDataElement viewDataElement = ViewDataElementHelper.FindViewDataElement(
                        ((CommandTypeFilter)selector.Filter).CommandName);
                    if (viewDataElement != null)
                    {
                        foreach (ViewDataElement subViewDataElement in viewDataElement.SubViewDataElements)
                        {
                                // Only parameter elements have an assigned unit
                                if (subViewDataElement is ParameterViewDataElement)
                            {
                                ParameterViewDataElement pVDE = subViewDataElement as ParameterViewDataElement;
                                if (selector is CommandParameterSelector)
                                    {
                                        string parameterName = ((CommandParameterSelector)selector).ParameterName;
                                    if (pVDE.ParameterName == parameterName)
                                    {
                                        unit = pVDE.Unit;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                String cpName = GetCommandParameterName(selector);
                // Only a parameter owned by this command is written. A same-named parameter
                // belonging to another command is left alone, and SimSignalBuilder reports that
                // conflict.
                if (Parent.CommandParameters13.Contains(cpName) &&
                    this.Equals(Parent.CommandParameters13[cpName].Parent)
                   )
                {
                    Parent.CommandParameters13[cpName].Value = result;
                    if (String.IsNullOrEmpty(Parent.CommandParameters13[cpName].Unit))
                    {
                        // Only update unit if it's not already set
                        // (this would overwrite deserialized unit)
                        Parent.CommandParameters13[cpName].Unit = unit;
                    }
                }
            }
            if (filter.SubFilter != null)
            {
                FillDestinations(filter.SubFilter);
            }
        }
        #endregion Helper

        public override SimulatorBase GetSimulator()
        {
            // Returns the SimSignalBuilder validator for this command.
            return new SimSignalBuilder(this);
        }

        // If the command is loaded from a method file, the filter's selectors might not
        // point to a valid message. Therefore CreateDestinations is called 
        // after deserialization. 
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Returns without effect if no parent with parameters is set at this point.
            CreateDestinations();
        }
    }

   


    /// <summary>
    /// Simulation counterpart of SignalBuilderCommand that adds only validation.
    /// </summary>
    public class SimSignalBuilder : SimulatorBase
    {
        #region Construction
        public SimSignalBuilder(SignalBuilderCommand sb)
            : base(sb)
        {
        }

        #endregion Construction

        #region Validation
        /// <summary>
        /// Null if the wrapped command is not a SignalBuilderCommand.
        /// </summary>
        private SignalBuilderCommand SignalBuilderCommand { get { return ExecCommand as SignalBuilderCommand; } }

        protected override ulong GetMemoryFootPrint()
        {
            return base.GetMemoryFootPrint();
        }

        /// <summary>
        /// The checks are exclusive: the name check runs only when the earlier ones pass, while
        /// base validation runs in every case.
        /// </summary>
        public override void  Validate(SimulatedData simulatorData, bool fix)
        {
            if (SignalBuilderCommand.Filter == null)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Error, 
                        Resources.SignalBuilderNoFilter,
                        SignalBuilderCommand));
            }
            else if (SignalBuilderCommand.Parent == null ||
                     SignalBuilderCommand.Parent.CommandParameters13 == null)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Error, 
                        Resources.SignalBuilderInvalidParent,
                        SignalBuilderCommand));
            }
            else if (SignalBuilderCommand.Parent is ExecCommandRepeat2)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Resources.SignalBuilderResultOutsideRepeat,
                        SignalBuilderCommand));
            }
            else
            {
                // The for loop walks the sub-filter chain, and the foreach visits each selector of
                // the current filter.
                for (FilterBase f = SignalBuilderCommand.Filter; f != null; f = f.SubFilter)
                foreach (Selector s in f.Selectors)
                {
                    String cpName = SignalBuilderCommand.GetCommandParameterName(s);
                    if (SignalBuilderCommand.Parent.CommandParameters13.Contains(cpName) &&
                        !SignalBuilderCommand.Equals(SignalBuilderCommand.Parent.CommandParameters13[cpName].Parent))
                    {
                        simulatorData.ResultInfoList.Add(
                            new ResultInfo(
                                ResultInfo.ResultLevel.Error,
                                String.Format(Resources.SignalBuilderParameterExists, cpName),
                                SignalBuilderCommand));
                    }
                }
            }
            base.Validate(simulatorData, fix);
        }
        #endregion Validation
    }
}
