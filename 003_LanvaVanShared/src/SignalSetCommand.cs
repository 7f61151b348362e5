/*
 * A data-management command with three signal inputs, X, Y and Z, plus settings that choose a
 * realtime plot; its simulator requires only X and Y to be linked. PlotTypeConverter supplies the
 * plot choices 1 to 4 for RealtimePlot in the property editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using LanvaVan.Overall.Settings;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Xml.Serialization;
using System.ComponentModel;


namespace LanvaVan.Shared
{
    [Serializable()]
    [MainParameterAttribute("GeneralSettingsTable", "GeneralSettingsTable", false)]
    public class SignalSetCommand : ExecCommandBase
    {
        /// <summary>
        /// Keys naming the three input parameters, each used as both name and property name.
        /// </summary>
        public class ParameterNames
        {
            public const String X = "X";
            public const String Y = "Y";
            public const String Z = "Z";
        }

        /// <summary>
        /// Plot flag and plot number. The constructor turns the flag on, and the number stays 0
        /// until set.
        /// </summary>
        private Boolean _isrealtimeplot;
        private Int32 _realtimePlot;

        public SignalSetCommand()
        {
            this._isrealtimeplot = true;
            this.LocalizedText = this.Name = "SignalSetCommand";
            ViewDataID = this.Name;
            CommandParameters13.Add(new SignalCommandParameter(
                ParameterNames.X,
                ParameterNames.X,
                new ParameterObject(),
                IParameterDirection.In));
            CommandParameters13.Add(new SignalCommandParameter(
                ParameterNames.Y,
                ParameterNames.Y,
                new ParameterObject(),
                IParameterDirection.In));
            CommandParameters13.Add(new SignalCommandParameter(
                ParameterNames.Z,
                ParameterNames.Z,
                new ParameterObject(),
                IParameterDirection.In));
            CommandParameters13.SetParent(this);
        }

        public SignalSetCommand(ICommandParameter x, ICommandParameter y, ICommandParameter z)
            : this()
        {
            // Null arguments leave the matching input unlinked.
            if (x != null) { CommandParameters13[ParameterNames.X].LinkTo(x); }
            if (y != null) { CommandParameters13[ParameterNames.Y].LinkTo(y); }
            if (z != null) { CommandParameters13[ParameterNames.Z].LinkTo(z); }
        }

        [Editor(typeof(GeneralSettingsTableEditorHelper), typeof(UITypeEditor))]
        public override GeneralSettingsTable GeneralSettingsTable
        {
            get
            {
                return base.GeneralSettingsTable;
            }
            set { base.GeneralSettingsTable = value; }
        }

        /// <summary>
        /// Returns null when the linked value is not an IList.
        /// </summary>
        public IList X
        {
            get { return CommandParameters13[ParameterNames.X].Value as IList; }
        }

        public IList Y
        {
            get { return CommandParameters13[ParameterNames.Y].Value as IList; }
        }

        public IList Z
        {
            get { return CommandParameters13[ParameterNames.Z].Value as IList; }
        }
        
        [TypeConverter(typeof(BooleanTypeConverter))]
        public Boolean IsRealtimePlot 
        {
            get { return _isrealtimeplot; }
            set { _isrealtimeplot = value; }
        }

        [TypeConverter(typeof(PlotTypeConverter))]
        public Int32 RealtimePlot
        {
            get { return _realtimePlot; }
            set { _realtimePlot = value; }
        }

        public override EnumCommandType Type
        {
            get { return EnumCommandType.DataManagement; }
        }

        #region Simulation
        public override SimulatorBase GetSimulator()
        {
            return new SignalSetCommandSimulator(this);
        }
        #endregion Simulation
    }

    public class PlotTypeConverter : EnumTypeConverter<int>
    {
        /// <summary>
        /// Adds the choices 1 to 4 to the base entries. Dictionary.Add throws if the base
        /// dictionary already holds one of these keys.
        /// </summary>
        protected override Dictionary<string, int> GetDictionary()
        {
            var dict = base.GetDictionary();
            dict.Add("1",1);
            dict.Add("2", 2);
            dict.Add("3", 3);
            dict.Add("4", 4);
            return dict;
        }
    }

    public class SignalSetCommandSimulator : SimulatorBase
    {
        public SignalSetCommandSimulator(SignalSetCommand cmd)
            : base(cmd)
        {
        }
        #region Validation
        /// <summary>
        /// Z is not checked, so it may stay unlinked. Results of both checks are appended before
        /// base validation runs.
        /// </summary>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13[SignalSetCommand.ParameterNames.X],
                                                                                   Resources.ValidationStringSignalSetXNotLinked, fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13[SignalSetCommand.ParameterNames.Y],
                                                                                   Resources.ValidationStringSignalSetYNotLinked, fix));
            base.Validate(simulatorData, fix);
        }
        #endregion Validation
    }
}
