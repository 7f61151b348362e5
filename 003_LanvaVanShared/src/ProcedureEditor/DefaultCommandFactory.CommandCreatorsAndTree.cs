/*
 * Turns registered ViewData keys into ready commands and into editor tree nodes. Each creator
 * method takes the default command from DefaultFromViewData and presets it: auto-link candidate
 * names for plot axes, a formula and result name for math parsers, a setpoint value, or a save
 * mode. The static constructor fills _defaultCommands through InitializeCommands before any member
 * is used. DefaultCommandsGroup builds commands for chosen group IDs. DefaultCommandsNodes mirrors
 * the registered commands into group nodes, filtered by the current profile, and
 * GetOrCreateGroupNode keeps those groups ordered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths;
using LanvaVan.Maths.Parser;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.ProcedureEditor
{
    /// <summary>
    /// Factory class that creates default commands.
    /// </summary>
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Delegate used to call creator methods for procedure commands.
        /// </summary>
        public delegate ICommand CommandCreator(string viewdata);

        #region CommandsCreators

        /// <summary>
        /// Each axis is marked as needing an auto-link and given candidate source names in the
        /// order added. For example, X may link to "CalcTime" or "ImportResultX", and Y has four
        /// candidates.
        /// </summary>
        private static ICommand PlotsRvst(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as SignalSetCommand;
            mgc.CommandParameters13["X"].AutoLinkNeeded = true;
            mgc.CommandParameters13["X"].AutoLink.Add("CalcTime");
            mgc.CommandParameters13["X"].AutoLink.Add("ImportResultX");
            mgc.CommandParameters13["Y"].AutoLinkNeeded = true;
            mgc.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcResistance");
            mgc.CommandParameters13["Y"].AutoLink.Add("Channel1");
            mgc.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcResistance");
            mgc.CommandParameters13["Y"].AutoLink.Add("ImportResultY");
            mgc.CommandParameters13["Z"].AutoLinkNeeded = true;
            mgc.CommandParameters13["Z"].AutoLink.Add("Index");
            return mgc;
        }

        /// <summary>
        /// Presets the setpoint value of the default setpoint handler to 0.02.
        /// </summary>
        private static ICommand FHSetSetpointResistance(string viewdata)
        {
            LanvaVan.Renteria.FunctionHandlers.FHSetSetpoint mgc = DefaultFromViewData(viewdata) as LanvaVan.Renteria.FunctionHandlers.FHSetSetpoint;
            mgc.SetpointValue = 0.02D;
            return mgc;
        }

        /// <summary>
        /// Both save creators build the same command type and differ only in Automatic: true here,
        /// false in the next method.
        /// </summary>
        private static ICommand ExecCommandSaveProcedure(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as ExecCommandSaveProcedure;
            mgc.Automatic = true;
            return mgc;
        }

        private static ICommand ExecCommandSaveProcedureAs(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as ExecCommandSaveProcedure;
            mgc.Automatic = false;
            return mgc;
        }

        /// <summary>
        /// After the formula is set, the keys are rebuilt from the variables that
        /// ExpressionParserArray finds in it, so the command's inputs follow the preset formula.
        /// </summary>
        private static ICommand MPDerivative(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as MathParser;
            mgc.Function = "derivative(x,y,1)";
            mgc.DestinationName = "Derivative result";
            var p = new ExpressionParserArray();
            mgc.SetKeys(p.Variables(mgc.Function));
            return mgc;
        }

        /// <summary>
        /// Same pattern as the derivative preset; only the formula and the destination name differ.
        /// </summary>
        private static ICommand MPIntegrate(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as MathParser;
            mgc.Function = "integrate(x;y)";
            mgc.DestinationName = "Integrate result";
            var p = new ExpressionParserArray();
            mgc.SetKeys(p.Variables(mgc.Function));
            return mgc;
        }

        /// <summary>
        /// Same pattern again, with a Savitzky-Golay formula and its own result name.
        /// </summary>
        private static ICommand MPSmoothSavitzkyGolay(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as MathParser;
            mgc.Function = "savitzkygolay(x,11,11,2)";
            mgc.DestinationName = "SavitzkyGolay result";
            var p = new ExpressionParserArray();
            mgc.SetKeys(p.Variables(mgc.Function));
            return mgc;
        }

        /// <summary>
        /// Same pattern, with the expand formula and its own result name.
        /// </summary>
        private static ICommand MPExpand(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as MathParser;
            mgc.Function = "expand(x;2)";
            mgc.DestinationName = "Expand result";
            var p = new ExpressionParserArray();
            mgc.SetKeys(p.Variables(mgc.Function));
            return mgc;
        }

        /// <summary>
        /// Same pattern, with the shrinkdifferential formula and its own result name.
        /// </summary>
        private static ICommand MPShrink(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as MathParser;
            mgc.Function = "shrinkdifferential(x;y;100)";
            mgc.DestinationName = "Shrink result";
            var p = new ExpressionParserArray();
            mgc.SetKeys(p.Variables(mgc.Function));
            return mgc;
        }

        /// <summary>
        /// Like PlotsRvst, but X candidates are "Lambda" then "ImportResultX", and Y candidates are
        /// "Values" then "ImportResultY".
        /// </summary>
        private static ICommand PlotsValuesVsWavelength(string viewdata)
        {
            var mgc = DefaultFromViewData(viewdata) as SignalSetCommand;
            mgc.CommandParameters13["X"].AutoLinkNeeded = true;
            mgc.CommandParameters13["X"].AutoLink.Add("Lambda");
            mgc.CommandParameters13["X"].AutoLink.Add("ImportResultX");
            mgc.CommandParameters13["Y"].AutoLinkNeeded = true;
            mgc.CommandParameters13["Y"].AutoLink.Add("Values");
            mgc.CommandParameters13["Y"].AutoLink.Add("ImportResultY");
            mgc.CommandParameters13["Z"].AutoLinkNeeded = true;
            mgc.CommandParameters13["Z"].AutoLink.Add("Index");
            return mgc;
        }
        #endregion CommandCreators

        /// <summary>
        /// Runs once, before the first use of the class; the dictionary must exist before
        /// InitializeCommands registers creators in it.
        /// </summary>
        static DefaultCommandFactory()
        {
            _defaultCommands = new Dictionary<string, CommandCreator>();
            InitializeCommands();
        }

        /// <summary>
        /// Returns a list of commands of a specified group. All commands are
        /// created and ready to execute.
        /// </summary>
        /// <param name="groupIDs">IDs string containing group IDs</param>
        /// <returns>collection of commands</returns>
        public static List<IExecCommand> DefaultCommandsGroup(List<string> groupIDs)
        {
            var list = new List<IExecCommand>();

            // go through all registered commands (key = ViewData)
            foreach (KeyValuePair<string, CommandCreator> item in DefaultCommands)
            {
                // get ViewData element and check GroupID
                var vde = ViewDataElementHelper.FindViewDataElement(item.Key) as ClassViewDataElement;
                // Entries whose ViewData element is missing or is not a class element are skipped.
                // An entry is taken only when its GroupID appears in groupIDs.
                if (vde != null && groupIDs.Contains(vde.GroupID))
                {
                    // add command to collection
                    if (ProfileStack.Current.ShowAll || ProfileStack.Current.IsVisible(vde.Key))
                    {
                        // A fresh command is built on each call; results that do not implement
                        // IExecCommand are dropped.
                        var cmd = DefaultFromFactory(item.Key) as IExecCommand;
                        if (cmd != null)
                            list.Add(cmd);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Adds default command nodes to a given node collection.
        /// </summary>
        /// <param name="nodes">nodes collection where the default commands will be added</param>
        public static void DefaultCommandsNodes(TreeNodeCollection nodes)
        {
            // iterate through all commands
            foreach (var item in DefaultCommands)
            {
                // A node is built for every registered command, even one that is not added later.
                // Its ViewData element decides its group.
                var node = new DefaultCommandTreeNode(item.Key, item.Value);
                ClassViewDataElement vde = node.ClassViewDataElement;
                // Commands without a class ViewData element are never placed in the tree.
                if (vde != null)
                {
                    // first find or create group node
                    TreeNode groupNode = GetOrCreateGroupNode(nodes, vde);
                    TreeNodeCollection nodesGroup = groupNode.Nodes;

                    // add command node to group
                    if (ProfileStack.Current.IsVisible(vde.Key) || ProfileStack.Current.ShowAll)
                    {
                        // Nodes are looked up by Name, so a second run over an existing tree
                        // updates nodes rather than duplicating them.
                        if (!nodesGroup.ContainsKey(node.Name))
                            nodesGroup.Add(node);

                        // Visible commands keep the node's own colour, which is red when no
                        // resource name was found. Hidden commands shown only because of ShowAll
                        // are drawn in DarkSeaGreen.
                        if (ProfileStack.Current.IsVisible(vde.Key))
                            nodesGroup[node.Name].ForeColor = node.ForeColor;
                        else
                            nodesGroup[node.Name].ForeColor = System.Drawing.Color.DarkSeaGreen;
                    }
                    else
                    {
                        // Commands now hidden are removed from a tree filled earlier, so rerunning
                        // after a profile change keeps the tree in step.
                        if (nodesGroup.ContainsKey(node.Name))
                            nodesGroup.RemoveByKey(node.Name);
                    }
                }
            }
            // remove groups without nodes and sort
            nodes.OfType<CommandGroupTreeNode>().Where(node => node.Nodes.Count == 0).ToList().ForEach(node =>
                                             {
                                                 // Empty groups are copied into a list before
                                                 // removal, so the node collection isn't changed
                                                 // while it is being enumerated; the return only ends
                                                 // the lambda.
                                                 nodes.Remove(node);
                                                 return;
                                             });
            foreach (CommandGroupTreeNode node in nodes.OfType<CommandGroupTreeNode>())
                node.Sort();
            foreach (TreeNode groupnode in nodes.OfType<CommandGroupTreeNode>())
            {
                // A group turns DarkSeaGreen only when it has children and all of them are
                // DarkSeaGreen; otherwise it takes the tree view's colour.
                if ((groupnode.Nodes.Count > 0) &&
                    (groupnode.Nodes.OfType<TreeNode>().All(node => node.ForeColor == System.Drawing.Color.DarkSeaGreen)))
                    groupnode.ForeColor = System.Drawing.Color.DarkSeaGreen;
                else
                    groupnode.ForeColor = groupnode.TreeView.ForeColor;
            }
        }

        /// <summary>
        /// The group's name is its GroupID resource string. A null ID falls back to "GroupNone",
        /// and a missing resource gives "!" plus the id. Existing groups are found by that name.
        /// </summary>
        private static TreeNode GetOrCreateGroupNode(TreeNodeCollection baseNodes, ClassViewDataElement vde)
        {
            // convert groupID to name
            String id = vde.GroupID ?? "GroupNone";
            String name = ViewDataElement.GetResourceString(id) ?? ("!" + id);

            // find or create new ViewDataGroup
            if (baseNodes.ContainsKey(name))
                return baseNodes[name];

            var groupIDNode = new CommandGroupTreeNode(name);
            // The ViewDataGroup in Tag supplies the Order used to place this group among its
            // siblings.
            groupIDNode.Tag = ViewDataElementHelper.FindOrCreateViewDataGroup(vde.GroupID);
            groupIDNode.Name = name;

            // search last non location node
            int insertPos = 0;
            // The scan stops at the first location group node or the first group whose Order is at
            // least the new one; nodes without a ViewDataGroup tag are passed over. For example,
            // existing orders 1 and 3 with a new order of 2 give position 1.
            foreach (TreeNode node in baseNodes)
            {
                if (node is CommandLocationGroupTreeNode)
                    break;
                var existingGroup = node.Tag as ViewDataGroup;
                var newGroup = groupIDNode.Tag as ViewDataGroup;
                if (existingGroup != null && newGroup != null && existingGroup.Order >= newGroup.Order)
                    break;
                ++insertPos;
            }
            baseNodes.Insert(insertPos, groupIDNode);
            return groupIDNode;
        }
    }
}
