using System;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using SR = LanvaVan.Shared.Properties.Resources;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Sequence command Remarks.
    /// Defines a variable to store remarks in the datafile assoiciated with the file
    /// </summary>
    [Serializable]
    public class ProcedureInfoCommand : ExecCommandBase
    {
        #region Constructor
        /// <summary>
        /// Defines a variable to store remarks in the datafile assoiciated with the file.
        /// </summary>
        public ProcedureInfoCommand()
        {
            // Both names are set to the same identifier.
            LocalizedText = Name = "ProcedureInfoCommand";
            // Procedure name, serial number and date are outputs filled in OnStart; remarks are
            // both input and output.
            CommandParameters13.Add(
                new CommandParameter(
                    ProcedureNameParameter,
                    ProcedureNameParameter,
                    new ParameterObject("Procedure Name"),
                    IParameterDirection.Out
                    ));
            CommandParameters13.Add(
                new CommandParameter(
                    RemarksParameter,
                    RemarksParameter,
                    new ParameterObject(""),
                    IParameterDirection.InOut
                    ));
            CommandParameters13.Add(
                new CommandParameter(
                    SerialNumberParameter,
                    SerialNumberParameter,
                    new ParameterObject("Serial Number"),
                    IParameterDirection.Out
                    ));
            CommandParameters13.Add(
                new CommandParameter(
                    DateParameter,
                    DateParameter,
                    new ParameterObject(DateParameter),
                    IParameterDirection.Out
                    ));

            // Makes this command the parent of the parameters added above.
            CommandParameters13.SetParent(this);
        }
        #endregion Constructor


        #region Overrides of CommandBase
        /// <summary>
        /// This method is executed before the measurements start
        /// Overrides source filled by runtime with the commend remarks
        /// </summary>
        protected override void OnStart(object[] args)
        {
            // The base start runs first, and the values below are written after it.
            base.OnStart(args);
            // This returns null when no ExtendedSequence encloses the command; the name, serial
            // number and remarks then stay as they are.
            ExtendedSequence es = FindExtendedSequenceParent(this.Parent);
            if (es != null)
            {
                SerialNumber = es.Instrument;
                ProcedureName = es.Text;
                // Remarks are split into one entry per line. Empty lines are kept, so line positions
                // match the text the user entered.
                es.Remarks = Remarks.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            }
            // Date is a short date string in the current culture, taken when the command starts.
            Date = DateTime.Now.ToShortDateString();
        }

        /// <summary>
        /// Walks up the Parent chain and returns the nearest enclosing ExtendedSequence, or null
        /// once the chain ends.
        /// </summary>
        private ExtendedSequence FindExtendedSequenceParent(IExecCommand parent)
        {
            var es = parent as ExtendedSequence;
            // Stops either at a match or at the top of the tree, so the recursion always ends.
            if (es != null || parent == null)
            {
                return es;
            }
            return FindExtendedSequenceParent(parent.Parent);
        }

        #endregion Overrides of CommandBase

        #region Implementations of ExecCommandBase

        /// <summary>
        /// Returns the commands type
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Output;
            }
        }
        #endregion Implementations of ExecCommandBase




        #region Properties

        #region ProcedureNameParameter

        /// <summary>
        /// Readable name of command parameter. 
        /// ProcedureName is treaded as procedure name
        /// </summary>
        public const string ProcedureNameParameter = "ProcedureName";

        /// <summary>
        /// Value of ProcedureNameParameter commad parameter
        /// </summary>
        public string ProcedureName
        {
            get { return CommandParameters13[ProcedureNameParameter].ValueAsString; }
            set { CommandParameters13[ProcedureNameParameter].Value = value; }
        }
        #endregion ProcedureNameParameter

        #region RemarksParameter

        /// <summary>
        /// Readable name of command parameter. 
        /// Remarks comand parameter
        /// </summary>
        public const string RemarksParameter = "Remarks";

        /// <summary>
        /// Value of RemarksParameter commad parameter
        /// </summary>
        public string Remarks
        {
            get { return CommandParameters13[RemarksParameter].ValueAsString; }
            set { CommandParameters13[RemarksParameter].Value = value; }
        }
        #endregion RemarksParameter


        #region SerialNumberParameter

        /// <summary>
        /// Readable name of command parameter. 
        /// Serial number output comand parameter
        /// </summary>
        public const string SerialNumberParameter = "SerialNumber";

        /// <summary>
        /// Value of SerialNumberParameter commad parameter
        /// </summary>
        public string SerialNumber
        {
            get { return CommandParameters13[SerialNumberParameter].ValueAsString; }
            set { CommandParameters13[SerialNumberParameter].Value = value; }
        }
        #endregion SerialNumberParameter

        #region DateParameter

        /// <summary>
        /// Readable name of command parameter. 
        /// Date output comand parameter
        /// </summary>
        public const string DateParameter = "Date";

        /// <summary>
        /// Value of DateParameter commad parameter
        /// </summary>
        public string Date
        {
            get { return CommandParameters13[DateParameter].ValueAsString; }
            set { CommandParameters13[DateParameter].Value = value; }
        }
        #endregion DateParameter

        #endregion Properties
    }
}
