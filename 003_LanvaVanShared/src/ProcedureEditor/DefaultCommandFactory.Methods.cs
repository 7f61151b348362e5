/*
 * Builds preconfigured plot commands for the procedure editor. DefaultFromFactory looks up a
 * builder delegate by a view data key, lets it create the command, then applies view data to the
 * result. Builders such as IvsE or LogivsE start from DefaultFromViewData, which instantiates the
 * class named by the view data element. They then mark the X, Y and Z parameters for auto-linking
 * with lists of candidate signal names, and some also replace plot settings with logarithmic axes
 * or colors. AddStandardFraPlots and AddResidualBaselinePlot go through DefaultFromFactory to
 * attach child plot commands to a parent command and link their axes to the parent's signals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using LanvaVan.Graphics;
using LanvaVan.Renteria;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        /// <summary>
        /// Resolves the builder registered under viewdata in DefaultCommands and passes the same
        /// key on to it. The builders in this file hand that key to DefaultFromViewData, which uses
        /// it both to pick the class and to set ViewDataID.
        /// </summary>
        public static ICommand DefaultFromFactory(string viewdata)
        {
            var method = DefaultCommands[viewdata];
            var command = method(viewdata);

            // ApplyViewData runs only after the builder has returned, so it acts on a command
            // whose auto-link lists and settings tables are already in place.
            ViewDataElementHelper.ApplyViewData(command);

            return command;
        }

        /// <summary>
        /// Adds three realtime child plots to c1. The first is a Nyquist plot with X = H_Real, Y =
        /// H_Imaginary and Z = Frequency. The other two are Bode plots that share Frequency on X:
        /// one has Y = H_Modulus and Z = H_Phase, and the other has the two swapped. Each plot
        /// comes from DefaultFromFactory and must be a SignalSetCommand, because the result of the
        /// as cast is used without a null check. They are appended to c1.Commands in the order
        /// Nyquist, modulus, phase.
        /// </summary>
        private static void AddStandardFraPlots(ICommand c1, bool bLinePlot)
        {
            SignalSetCommand c = DefaultFromFactory("PlotsNyquist") as SignalSetCommand;

            #region remove dots
            // With bLinePlot, points become dots and the line style becomes solid. Without it, the
            // settings produced by the factory and view data are kept.
            if (bLinePlot)
            {
                ((SignalSetCommand)c).GeneralSettingsTable["Dataset.PointStyle"] = PointStyle.Dot;
                ((SignalSetCommand)c).GeneralSettingsTable["Dataset.LineStyle"] = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            #endregion remove dots

            // Links this plot's X, Y and Z parameters to the named signals of the parent command
            // c1.
            SafeLinkTo(c, "X", c1, "H_Real");
            SafeLinkTo(c, "Y", c1, "H_Imaginary");
            SafeLinkTo(c, "Z", c1, "Frequency");
            {
                // The Nyquist plot gets RealtimePlot 1, while both Bode plots below get 2.
                c.IsRealtimePlot = true;
                ((SignalSetCommand)c).RealtimePlot = 1;
            }
            c1.Commands.Add(c);

            // Bode modulus plot, built and styled the same way as the Nyquist plot but with
            // Frequency on X.
            SignalSetCommand c2 = DefaultFromFactory("PlotsBodeModulus") as SignalSetCommand;

            #region remove dots
            if (bLinePlot)
            {
                ((SignalSetCommand)c2).GeneralSettingsTable["Dataset.PointStyle"] = PointStyle.Dot;
                ((SignalSetCommand)c2).GeneralSettingsTable["Dataset.LineStyle"] = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            #endregion remove dots

            SafeLinkTo(c2, "X", c1, "Frequency");
            SafeLinkTo(c2, "Y", c1, "H_Modulus");
            SafeLinkTo(c2, "Z", c1, "H_Phase");
            {
                c2.IsRealtimePlot = true;
                ((SignalSetCommand)c2).RealtimePlot = 2;
            }
            c1.Commands.Add(c2);

            // Bode phase plot, which uses the modulus plot's Y and Z signals in swapped roles.
            SignalSetCommand c3 = DefaultFromFactory("PlotsBodePhase") as SignalSetCommand;

            #region remove dots
            if (bLinePlot)
            {
                ((SignalSetCommand)c3).GeneralSettingsTable["Dataset.PointStyle"] = PointStyle.Dot;
                ((SignalSetCommand)c3).GeneralSettingsTable["Dataset.LineStyle"] = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            #endregion remove dots

            SafeLinkTo(c3, "X", c1, "Frequency");
            SafeLinkTo(c3, "Y", c1, "H_Phase");
            SafeLinkTo(c3, "Z", c1, "H_Modulus");
            {
                c3.IsRealtimePlot = true;
                ((SignalSetCommand)c3).RealtimePlot = 2;
            }
            c1.Commands.Add(c3);
        }

        /// <summary>
        /// Adds one child plot to c1, built from the generic SignalSetCommand entry and titled from
        /// the PlotsResidual resource, with X linked to ResultX and Y linked to CorrectedY. Unlike
        /// the FRA plots, it links no Z signal and is not marked as a realtime plot.
        /// </summary>
        private static void AddResidualBaselinePlot(ICommand c1)
        {
            SignalSetCommand c = DefaultFromFactory("SignalSetCommand") as SignalSetCommand;
            c.Text = ViewData.Resources.PlotsResidual;
            SafeLinkTo(c, "X", c1, "ResultX");
            SafeLinkTo(c, "Y", c1, "CorrectedY");
            c1.Commands.Add(c);
        }

        /// <summary>
        /// Sets value and mode on source and appends it to list. A null source is skipped and
        /// leaves the list unchanged. Nothing checks whether the entry is already present, so
        /// calling this twice with the same source adds it twice.
        /// </summary>
        private static void AddGetSetValue<T>(GetSetValue<T> source, T value, GetSetValue.EnumReadWriteMode mode, IList<GetSetValue> list)
        {
            if (source != null)
            {
                source.ValueT = value;
                source.ReadWriteMode = mode;
                list.Add(source);
            }
        }

        /// <summary>
        /// Assigns value to every entry in list whose runtime type is GetSetValue&lt;T&gt; and
        /// whose Name equals name, using string.Equals, which is ordinal and case-sensitive. An
        /// entry with a matching name but a different type argument is skipped: for example, a
        /// GetSetValue&lt;int&gt; named Count is left alone when T is double. If nothing matches,
        /// the list is unchanged.
        /// </summary>
        private static void ChangeGetSetValue<T>(IList<GetSetValue> list, string name, T value)
        {
            foreach (GetSetValue g in list)
            {
                GetSetValue<T> v = g as GetSetValue<T>;
                // Casting to object makes the null test a reference comparison, which bypasses any
                // == operator the type may define.
                if ((object)v != null && v.Name != null && v.Name.Equals(name))
                {
                    v.ValueT = value;
                }
            }
        }

        #region  IvsE/IvsE(All)

        /// <summary>
        /// Creates the bare command described by the view data element registered under viewdata.
        /// It returns null when the element is not a ClassViewDataElement, or when the type named
        /// by its FullyQualifiedName does not implement ICommand. Activator.CreateInstance requires
        /// that type to have a public parameterless constructor.
        /// </summary>
        private static ICommand DefaultFromViewData(string viewdata)
        {
            ViewDataElement viewDataElement = ViewDataElementHelper.FindViewDataElement(viewdata);

            ClassViewDataElement classViewDataElement = viewDataElement as ClassViewDataElement;
            if (classViewDataElement == null)
                return null;

            ICommand command = Activator.CreateInstance(ExecCommandBase.GetTypeFromFullyQualifiedName(classViewDataElement.FullyQualifiedName)) as ICommand;
            if (command == null)
                return null;

            // Stores the key on the command, tying it to the view data element it was built from.
            command.ViewDataID = viewdata;

            return command;
        }

        /// <summary>
        /// Builds the current versus potential plot. X, Y and Z each get AutoLinkNeeded and a list
        /// of candidate signal names, appended in the order written. X gets potential-like names, Y
        /// gets current-like names, and Z gets scan number, time or potential names. The element
        /// for viewdata must resolve to a SignalSetCommand, since s is used without a null check.
        /// </summary>
        private static ICommand IvsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            // SystemSignal members are added through ToString, so the candidate text is the member
            // name, for example Potential.
            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["X"].AutoLink.Add("CalcSetpointApplied");
            s.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["X"].AutoLink.Add("Channel1");
            s.CommandParameters13["X"].AutoLink.Add("Column1");
            s.CommandParameters13["X"].AutoLink.Add("Calcnormpulse1.SetpointApplied");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Current.ToString());
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Channel2");
            s.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Column2");
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.Calcnormpulse1.Current");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            s.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["Z"].AutoLink.Add("Channel1");
            s.CommandParameters13["Z"].AutoLink.Add("Column2");
            s.CommandParameters13["Z"].AutoLink.Add("Calcnormpulse1.Time");

            return s;
        }

        /// <summary>
        /// Current versus time plot. X tries time signals, Y gets the current names of IvsE without
        /// the enum and Calcnormpulse1 entries but with Current added last, and Z has the single
        /// candidate Index.
        /// </summary>
        private static ICommand Ivst(string viewdata)
        {

            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("CalcTime");
            s.CommandParameters13["X"].AutoLink.Add("Column1");
            s.CommandParameters13["X"].AutoLink.Add("Time");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Channel2");
            s.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Column2");
            s.CommandParameters13["Y"].AutoLink.Add("Current");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("Index");

            return s;
        }

        #endregion IvsE/IvsE(All)

        #region Log I vs E

        /// <summary>
        /// Log current versus potential plot, using the X, Y and Z candidates of IvsE minus the
        /// three Calcnormpulse1 entries, with a logarithmic Y axis.
        /// </summary>
        private static ICommand LogivsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            // A fresh GeneralSettingsTable replaces whatever the constructed command held, so only
            // the axis types set below differ from a new table's defaults. LogarithmicAbsolute is
            // set on Y in both the 2D and the 3D table.
            s.GeneralSettingsTable = new GeneralSettingsTable();
            LanvaVan.Graphics.Settings.NPlotSettingsTable2D plotsettings2D = new LanvaVan.Graphics.Settings.NPlotSettingsTable2D();
            plotsettings2D.Axis_Y.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            s.GeneralSettingsTable.NPlotSettingsTable2D = plotsettings2D;

            LanvaVan.Graphics.Settings.NPlotSettingsTable3D plotsettings3D = new LanvaVan.Graphics.Settings.NPlotSettingsTable3D();
            plotsettings3D.Axis_Y.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            s.GeneralSettingsTable.NPlotSettingsTable3D = plotsettings3D;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["X"].AutoLink.Add("CalcSetpointApplied");
            s.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["X"].AutoLink.Add("Channel1");
            s.CommandParameters13["X"].AutoLink.Add("Column1");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Current.ToString());
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Channel2");
            s.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Column2");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            s.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["Z"].AutoLink.Add("Channel1");
            s.CommandParameters13["Z"].AutoLink.Add("Column2");

            return s;
        }

        /// <summary>
        /// Log current versus log time plot. Both X and Y are LogarithmicAbsolute in the 2D and 3D
        /// tables. X tries CalcTime and then Column1, Y gets the current names without the enum
        /// entry, and Z has only Index.
        /// </summary>
        private static ICommand LogIvsLogt(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.GeneralSettingsTable = new GeneralSettingsTable();
            LanvaVan.Graphics.Settings.NPlotSettingsTable2D plotsettings2D = new LanvaVan.Graphics.Settings.NPlotSettingsTable2D();
            plotsettings2D.Axis_X.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            plotsettings2D.Axis_Y.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            s.GeneralSettingsTable.NPlotSettingsTable2D = plotsettings2D;

            LanvaVan.Graphics.Settings.NPlotSettingsTable3D plotsettings3D = new LanvaVan.Graphics.Settings.NPlotSettingsTable3D();
            plotsettings3D.Axis_X.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            plotsettings3D.Axis_Y.AxisType = LanvaVan.Graphics.AxisType.LogarithmicAbsolute;
            s.GeneralSettingsTable.NPlotSettingsTable3D = plotsettings3D;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("CalcTime");
            s.CommandParameters13["X"].AutoLink.Add("Column1");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Channel2");
            s.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Integrator_0.CalcIntegratedCurrent");
            s.CommandParameters13["Y"].AutoLink.Add("Column2");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("Index");

            return s;
        }

        #endregion Log I vs E

        #region Plots Yvs E, YRvsE, YIvsE

        /// <summary>
        /// Plot of the BipotArray_0 current against potential, where Y has the single candidate
        /// BipotArray_0.CalcCurrent. Here the dataset settings are replaced rather than the plot
        /// settings, so points and lines are drawn red and, in 2D, UseDefaultYAxis is turned off.
        /// </summary>
        private static ICommand IWE2vsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.GeneralSettingsTable = new GeneralSettingsTable();
            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D plotsettings2D = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable2D();
            plotsettings2D.UseDefaultYAxis = false;
            plotsettings2D.PointColor = Color.Red;
            plotsettings2D.LineColor = Color.Red;
            s.GeneralSettingsTable.NPlotDatasetSettingsTable2D = plotsettings2D;

            LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D plotsettings3D = new LanvaVan.Graphics.Settings.NPlotDatasetSettingsTable3D();
            plotsettings3D.PointColor = Color.Red;
            plotsettings3D.LineColor = Color.Red;
            s.GeneralSettingsTable.NPlotDatasetSettingsTable3D = plotsettings3D;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["X"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["X"].AutoLink.Add("Channel1");
            s.CommandParameters13["X"].AutoLink.Add("Column1");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("BipotArray_0.CalcCurrent");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            s.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["Z"].AutoLink.Add("Channel1");
            s.CommandParameters13["Z"].AutoLink.Add("Column2");

            return s;
        }
        /// <summary>
        /// The three Y plots share X = Calcacvpulse0.SetpointApplied and Z = CalcTime, with one
        /// candidate per axis. They differ only in the Calcacvpulse1 value that feeds Y: YModulus
        /// here, and YReal and YImaginary in the next two.
        /// </summary>
        private static ICommand PlotsYvsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.YModulus");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }
        private static ICommand PlotsYrvsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.YReal");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }
        private static ICommand PlotsYivsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.YImaginary");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }

        #endregion Plots Yvs E, YRvsE, YIvsE

        #region Plots Iac, Iacr, Iac_i vs E

        /// <summary>
        /// Same layout as the Y plots, with Y taken from Calcacvpulse1.IModulus here, and IReal and
        /// IImaginary in the next two.
        /// </summary>
        private static ICommand PlotsIacvsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.IModulus");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }

        private static ICommand PlotsIacrvsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.IReal");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }

        private static ICommand PlotsIacivsE(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add("Calcacvpulse0.SetpointApplied");
            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add("Calcacvpulse1.IImaginary");
            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            return s;
        }

        #endregion Plots Iac, Iacr, Iac_i vs E

        #region E vs I

        /// <summary>
        /// Potential versus current plot, where the X and Y candidates of IvsE mostly trade places.
        /// Column1 is now listed for current on X and Column2 for potential on Y. Z keeps the IvsE
        /// candidates minus Calcnormpulse1.Time.
        /// </summary>
        private static ICommand EvsI(string viewdata)
        {
            SignalSetCommand s = DefaultFromViewData(viewdata) as SignalSetCommand;

            s.CommandParameters13["X"].AutoLinkNeeded = true;
            s.CommandParameters13["X"].AutoLink.Add(SystemSignal.Current.ToString());
            s.CommandParameters13["X"].AutoLink.Add("EI_0.CalcCurrent");
            s.CommandParameters13["X"].AutoLink.Add("Channel2");
            s.CommandParameters13["X"].AutoLink.Add("Column1");

            s.CommandParameters13["Y"].AutoLinkNeeded = true;
            s.CommandParameters13["Y"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["Y"].AutoLink.Add("CalcSetpointApplied");
            s.CommandParameters13["Y"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["Y"].AutoLink.Add("Channel1");
            s.CommandParameters13["Y"].AutoLink.Add("Column2");

            s.CommandParameters13["Z"].AutoLinkNeeded = true;
            s.CommandParameters13["Z"].AutoLink.Add("ScanNumber");
            s.CommandParameters13["Z"].AutoLink.Add("CalcTime");
            s.CommandParameters13["Z"].AutoLink.Add(SystemSignal.Potential.ToString());
            s.CommandParameters13["Z"].AutoLink.Add("EI_0.CalcPotential");
            s.CommandParameters13["Z"].AutoLink.Add("Channel1");
            s.CommandParameters13["Z"].AutoLink.Add("Column2");

            return s;
        }

        #endregion E vs I
    }
}
