/*
 * Each builder turns a view-data string into a ready-to-edit procedure step. It first asks
 * DefaultFromViewData for the command that matches the view data, then casts it to the concrete
 * command type it expects. It then writes preset values into that command's CommandParameters13
 * table by string key. The device builders set a device name (usually obtained from DeviceName
 * with a device class as type argument), an operation keyword under "Special", and an "Input"
 * template whose "{n}" tokens are paired with parameters keyed by the same text. The plot builders
 * turn on AutoLinkNeeded for the X, Y and Z parameters and add candidate signal names to each one
 * in a fixed order. Two of the plot builders also attach new red dataset styles.
 */
using System;
using System.Windows.Media;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Resources;

 /*
  * DefaultCommandFactory contains code for Instantiating ICommands.
  * These create ICommands and pre-populate the ICommand's parameters.
  * This simplifies the use of the Procedure Editor User Interface.
 */

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Builds a dosing-unit exchange step for the attached dosing unit. The view data must
        /// produce an ExternalDeviceCommandSpecial. Otherwise the "as" cast gives null and the
        /// first parameter assignment throws a NullReferenceException. The same precondition
        /// applies to every special-command builder below.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand DosinoExchange(
            string viewdata)
        {
            // The command from DefaultFromViewData is the starting point. Only the parameters
            // assigned below change, and every other parameter keeps the value that call produced.
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            // DeviceName gets the dosing-unit class as type argument and "Dosino_1" as its
            // argument. Whatever string it returns is stored as the target device.
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDosino>("Dosino_1");
            // "EXCHANGE" is the operation keyword. Input and placeholder parameters are left
            // untouched here, unlike in DosinoPrepare and DosinoToEnd.
            c.CommandParameters13["Special"].Value = "EXCHANGE";
            return c;
        }

        /// <summary>
        /// This has the same shape as DosinoExchange but uses the FILL keyword. No Input template
        /// or "{n}" value is written, so those keep their defaults.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand DosinoFill(
            string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDosino>("Dosino_1");
            c.CommandParameters13["Special"].Value = "FILL";
            return c;
        }

        /// <summary>
        /// Unlike exchange and fill, this step carries one argument, written as a template plus a
        /// matching placeholder parameter.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand DosinoPrepare(
            string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDosino>("Dosino_1");
            c.CommandParameters13["Special"].Value = "PREPARE";
            // Input is a template string in which each "{n}" token names a parameter key. The key
            // used on the next line must match this text character for character.
            c.CommandParameters13["Input"].Value = "{0}";
            // The default argument is the integer 1. For example, Input "{0}" and parameter "{0}"
            // = 1 give one placeholder paired with one value.
            c.CommandParameters13["{0}"].Value = 1;
            return c;
        }

        /// <summary>
        /// This mirrors DosinoPrepare exactly, except for the TOEND keyword. It has the same
        /// single-argument template and the same default of 1.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand DosinoToEnd(
            string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDosino>("Dosino_1");
            c.CommandParameters13["Special"].Value = "TOEND";
            c.CommandParameters13["Input"].Value = "{0}";
            c.CommandParameters13["{0}"].Value = 1;
            return c;
        }

        /// <summary>
        /// Initialize builders expect ExternalDeviceCommandInitialize rather than the
        /// special-command type. They set DeviceType as well as DeviceName, and they set no Special
        /// keyword or Input.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand 
            SampleProcessorInitialize(
            string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandInitialize c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as 
                LanvaVan.Communication.External.ExternalDeviceCommandInitialize;
            // The DeviceType enum value and the type argument given to DeviceName below both name
            // the sample processor. Keep the two in step if the target device changes.
            c.CommandParameters13["DeviceType"].Value = 
                LanvaVan.Communication.External.ExternalDeviceRepository.DeviceType.VelvivelSampleProcessor;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            return c;
        }

        /// <summary>
        /// Close steps carry only a device name. The cast target is ExternalDeviceCommandClose, so
        /// view data that yields any other command type leaves c null.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorClose(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandClose c = 
                DefaultCommandFactory.DefaultFromViewData(viewdata) as 
            LanvaVan.Communication.External.ExternalDeviceCommandClose;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            return c;
        }

        /// <summary>
        /// This is the first sample-processor operation with two arguments. Its template joins both
        /// placeholders with a semicolon.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorLift(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "LIFT";
            // The template "{0};{1}" refers to two parameters, keyed "{0}" and "{1}", and both
            // must be set below for every token to have a value.
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            // The defaults here are 1 for the first argument and 0 for the second. With these
            // values the template's tokens pair as {0}=1 and {1}=0.
            c.CommandParameters13["{1}"].Value = 0;
            return c;
        }

        /// <summary>
        /// This uses the same two-argument template as LIFT, but both defaults are 1.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorMove(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "MOVE";
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            c.CommandParameters13["{1}"].Value = 1;
            return c;
        }

        /// <summary>
        /// INJECT takes a single argument, and its default is 0 rather than the 1 used by the
        /// single-argument dosing steps.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorInject(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "INJECT";
            c.CommandParameters13["Input"].Value = "{0}";
            c.CommandParameters13["{0}"].Value = 0;
            return c;
        }

        /// <summary>
        /// PERPUMP uses the same single-argument pattern as INJECT, with a default of 0.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorPerPump(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "PERPUMP";
            c.CommandParameters13["Input"].Value = "{0}";
            c.CommandParameters13["{0}"].Value = 0;
            return c;
        }

        /// <summary>
        /// VALVE has two arguments, with defaults 1 and 0, laid out exactly like LIFT apart from
        /// the keyword.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorValve(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "VALVE";
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            c.CommandParameters13["{1}"].Value = 0;
            return c;
        }

        /// <summary>
        /// PUMP has two arguments, with defaults 1 and 0, and is identical in layout to VALVE.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorPump(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "PUMP";
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            c.CommandParameters13["{1}"].Value = 0;
            return c;
        }

        /// <summary>
        /// SWING follows the two-argument layout, but its second default is typed differently from
        /// every other builder.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorSwing(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "SWING";
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            // 0f is a float literal, so this parameter holds a System.Single, while every other
            // numeric default in these builders is an int. Code that reads the value by its
            // runtime type sees the difference.
            c.CommandParameters13["{1}"].Value = 0f;
            return c;
        }

        /// <summary>
        /// STIR has two arguments, with int defaults 1 and 0, and the same layout as PUMP.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            SampleProcessorStir(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelSampleProcessor>("SampleProcessor_1");
            c.CommandParameters13["Special"].Value = "STIR";
            c.CommandParameters13["Input"].Value = "{0};{1}";
            c.CommandParameters13["{0}"].Value = 1;
            c.CommandParameters13["{1}"].Value = 0;
            return c;
        }

        /// <summary>
        /// This parallels SampleProcessorInitialize for the stirrer. The enum value and the
        /// DeviceName type argument both change together to the stirrer.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            StirrerInitialize(
            string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandInitialize c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandInitialize;
            c.CommandParameters13["DeviceType"].Value =
                LanvaVan.Communication.External.ExternalDeviceRepository.DeviceType.VelvivelStirrer;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelStirrer>("Stirrer_1");
            return c;
        }

        /// <summary>
        /// This parallels SampleProcessorClose. Only the device name is set, and here it is
        /// resolved through the stirrer class and "Stirrer_1".
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            StirrerClose(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandClose c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandClose;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelStirrer>("Stirrer_1");
            return c;
        }

        /// <summary>
        /// The keyword "STIRRER" is sent with one argument whose default is 0.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            StirrerSpeed(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelStirrer>("Stirrer_1");
            c.CommandParameters13["Special"].Value = "STIRRER";
            c.CommandParameters13["Input"].Value = "{0}";
            c.CommandParameters13["{0}"].Value = 0;
            return c;
        }

        /// <summary>
        /// Read-style builders send no arguments and instead give a Response template.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            StirrerSpeed_get(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelStirrer>("Stirrer_1");
            c.CommandParameters13["Special"].Value = "STIRRER_GET";
            // An empty Input template contains no "{n}" tokens, so no placeholder parameters are
            // set.
            c.CommandParameters13["Input"].Value = "";
            // Response is set to "{0}", using the same placeholder syntax as Input. No "{0}"
            // parameter value is assigned in this builder.
            c.CommandParameters13["Response"].Value = "{0}";
            return c;
        }

        /// <summary>
        /// This has the same shape as StirrerSpeed_get: a GET keyword, empty Input and Response
        /// "{0}". It is aimed at the device named through the digital-IO class and "DigitalIO_1".
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            DigitalIO_get(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDigitalIO>("DigitalIO_1");
            c.CommandParameters13["Special"].Value = "GET";
            c.CommandParameters13["Input"].Value = "";
            c.CommandParameters13["Response"].Value = "{0}";
            return c;
        }

        /// <summary>
        /// The SET step writes its value directly into Input rather than through a placeholder
        /// parameter.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            DigitalIO_set(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            c.CommandParameters13["DeviceName"].Value =
                DefaultCommandFactory.DeviceName<LanvaVan.Communication.External.ExternalVelvivelDigitalIO>("DigitalIO_1");
            c.CommandParameters13["Special"].Value = "SET";
            // Input is a literal run of thirteen '0' characters with no "{n}" tokens, so no
            // "{0}"-style parameters are involved.
            c.CommandParameters13["Input"].Value = "0000000000000";
            return c;
        }

        /// <summary>
        /// This is the only builder here that does not call DeviceName. The name is a literal
        /// string, so it is not tied to any device class.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand
            WaitForDevice(
        string viewdata)
        {
            LanvaVan.Communication.External.ExternalDeviceCommandSpecial c =
                DefaultCommandFactory.DefaultFromViewData(viewdata) as
                LanvaVan.Communication.External.ExternalDeviceCommandSpecial;
            // "Device" is stored as-is, and together with the WAIT keyword and an empty Input it
            // forms the whole default step.
            c.CommandParameters13["DeviceName"].Value = "Device";
            c.CommandParameters13["Special"].Value = "WAIT";
            c.CommandParameters13["Input"].Value = "";
            return c;
        }

        /// <summary>
        /// Plot builders cast to SignalSetCommand. View data that produces another command type
        /// leaves c null, and the first parameter access then throws.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand PlotsEvsP(string viewdata)
        {
            SignalSetCommand c = DefaultFromViewData(viewdata) as SignalSetCommand;

            //Power
            c.CommandParameters13["X"].AutoLinkNeeded = true;
            // The cycle-position system signal enters the list by the enum member's ToString, so
            // the stored entry is that member's name as text.
            c.CommandParameters13["X"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            // Entries are added in call order. The X list therefore has two candidates: cycle
            // position first, then "EI_0.CalcPower".
            c.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPower");


            //default prioritys for yaxis
            //signals within cycle
            c.CommandParameters13["Y"].AutoLinkNeeded = true;
            // Y repeats the X pattern: cycle position first, then a single potential signal.
            c.CommandParameters13["Y"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");

            //Z
            c.CommandParameters13["Z"].AutoLinkNeeded = true;
            // The Z list gets four candidates in this order: "ScanNumber", "CalcTime", cycle
            // position and "EI_0.CalcPotential".
            c.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            c.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            c.CommandParameters13["Z"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");

            return c;
        }

        /// <summary>
        /// This builder differs from PlotsEvsP in two ways: it replaces the styling table, and it
        /// offers three current signals for Y.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand PlotsIvsP(string viewdata)
        {
            SignalSetCommand c = DefaultFromViewData(viewdata) as SignalSetCommand;
            // Assigning a new GeneralSettingsTable discards whatever table DefaultFromViewData
            // supplied. Only the 2D and 3D dataset settings set below are then filled in.
            c.GeneralSettingsTable = new LanvaVan.Utils.Datastore.GeneralSettingsTable();
            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D s = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D();
            // The 2D dataset is flagged not to use the default Y axis, and its points and lines
            // are both red.
            s.UseDefaultYAxis = false;
            s.PointColor = System.Drawing.Color.Red;
            s.LineColor = System.Drawing.Color.Red;
            c.GeneralSettingsTable.NPlotDatasetSettingsTable2D = s;
            // The 3D table gets the same red point and line colours but no Y-axis flag.
            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D tab3 = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D();
            tab3.PointColor = System.Drawing.Color.Red;
            tab3.LineColor = System.Drawing.Color.Red;
            c.GeneralSettingsTable.NPlotDatasetSettingsTable3D = tab3;

            //Power
            c.CommandParameters13["X"].AutoLinkNeeded = true;
            c.CommandParameters13["X"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPower");

            //default prioritys for yaxis
            //signals within cycle
            //Y
            c.CommandParameters13["Y"].AutoLinkNeeded = true;
            c.CommandParameters13["Y"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            // The three current candidates follow cycle position in this order: EI_0,
            // BipotArray_0, then Integrator_0's integrated current. That gives four Y entries in
            // all.
            c.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            c.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            c.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");


            //Z
            c.CommandParameters13["Z"].AutoLinkNeeded = true;
            c.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            c.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            c.CommandParameters13["Z"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            // The Z list extends the four Z entries of PlotsEvsP with the BipotArray_0 and
            // Integrator_0 current signals, for six entries in total.
            c.CommandParameters13["Z"].AutoLink.Add("BipotArray_0.CalcCurrent");
            c.CommandParameters13["Z"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");

            return c;
        }


        /// <summary>
        /// This is the only plot builder here with no cycle-position entry in any list. X starts
        /// from time instead.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand PlotsPvst(string viewdata)
        {
            SignalSetCommand c = DefaultFromViewData(viewdata) as SignalSetCommand;
            c.CommandParameters13["X"].AutoLinkNeeded = true;
            c.CommandParameters13["X"].AutoLink.Add("CalcTime");
            // "ImportResultX" comes after "CalcTime". The Y list likewise ends with
            // "ImportResultY".
            c.CommandParameters13["X"].AutoLink.Add("ImportResultX");

            //default prioritys for yaxis
            //Y
            c.CommandParameters13["Y"].AutoLinkNeeded = true;
            // The Y candidates, in order, are the EI_0 power, "Channel1", the BipotArray_0 power
            // and "ImportResultY", four entries in all.
            c.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPower");
            c.CommandParameters13["Y"].AutoLink.Add("Channel1");
            c.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcPower");
            c.CommandParameters13["Y"].AutoLink.Add("ImportResultY");


            //Z
            c.CommandParameters13["Z"].AutoLinkNeeded = true;
            // Z has a single candidate, "Index", unlike the four- or six-entry Z lists elsewhere.
            c.CommandParameters13["Z"].AutoLink.Add("Index");

            return c;
        }


        /// <summary>
        /// Apart from the second X candidate, this builds the same X, Y and Z lists as PlotsEvsP
        /// and leaves the styling table alone.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand PlotsEvsR(string viewdata)
        {
            SignalSetCommand c = DefaultFromViewData(viewdata) as SignalSetCommand;
            //Resistance
            c.CommandParameters13["X"].AutoLinkNeeded = true;
            c.CommandParameters13["X"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            // Here "EI_0.CalcResistance" takes the place that "EI_0.CalcPower" holds in PlotsEvsP.
            c.CommandParameters13["X"].AutoLink.Add("EI_0.CalcResistance");

            //default prioritys for yaxis
            //signals within cycle
            //Y
            c.CommandParameters13["Y"].AutoLinkNeeded = true;
            c.CommandParameters13["Y"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");

            //Z
            c.CommandParameters13["Z"].AutoLinkNeeded = true;
            c.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            c.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            c.CommandParameters13["Z"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");

            return c;
        }

        /// <summary>
        /// This matches PlotsIvsP line for line, except that the second X candidate is the
        /// resistance signal instead of power.
        /// </summary>
        private static LanvaVan.Utils.Sequencer.ICommand PlotsIvsR(string viewdata)
        {
            SignalSetCommand c = DefaultFromViewData(viewdata) as SignalSetCommand;
            // A new table and new 2D and 3D settings objects are created on every call, so
            // separate commands never share style objects.
            c.GeneralSettingsTable = new LanvaVan.Utils.Datastore.GeneralSettingsTable();
            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D s = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D();
            s.UseDefaultYAxis = false;
            s.PointColor = System.Drawing.Color.Red;
            s.LineColor = System.Drawing.Color.Red;
            c.GeneralSettingsTable.NPlotDatasetSettingsTable2D = s;
            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D tab3 = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D();
            tab3.PointColor = System.Drawing.Color.Red;
            tab3.LineColor = System.Drawing.Color.Red;
            c.GeneralSettingsTable.NPlotDatasetSettingsTable3D = tab3;

            //Resistance
            c.CommandParameters13["X"].AutoLinkNeeded = true;
            c.CommandParameters13["X"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            // As in PlotsEvsR, X offers cycle position and then "EI_0.CalcResistance".
            c.CommandParameters13["X"].AutoLink.Add("EI_0.CalcResistance");

            //default prioritys for yaxis
            //signals within cycle
            //Y
            c.CommandParameters13["Y"].AutoLinkNeeded = true;
            c.CommandParameters13["Y"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            c.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            c.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");

            //Z
            c.CommandParameters13["Z"].AutoLinkNeeded = true;
            // This is the same six-entry Z list as PlotsIvsP, in the same order.
            c.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            c.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            c.CommandParameters13["Z"].AutoLink.Add(LanvaVan.Renteria.SystemSignal.Controller_Enum_CyclePosition.ToString());
            c.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            c.CommandParameters13["Z"].AutoLink.Add("BipotArray_0.CalcCurrent");
            c.CommandParameters13["Z"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");

            return c;
        }
    }
}
