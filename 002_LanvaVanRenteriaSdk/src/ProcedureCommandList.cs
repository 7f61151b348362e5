/*
 * Exposes the commands of a ProcedureDescription by walking the flat execute list that
 * CommandModel builds from its ExecCommand. Nothing is cached: each access rebuilds that list and
 * wraps a new Command, so two lookups return different Command objects and a change to Pd affects
 * the next call.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// A list of commands found in a procedure.
    /// </summary>
    public interface IProcedureCommandList
    {
        string[] IdNames { get; }
        string[] Names { get; }
        Command this[string name] { get; }
    }

    /// <summary>
    /// A list of commands found in a procedure.
    /// </summary>
    /// <remarks>
    /// Commands can be listed by names or a command can be retreived by an index or name.
    /// </remarks>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ProcedureCommandList : SdkList<Command>, IProcedureCommandList
    {
        public ProcedureCommandList(ProcedureDescription pd)
        {
            this._pd = pd;
        }

        private ProcedureDescription _pd;

        internal ProcedureDescription Pd
        {
            get { return _pd; }
            set { _pd = value; }
        }

        public override string[] Names
        {
            get
            {
                var names = new List<string>();
                foreach (var c in CommandModel.BuildFlatExecuteList(this._pd.ExecCommand))
                {
                    // Names lists each matching command's Text, IdNames its Name, both in flat
                    // execute order.
                    if (this.Match(c))
                        names.Add(c.Text);
                }
                return names.ToArray();
            }
        }

        public override string[] IdNames
        {
            get
            {
                var names = new List<string>();
                foreach (var c in CommandModel.BuildFlatExecuteList(this._pd.ExecCommand))
                {
                    if (this.Match(c))
                        names.Add(c.Name);
                }
                return names.ToArray();
            }
        }

        public override Command this[string name]
        {
            get
            {
                foreach (var c in CommandModel.BuildFlatExecuteList(this._pd.ExecCommand))
                {
                    // Returns the first command in flat order whose Text or Name equals the
                    // argument, case-sensitively; if none matches, ApplicationException is thrown.
                    if (c.Text.Equals(name) || c.Name.Equals(name))
                        return new Command(c);
                }
                throw new ApplicationException(string.Format("Command with name {0}, not found", name));
            }
        }

        /// <summary>
        /// Includes every command; an override narrows Names and IdNames only, since neither
        /// indexer consults Match.
        /// </summary>
        protected virtual bool Match(IExecCommand c)
        {
            return true;
        }

        public Command this[int index]
        {
            get
            {
                // The index counts over the unfiltered list, so with an overriding Match it need
                // not line up with Names.
                return new Command(CommandModel.BuildFlatExecuteList(this._pd.ExecCommand)[index]);
            }
        }
    }
}
