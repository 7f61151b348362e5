/*
 * Presents one sequencer command as a node in the procedure setup tree, with its parameters and
 * sub-commands as children. GetChildren rebuilds four cached node lists in a fixed order: declared
 * parameters taken from the command's view data, then dynamic parameters, signal parameters and
 * sub-commands. Each reload keeps existing nodes wherever the list has one for the same item, sets
 * this node as their parent and drops the nodes that the current profile hides. When the command
 * type carries a MainParameterAttribute, the value cell edits that one property through a property
 * descriptor; otherwise it shows a bracketed summary of the parameters marked for the summary.
 * GetTiming gives a weight based on the share of sample-taking commands, which the timing display
 * uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.Editors.AutolabControlEditor;
using LanvaVan.Shared.Editors.ChronoMethodsEditor;
using LanvaVan.Shared.Editors.FraEditor;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.ProcedureSetup.PresentationModelNodes;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.ProcedureSetup
{
    internal class ExecCommandNode : ItemNodeBase, IExecCommandNode
    {
        /// <summary>
        /// Sub-command nodes. The list is filled only on reload and only for commands that are not
        /// sequences (see GetChildren), so otherwise it stays empty.
        /// </summary>
        private readonly ItemNodeList _commands;
        /// <summary>
        /// Nodes for the parameters and properties declared in the command's view data, in the view
        /// data's sorted order. The dynamic and signal lists are checked against this one.
        /// </summary>
        private readonly ItemNodeList _commandParameterNodes;
        /// <summary>
        /// Nodes for dynamic parameters that the declared list does not already cover.
        /// </summary>
        private readonly ItemNodeList _dynamicParameterNodes;
        /// <summary>
        /// Nodes for signal parameters that are not already shown by the declared list, the dynamic
        /// list or the view data.
        /// </summary>
        private readonly ItemNodeList _signalParameterNodes;

        public ExecCommandNode(IExecCommand execCommand) : base(execCommand)
        {
            // The lists are created before the null check, so every getter can return a list,
            // empty, even for a node built without a command.
            _commandParameterNodes = new ItemNodeList();
            _dynamicParameterNodes = new ItemNodeList();
            _signalParameterNodes = new ItemNodeList();
            _commands = new ItemNodeList();

            if (execCommand == null)
            {
                return;
            }

            // The view data element is resolved once here; ReloadCommandParameters looks it up
            // again only if it is still null.
            ViewDataElement = ViewDataElementHelper.FindViewDataElement(execCommand.ViewDataID);
            string localizedText = ViewDataElement.GetResourceString(execCommand.ViewDataID);
            // A resource string that is found replaces the command's LocalizedText, which the
            // tooltip later prints. When none is found, the command keeps its current text.
            if (localizedText != null)
            {
                ExecCommand.LocalizedText = localizedText;
            }
        }

        public IExecCommand ExecCommand
        {
            // Null when the wrapped item is not an IExecCommand, because the as-cast does not
            // throw.
            get { return Item as IExecCommand; }
        }

        /// <summary>
        /// Children come in a fixed order: base children, declared parameters, dynamic parameters,
        /// signal parameters, then sub-commands. Dynamic and signal reloads check the declared list
        /// through FindParameter, so the declared list has to be reloaded first; the signal reload
        /// also checks the dynamic list, so that one comes before it.
        /// </summary>
        internal override List<ItemNodeBase> GetChildren(bool reload)
        {
            List<ItemNodeBase> children = base.GetChildren(reload);
            children.AddRange(GetParameterNodes(reload));
            children.AddRange(GetDynamicParameterNodes(reload));
            children.AddRange(GetSignalParameterNodes(reload));

            // Sequences are excluded here, so a sequence node lists only its parameter nodes and
            // no sub-command nodes.
            if (Item is IExecCommand && !(Item is IExecSequence))
            {
                children.AddRange(GetCommandNodes(reload));
            }

            return children;
        }

        protected ItemNodeList GetCommandNodes(bool reloadCommands)
        {
            // Without reload, the cached list from the last reload is returned as it is, break
            // markers included.
            if (reloadCommands)
            {
                // The order matters: break markers are inserted after the list has been refreshed
                // from the command, and profile filtering runs last, on the combined list.
                ReloadCommands();
                InsertMemoryBreaks(_commands);
                FilterNodeList(_commands);
            }

            return _commands;
        }

        /// <summary>
        /// Puts a TimingNode directly before each sub-command that the root sequence node lists in
        /// BreakBefore. This only takes effect when the tree root is an ExtendedSequenceNode with a
        /// non-null BreakBefore. Commands in BreakBefore that are not children of this node are
        /// ignored. Example: commands A, B, C with BreakBefore = {B} give A, TimingNode, B, C.
        /// </summary>
        private void InsertMemoryBreaks(ItemNodeList commands)
        {
            ExtendedSequenceNode root = FindRoot() as ExtendedSequenceNode;
            if (root == null || root.BreakBefore == null)
            {
                return;
            }

            foreach (var memoryCommand in root.BreakBefore)
            {
                // Finds the existing node that wraps this command, or null when the command is not
                // in this list.
                ItemNodeBase itemNodeForItem = commands.GetNodeForItem(memoryCommand);
                if (itemNodeForItem != null)
                {
                    int indexExecCommand = commands.IndexOf(itemNodeForItem);
                    commands.Insert(indexExecCommand, new TimingNode());
                }
            }
        }

        /// <summary>
        /// For an HOption the list is not updated from Commands, but parent links are still set on
        /// whatever the list holds.
        /// </summary>
        private void ReloadCommands()
        {
            if (ExecCommand != null && !(ExecCommand is HOption))
            {
                // UpdateList brings the list in line with the command's current sub-commands.
                _commands.UpdateList(ExecCommand.Commands);
            }

            _commands.SetParent(this);
        }

        private List<ItemNodeBase> GetParameterNodes(bool reloadParameters)
        {
            if (reloadParameters)
            {
                ReloadCommandParameters();
                FilterNodeList(_commandParameterNodes);
            }

            return _commandParameterNodes;
        } 

        /// <summary>
        /// Rebuilds the declared parameter list by walking the view data sub-elements in sorted
        /// order, so the tree follows the view data order rather than the order of the parameter
        /// collection. A property element yields a node for the named property. A parameter element
        /// yields a node for the matching entry in CommandParameters13, and if an element passes
        /// both checks, the parameter node replaces the property node. Existing nodes are reused
        /// wherever the old list has one for the same item.
        /// </summary>
        private void ReloadCommandParameters13()
        {
            ItemNodeList tempNodeList = new ItemNodeList();
            foreach (ViewDataElement viewDataElement in ViewDataElement.SubViewDataElementsSorted)
            {
                // Elements with ViewMode.None are never shown and produce no node.
                if (viewDataElement.ViewMode == ViewMode.None)
                {
                    continue;
                }

                ItemNodeBase parameterNode = null;
                if (viewDataElement is PropertyViewDataElement)
                {
                    parameterNode = _commandParameterNodes.GetNodeForItem(((PropertyViewDataElement)viewDataElement).PropertyName);
                    if (parameterNode == null)
                    {
                        parameterNode = ItemNodeFactory.CreateNode(ExecCommand, ((PropertyViewDataElement)viewDataElement).PropertyName, viewDataElement);
                    }
                }

                ParameterViewDataElement parameterViewDataElement = viewDataElement as ParameterViewDataElement;
                // A parameter element whose name the command does not hold produces no node.
                if (parameterViewDataElement != null && parameterViewDataElement.ParameterName != null 
                    && ExecCommand.CommandParameters13.Contains(parameterViewDataElement.ParameterName))
                {
                    parameterNode = _commandParameterNodes.GetNodeForItem(ExecCommand.CommandParameters13[parameterViewDataElement.ParameterName]);
                    if (parameterNode == null)
                    {
                        parameterNode = ItemNodeFactory.CreateNode(ExecCommand.CommandParameters13[parameterViewDataElement.ParameterName]);
                    }
                }

                if (parameterNode != null)
                {
                    tempNodeList.Add(parameterNode);
                }
            }

            // The old list is cleared only after the new one is complete, because the lookups
            // above read from it.
            _commandParameterNodes.Clear();
            _commandParameterNodes.AddRange(tempNodeList);
            _commandParameterNodes.SetParent(this);
        }

        /// <summary>
        /// Leaves the list untouched when there is no command, or when no view data element can be
        /// found for its ViewDataID. In that case the previous declared nodes stay in place.
        /// </summary>
        private void ReloadCommandParameters()
        {
            if (ExecCommand == null)
            {
                return;
            }
            
            if (ViewDataElement == null)
            {
                ViewDataElement = ViewDataElementHelper.FindViewDataElement(ExecCommand.ViewDataID);
                if (ViewDataElement == null)
                {
                    return;
                }
            }

            ReloadCommandParameters13();
        }

        private IEnumerable<ItemNodeBase> GetDynamicParameterNodes(bool reload)
        {
            if (reload)
            {
                ReloadDynamicCommandParameters();
                FilterNodeList(_dynamicParameterNodes);
            }

            return _dynamicParameterNodes;
        }

        /// <summary>
        /// Collects the parameters whose type has the Dynamic flag set and the Opposite flag clear,
        /// leaving out any that are already in the declared list. Example: a parameter typed
        /// Dynamic | Opposite is left out, while one typed Dynamic alone is kept when FindParameter
        /// returns null.
        /// </summary>
        private void ReloadDynamicCommandParameters()
        {
            List<ICommandParameter> tempList = new List<ICommandParameter>();
            foreach (ICommandParameter dataParameter in ExecCommand.CommandParameters13)
            {
                if (FindParameter(dataParameter) == null && (dataParameter.ParameterType 
                    & ParameterType.Dynamic) == ParameterType.Dynamic 
                    && (dataParameter.ParameterType & ParameterType.Opposite) == 0)
                {
                    tempList.Add(dataParameter);
                }
            }

            _dynamicParameterNodes.UpdateList(tempList);
            _dynamicParameterNodes.SetParent(this);
        }

        private ItemNodeList GetSignalParameterNodes(bool reloadParameter)
        {
            if (reloadParameter)
            {
                ReloadSignalParameters();
                FilterNodeList(_signalParameterNodes);
            }

            return _signalParameterNodes;
        }

        /// <summary>
        /// Keeps a signal parameter only if it is shown nowhere else. That means it is not in the
        /// declared list and not in the dynamic list. When a view data element exists, it must also
        /// not be named by one of that element's parameter sub-elements.
        /// </summary>
        private void ReloadSignalParameters()
        {
            List<ICommandParameter> parameter = new List<ICommandParameter>(ExecCommand.CommandParameters13.SignalCommandParameterList());
            List<ICommandParameter> tempList = new List<ICommandParameter>();
            foreach (ICommandParameter signalParameter in parameter)
            {
                // A dynamic signal (a signal builder's output) is listed once, with the dynamic
                // parameters.
                if (FindParameter(signalParameter) == null && _dynamicParameterNodes.GetNodeForItem(signalParameter) == null)
                {
                    if (ViewDataElement == null || ViewDataElement.FindParameterSubElement(signalParameter.Name) == null)
                    {
                        tempList.Add(signalParameter);
                    }
                }
            }

            _signalParameterNodes.UpdateList(tempList);
            // The list is sorted with SignalParameterNodeComparer after the update, so its order
            // does not follow the command's parameter order.
            _signalParameterNodes.Sort(new SignalParameterNodeComparer());
            _signalParameterNodes.SetParent(this);
        }

        /// <summary>
        /// Searches the declared list in a loop, comparing each node's item with Equals, and
        /// returns the first match or null. It only sees the list as of its last reload.
        /// </summary>
        private ItemNodeBase FindParameter(ICommandParameter cp)
        {
            foreach (ItemNodeBase parameterNode in _commandParameterNodes)
            {
                if (parameterNode.Item.Equals(cp))
                {
                    return parameterNode;
                }
            }

            return null;
        }

        internal override string Text
        {
            get { return ExecCommand.Text; }
        }

        /// <summary>
        /// The node is read-only when the view data element of its main parameter is read-only;
        /// that element is looked up by property name first, then by parameter name. The node also
        /// becomes read-only when any node found from the root for a data provider parameter of
        /// that main parameter has a read-only view data element. Without a main parameter
        /// attribute, the value is false.
        /// </summary>
        internal override bool ReadOnly
        {
            get
            {
                bool readOnly = false;

                MainParameterAttribute mainParameterAttribute = GetMainParameterAttribute();
                if (mainParameterAttribute != null)
                {
                    ViewDataElement viewDataElement = ViewDataElement.FindSubElement(mainParameterAttribute.Propertyname);
                    if (viewDataElement == null)
                    {
                        viewDataElement = ViewDataElement.FindSubElement(mainParameterAttribute.ParameterName);
                    }

                    if (viewDataElement != null)
                    {
                        readOnly = viewDataElement.ReadOnly;
                    }
                }

                // This check looks up the main parameter in CommandParameters13 by its property
                // name.
                if (mainParameterAttribute != null && ExecCommand.CommandParameters13.Contains(mainParameterAttribute.Propertyname))
                {
                    // readOnly is OR-ed, so a single read-only provider node is enough.
                    // FindItemNode searches the whole tree from the root without reloading it.
                    CommandModel.FindAllDataProviderCommandParameters(ExecCommand, ExecCommand.CommandParameters13[mainParameterAttribute.Propertyname]).ForEach(cp =>
                        {
                            ItemNodeBase node = FindRoot().FindItemNode(cp);
                            if (node != null && node.ViewDataElement != null)
                            {
                                readOnly |= node.ViewDataElement.ReadOnly;
                            }
                        });
                }

                return readOnly;
            }
        }

        internal override object Value
        {
            get { return ExecCommand; }
        }

        /// <summary>
        /// Builds a multi-line tooltip: the command's localized text, then one line per declared
        /// parameter node. Sampler and option list nodes contribute their own tooltips, with their
        /// inner line breaks indented further. Signal parameter nodes are skipped, and parameter
        /// and property nodes show "name = value". The cached declared list is used and is not
        /// reloaded.
        /// </summary>
        internal override string BuildTextToolTip()
        {
            StringBuilder summaryBuilder = new StringBuilder();

            if (!ExecCommand.Enabled)
            {
                summaryBuilder.Append(" (disabled)");
            }

            summaryBuilder.Append(ExecCommand.LocalizedText);
            foreach (ItemNodeBase itemNode in GetParameterNodes(false))
            {
                if (itemNode is SamplerNode)
                {
                    // Example: an inner tooltip "A\nB" becomes "\n - A\n   B".
                    summaryBuilder.AppendFormat("\n - {0}", Regex.Replace(itemNode.BuildTextToolTip(), "\n", "\n   "));
                    continue;
                }

                if (itemNode is OptionListNode)
                {
                    summaryBuilder.AppendFormat("\n - {0}", Regex.Replace(itemNode.BuildTextToolTip(), "\n", "\n   "));
                    continue;
                }

                // This check sits before the CommandParameterNode check, so a signal node that is
                // also a CommandParameterNode is left out rather than printed.
                if (itemNode is SignalParameterNode)
                {
                    continue;
                }

                if (itemNode is CommandParameterNode)
                {
                    summaryBuilder.AppendFormat("\n - {0} = {1}", itemNode.Text, ((CommandParameterNode)itemNode).ValueFormattedAsString());
                    continue;
                }

                if (itemNode is PropertyDescriptorNode)
                {
                    summaryBuilder.AppendFormat("\n - {0} = {1}", itemNode.Text, ((PropertyDescriptorNode)itemNode).ValueFormattedAsString());
                }
            }

            return summaryBuilder.ToString();
        }

        internal override void GetCellDataForTextColumn(CellData cellData)
        {
            base.GetCellDataForTextColumn(cellData);
            // The text column uses the universal textbox editor for renaming, and SetText writes
            // the entered name to the command.
            cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
        }

        internal override bool SetText(Row row, object oldValue, object newValue)
        {
            // The new value is cast to string; the base call then marks the tree as changed.
            ExecCommand.Text = (string)newValue;
            return base.SetText(row, oldValue, newValue);
        }

        /// <summary>
        /// Reads MainParameterAttribute from the command's runtime type by reflection; null when
        /// the type has no such attribute.
        /// </summary>
        internal MainParameterAttribute GetMainParameterAttribute()
        {
            return Attribute.GetCustomAttribute(ExecCommand.GetType(), typeof(MainParameterAttribute)) as MainParameterAttribute;
        }

        /// <summary>
        /// A writable main parameter makes the value cell edit that one property. Otherwise the
        /// cell shows the converter's text, which is either the main property's value or the
        /// parameter summary. In that case a type editor is offered only when GetUITypeEditor finds
        /// one, and it comes with the editor-closed hook attached.
        /// </summary>
        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);
            MainParameterAttribute mainParameterAttribute = GetMainParameterAttribute();
            if (mainParameterAttribute != null && !mainParameterAttribute.ReadOnly)
            {
                GetCellDataForMainParameter(mainParameterAttribute, cellData);
                return;
            }

            cellData.TypeConverter = new ExecCommandValueTypeConverter(this);
            cellData.Format = null;

            UITypeEditor uiTypeEditor = GetUITypeEditor();
            if (uiTypeEditor != null)
            {
                cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
                cellData.Editor.InitializeControl += Editor_InitializeControl;
                cellData.TypeEditor = uiTypeEditor;
            }
        }

        /// <summary>
        /// The checks run in order, so a command accepted by the FRA model gets the FRA editor even
        /// if it also matches a later type. Other commands fall back to the editor that
        /// TypeDescriptor finds for the command.
        /// </summary>
        internal override UITypeEditor GetUITypeEditor()
        {
            if (FraEditorViewModel.IsValidModel(ExecCommand))
            {
                return new FraUITypeEditor();
            }

            if (ExecCommand is FHGetSetValues)
            {
                return new AutolabControlUITypeEditor();
            }

            if (ExecCommand is LevelBase)
            {
                return new ChronoMethodsUITypeEditor();
            }

            return base.GetUITypeEditor();
        }

        /// <summary>
        /// Passing true to GetProperties skips any custom type descriptor; the indexer returns null
        /// for an unknown name.
        /// </summary>
        private PropertyDescriptor GetExecCommandPropertyDescriptor(string name)
        {
            return TypeDescriptor.GetProperties(ExecCommand, true)[name];
        }

        /// <summary>
        /// Fills the value cell for the property named by the main parameter attribute. It sets the
        /// property's converter and current value, an optional format taken from the view data, and
        /// an editor unless the node is read-only.
        /// </summary>
        private void GetCellDataForMainParameter(MainParameterAttribute attr, CellData cellData)
        {
            PropertyDescriptor pd = GetExecCommandPropertyDescriptor(attr.Propertyname);
            cellData.TypeConverter = pd.Converter;
            cellData.Format = null;

            try
            {
                cellData.Value = pd.GetValue(ExecCommand);
            }
            catch
            {
                cellData.Value = Properties.Resources.LinkIncompatibleTypes;
            }

            // Same lookup order as in ReadOnly: property name first, then parameter name. Without
            // a view data element, the cell has a value but no format and no editor.
            ViewDataElement viewDataElement = ViewDataElement.FindSubElement(attr.Propertyname);
            if (viewDataElement == null)
            {
                viewDataElement = ViewDataElement.FindSubElement(attr.ParameterName);
            }
            
            if (viewDataElement == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(viewDataElement.FormatString))
            {
                cellData.Format = viewDataElement.FormatString;
                // The property's own converter is wrapped so that the displayed text uses the view
                // data format string.
                cellData.TypeConverter = new FormattedTypeConverter(pd.Converter, viewDataElement.FormatString);
            }

            // This is the node's ReadOnly property, so read-only data provider nodes also stop the
            // editor from being attached.
            if (ReadOnly)
            {
                return;
            }

            cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
            UITypeEditor editor = null;
            // A UI type editor is created only when the property declares an EditorAttribute; the
            // editor type is resolved from its type name and instantiated.
            EditorAttribute ea = pd.Attributes[typeof(EditorAttribute)] as EditorAttribute;
            if (ea != null)
            {
                cellData.Editor.InitializeControl += Editor_InitializeControl;
                editor = Activator.CreateInstance(Type.GetType(ea.EditorTypeName)) as UITypeEditor;
                cellData.TypeEditor = editor;
            }
        }

        /// <summary>
        /// Writes the new value to the main property through its descriptor. If that fails, the
        /// message is shown and the previous value is written back; any error from the restore is
        /// swallowed. Without a main parameter attribute nothing is written, and the method returns
        /// true in every case.
        /// </summary>
        internal override bool SetValue(Row row, object oldValue, object newValue)
        {
            MainParameterAttribute mainParameterAttribute = GetMainParameterAttribute();
            if (mainParameterAttribute == null)
            {
                return true;
            }

            PropertyDescriptor pd = GetExecCommandPropertyDescriptor(mainParameterAttribute.Propertyname);
            object oldPropertyValue = pd.GetValue(ExecCommand);
            try
            {
                pd.SetValue(ExecCommand, newValue);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Properties.Resources.UnableToSetProperty);
                try
                {
                    pd.SetValue(ExecCommand, oldPropertyValue);
                }
                catch
                {
                }
            }

            return true;
        }

        private void Editor_InitializeControl(object sender, CellEditorInitializeEventArgs e)
        {
            // Only a newly created control is subscribed, so a reused editor control does not get
            // the handler a second time.
            if (!e.NewControl)
            {
                return;
            }

            ((e.Control) as EcoUniversalTextboxEditor).EditorClosed += editorBox_EditorClosed;
        }

        /// <summary>
        /// When the popup editor closes, the setup control that hosts the editor is asked to
        /// complete the edit for this node's parent.
        /// </summary>
        private void editorBox_EditorClosed(object sender, EventArgs e)
        {
            ItemNodeBase parent = Parent;
            ProcedureSetupControl control = FindSetupControl(sender as EcoUniversalTextboxEditor);
            if (control != null)
            {
                control.CompleteEditForItem(parent);
            }
        }

        /// <summary>
        /// Joins the formatted values of the declared parameter nodes whose view data is flagged
        /// ShowInSummary, in list order. Example: two such nodes with values 10 and 0.5 give "[10,
        /// 0.5]". With no such nodes it returns an empty string rather than "[]".
        /// </summary>
        internal string BuildCommandSummary()
        {
            List<ItemNodeBase> parameterNodes = GetParameterNodes(false);
            List<ItemNodeBase> subNodes = new List<ItemNodeBase>();
            foreach (ItemNodeBase parameterNode in parameterNodes)
            {
                if (parameterNode.ViewDataElement != null && parameterNode.ViewDataElement.ShowInSummary)
                {
                    subNodes.Add(parameterNode);                    
                }
            }

            int count = subNodes.Count;
            if (count == 0)
            {
                return string.Empty;
            }

            StringBuilder summaryBuilder = new StringBuilder("[");
            foreach (ItemNodeBase itemNode in subNodes)
            {
                if (itemNode is CommandParameterNode || itemNode is PropertyDescriptorNode)
                {
                    CommandParameterNode parameterNode = itemNode as CommandParameterNode;
                    if (parameterNode != null)
                    {
                        summaryBuilder.Append(parameterNode.ValueFormattedAsString());
                    }
                    else
                    {
                        summaryBuilder.Append(((PropertyDescriptorNode)itemNode).ValueFormattedAsString());
                    }

                    // count starts at the number of selected nodes and drops by one for each value
                    // written, so no separator follows the last value.
                    if (--count > 0)
                    {
                        summaryBuilder.Append(", ");
                    }
                }
            }

            summaryBuilder.Append("]");
            return summaryBuilder.ToString();
        }

        public override string ProfileItemID
        {
            // The command's view data ID is also its key in the profile visibility checks done by
            // FilterNodeList.
            get { return ExecCommand.ViewDataID; }
        }

        /// <summary>
        /// Removes, in place, every node that the current profile hides, judged by the node's
        /// ProfileItemID. With ShowAll set, the list is kept whole.
        /// </summary>
        private static void FilterNodeList(ItemNodeList list)
        {
            if (!ProfileStack.Current.ShowAll)
            {
                list.RemoveAll(itemNode => !ProfileStack.Current.IsVisible(itemNode.ProfileItemID));
            }
        }

        /// <summary>
        /// Returns the validation results raised for this command. For a RecordLevelsContainer,
        /// results raised by any of its levels count as well. A null list gives an empty sequence.
        /// </summary>
        public override IEnumerable<ResultInfo> GetResultInfos(List<ResultInfo> validationResults)
        {
            if (validationResults == null)
            {
                return Enumerable.Empty<ResultInfo>();
            }

            RecordLevelsContainer chrono = ExecCommand as RecordLevelsContainer;
            if (chrono != null)
            {
                return validationResults.Where(result => result.Source == chrono || chrono.Levels.Contains(result.Source));
            }

            return validationResults.Where(result => result.Source == ExecCommand);
        }

        /// <summary>
        /// Gives a timing weight for the display. A SignalSetCommand takes the base value, which is
        /// its parent's own weight. With includeChildren, the weight is the number of samples minus
        /// holds, divided by the collected commands minus signals and sequences plus repeats; it is
        /// 0.5 instead when a break point lies among the collected commands.
        /// </summary>
        public override double GetTiming(bool includeChildren)
        {
            if (ExecCommand is SignalSetCommand)
            {
                return base.GetTiming(includeChildren);
            }

            if (includeChildren)
            {
                IList<IExecCommand> commands = CommandModel.CollectCommands<IExecCommand>(ExecCommand, null, null);
                ExtendedSequenceNode root = FindRoot() as ExtendedSequenceNode;
                // Any break command among the collected commands, other than this command itself,
                // gives the fixed value 0.5.
                if (root != null && root.BreakBefore != null && root.BreakBefore.Any(command => command != ExecCommand && commands.Contains(command)))
                {
                    return 0.5;
                }

                double commandCount = commands.Count;
                double commandsCount_Samples = commands.OfType<HObjectBase>().Count();
                double commandsCount_Holds = commands.OfType<FHHold>().Count();
                double commandsCount_Signals = commands.OfType<SignalSetCommand>().Count();
                double commandsCount_ExecSequences = commands.OfType<IExecSequence>().Count();
                double commandsCount_Repeats = commands.OfType<ExecCommandRepeat2>().Count();

                // Returns 0 instead of dividing by zero when the adjusted count comes to zero.
                if (commandCount - commandsCount_Signals - commandsCount_ExecSequences + commandsCount_Repeats == 0)
                {
                    return 0;
                }

                // Example: 10 collected commands with 4 HObjectBase, 1 FHHold, 2 SignalSetCommand,
                // 1 IExecSequence and 1 ExecCommandRepeat2 give (4 - 1) / (10 - 2 - 1 + 1) = 3 / 8
                // = 0.375.
                return (commandsCount_Samples - commandsCount_Holds) / (commandCount - commandsCount_Signals - commandsCount_ExecSequences + commandsCount_Repeats);
            }

            // Without children, a sample object that is not a hold counts 1. A hold counts 1 only
            // when RunsInSequence is set, and anything else counts 0.
            HObjectBase hobject = ExecCommand as HObjectBase;
            FHHold fhhold = ExecCommand as FHHold;

            if (hobject != null && fhhold == null)
            {
                return 1.0;
            }

            if (fhhold != null && fhhold.RunsInSequence)
            {
                return 1.0;
            }

            return 0;
        }


        /// <summary>
        /// Turns the node's value into display text: the main property's value as a string, or the
        /// bracketed command summary when there is no main parameter. For strings the value passed
        /// in is ignored; other target types go to the base converter.
        /// </summary>
        internal class ExecCommandValueTypeConverter : TypeConverter
        {
            private readonly ExecCommandNode _execCommandNode;

            internal ExecCommandValueTypeConverter(ExecCommandNode execCommandNode)
            {
                _execCommandNode = execCommandNode;
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType.Equals(typeof(string)))
                {
                    return true;
                }

                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType.Equals(typeof(string)))
                {
                    MainParameterAttribute mainParameterAttribute = _execCommandNode.GetMainParameterAttribute();
                    if (mainParameterAttribute != null)
                    {
                        PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(_execCommandNode.ExecCommand)[mainParameterAttribute.Propertyname];
                        // ToString is called on the raw property value, so the view data format
                        // string does not apply here.
                        return propertyDescriptor.GetValue(_execCommandNode.ExecCommand).ToString();
                    }

                    return _execCommandNode.BuildCommandSummary();
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
