/*
 * Builds default procedure commands from view data. Each method takes a base level or container
 * from DefaultFromViewData and sometimes attaches a multi-segment sampler for the default
 * instrument. It then creates plot commands from the factory, links their X, Y and Z inputs by
 * signal name to the level with SafeLinkTo, and appends them to the level's Commands, so plots run
 * in the order they are added. OcpCommand also finds or registers a shared potential-derivative
 * calculation in TheRenteria.DefaultInstance, plots it, and sets timing and pre-run cell values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {	
    /// <summary>
    /// Because of the `as` casts, view data that does not yield an FHLevel leaves fh null, and
    /// SetSampler then throws a NullReferenceException. The sampler is attached before any plot is
    /// linked to the level's signals.
    /// </summary>
    private static   ICommand RecordSignalsConstantResistance(string viewdata)
        {
            var fh = DefaultFromViewData(viewdata) as FHLevel;
            // Differs from the samplers in OcpCommand and ChronoMethodsGalv only in its first
            // flag, which is true here.
            var sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), true, true, true);
            fh.SetSampler(sampler);
            var pe=DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(pe, "X", fh, "CalcTime");
            SafeLinkTo(pe, "Y", fh, "EI_0.CalcPotential");
            SafeLinkTo(pe, "Z", fh, "Index");
            fh.Commands.Add(pe);
            var pi = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            SafeLinkTo(pi, "X", fh, "CalcTime");
            SafeLinkTo(pi, "Y", fh, "EI_0.CalcCurrent");
            SafeLinkTo(pi, "Z", fh, "Index");
            fh.Commands.Add(pi);
            // Only the current plot gets its own settings: red points and lines in 2D and 3D, with
            // the default Y axis switched off for the 2D dataset.
            pi.GeneralSettingsTable=new GeneralSettingsTable();
            pi.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D{UseDefaultYAxis = false,PointColor = Color.Red,LineColor = Color.Red};
            pi.GeneralSettingsTable.NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D{PointColor = Color.Red,LineColor = Color.Red};
            return fh;
        }

        private static ICommand OcpCommand(string viewdata)
        {
            var fh = (FHLevelOcp)DefaultFromViewData(viewdata);
            var instrument = TheRenteria.DefaultInstance.GetInstrument();
            var sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, true, true);
            // The potential must come from an HRawPropertyAdc164, because the first-segment check
            // and the derivative below both depend on it.
            var adc164 = instrument.Signals.CollectModuleSignals(instrument.ElectrochemicalInterface).GetRawPropertyCollection()[SystemSignal.Potential] as HRawPropertyAdc164;
            if (adc164 == null) throw new Exception("Potential not available.");
            var sampleSegment = (SampleSegmentAdc164)sampler.SampleSegments[0];
            // First() throws if the segment has no items. Otherwise the first item must be that
            // same potential property, or the build stops.
            if (sampleSegment.Adc164SegmentItems.First().Property != adc164) throw new Exception("Segment should be WE(1).Potential.");
            sampleSegment.SetOptimized(true);
            var timeCalcProp = adc164.CalcProperty;
            // Joins the potential's role URI, an apostrophe and the time role URI. For example,
            // "P" and "T" give "P'T", and a unit of "V" gives "V/s".
            var roleUri = timeCalcProp.RoleUri + "'" + sampler.HTimeProperty.CalcProperty.RoleUri;
            var unit = timeCalcProp.Unit + "/s";
            HCalcDerivativeProperty derivCalc;
            // Reuses a derivative already registered under this URI, so repeated builds share one
            // object instead of registering duplicates.
            if (TheRenteria.DefaultInstance.ContainsObjectWithRoleUri(roleUri))
                derivCalc = (HCalcDerivativeProperty)TheRenteria.DefaultInstance.FindObjectWithRoleUri(roleUri);
            else
            {
                derivCalc = new HCalcDerivativeProperty(timeCalcProp,
                    sampler.HTimeProperty.CalcProperty, roleUri, unit);
                TheRenteria.DefaultInstance.RegisterObject(derivCalc);
            }
            // The calc-only segment is appended after the sampled segment, so the derivative is
            // computed from values already sampled.
            SampleSegmentCalcOnly sampleSegmentDeriv = new SampleSegmentCalcOnly();
            sampleSegmentDeriv.CalcOnlySegmentItems.Add(derivCalc);
            sampler.SampleSegments.Add(sampleSegmentDeriv);
            
            fh.SetSampler(sampler);
            // Cutoff options are keyed by the derivative's role URI, so limits apply to the rate
            // of change.
            fh.CreateCutoffOptions(roleUri);
            var pe = (SignalSetCommand)DefaultFromFactory("PlotsEvst");
            SafeLinkTo(pe, "X", fh, "CalcTime");
            SafeLinkTo(pe, "Y", fh, "EI_0.CalcPotential");
            SafeLinkTo(pe, "Z", fh, "Index");
            pe.GeneralSettingsTable=new GeneralSettingsTable();
            pe.GeneralSettingsTable.Add("Dataset.LineStyle",1);
            pe.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            pe.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            fh.Commands.Add(pe);
            const string ssc="SignalSetCommand";
            var ssg = (SignalSetCommand)DefaultFromFactory(ssc);

            SafeLinkTo(ssg, "X", fh, "CalcTime");
            // This second plot shows the derivative, linked by its role URI, against CalcTime,
            // with the same line style as the potential plot.
            SafeLinkTo(ssg, "Y", fh, roleUri);
            ssg.GeneralSettingsTable = new GeneralSettingsTable();
            ssg.GeneralSettingsTable.Add("Dataset.LineStyle", 1);
            ssg.GeneralSettingsTable.Add("Dataset.LineColor", "#FF0070C0");
            ssg.GeneralSettingsTable.Add("Dataset.LineSize", 1.0);
            fh.Commands.Add(ssg);
            const string a164Drift="HiddenMathParser";
            // Adds a hidden math-parser generator whose result length is 1.
            var pillarBufferCommand = new MathSignalGenerator { ViewDataID = a164Drift, ResultLength = 1 };
            fh.Commands.Add(pillarBufferCommand);

            // With a duration of 60 and an interval of 0.1, the run covers 600 intervals.
            fh.IntervalTime = 0.1; 
            fh.Duration = 60;
            
            var setGetValueOcp = instrument.ElectrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();
            fh.PreGetSetValues = new List<GetSetValue>();
            // Before the run, the "Cell" value is written to Off. If the `as` cast fails, a null
            // descriptor reaches AddGetSetValue.
            AddGetSetValue(setGetValueOcp["Cell"] as GetSetValue<OnOff>, OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fh.PreGetSetValues);
            return fh;
        }

        /// <summary>
        /// Sets no sampler here. It plots only current, against "Corrected time" rather than
        /// CalcTime.
        /// </summary>
        private static ICommand ChronoMethods(string viewdata)
        {
            var fh = DefaultFromViewData(viewdata) as RecordLevelsContainer;
            var pi = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            SafeLinkTo(pi, "X", fh, "Corrected time");
            SafeLinkTo(pi, "Y", fh, "EI_0.CalcCurrent");
            SafeLinkTo(pi, "Z", fh, "Index");
            fh.Commands.Add(pi);
            return fh;
        }

        /// <summary>
        /// The galvanic variant attaches a sampler and plots potential instead of current.
        /// </summary>
        private static ICommand ChronoMethodsGalv(string viewdata)
        {
            var fh = DefaultFromViewData(viewdata) as RecordLevelsContainer;
            var sampler = HEISampler.CreateMultiSegmentSampler(TheRenteria.DefaultInstance.GetInstrument(), false, true, true);
            fh.SetSampler(sampler);
            var pe = DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(pe, "X", fh, "Corrected time");
            SafeLinkTo(pe, "Y", fh, "EI_0.CalcPotential");
            SafeLinkTo(pe, "Z", fh, "Index");
            fh.Commands.Add(pe);
            return fh;
        }
        /// <summary>
        /// Channel2 feeds the current plot and Channel1 the potential plot, with the current plot
        /// added first.
        /// </summary>
        private static ICommand ChronoMethodsHs(string viewdata)
        {
            var fh = DefaultFromViewData(viewdata) as HighspeedLevelsContainer;
            var pi = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            SafeLinkTo(pi, "X", fh, "Corrected time");
            SafeLinkTo(pi, "Y", fh, "Channel2");
            SafeLinkTo(pi, "Z", fh, "Index");
            fh.Commands.Add(pi);
            var pe = DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(pe, "X", fh, "Corrected time");
            SafeLinkTo(pe, "Y", fh, "Channel1");
            SafeLinkTo(pe, "Z", fh, "Index");
            fh.Commands.Add(pe);
            return fh;
        }
        /// <summary>
        /// Uses the same links as ChronoMethodsHs but adds the potential plot first, which reverses
        /// the command order.
        /// </summary>
        private static ICommand ChronoMethodsHsGalv(string viewdata)
        {
            var fh = DefaultFromViewData(viewdata) as HighspeedLevelsContainer;
            var pe = DefaultFromFactory("PlotsEvst") as SignalSetCommand;
            SafeLinkTo(pe, "X", fh, "Corrected time");
            SafeLinkTo(pe, "Y", fh, "Channel1");
            SafeLinkTo(pe, "Z", fh, "Index");
            fh.Commands.Add(pe);
            var pi = DefaultFromFactory("PlotsIvst") as SignalSetCommand;
            SafeLinkTo(pi, "X", fh, "Corrected time");
            SafeLinkTo(pi, "Y", fh, "Channel2");
            SafeLinkTo(pi, "Z", fh, "Index");
            fh.Commands.Add(pi);
            return fh;
        }
    }
}
