/*
 * Builds three ready-made measurement sequences: a hydrodynamic linear sweep repeated over several
 * rotation rates with a ring-disk electrode and a BA module, a cyclic linear scan sampled through
 * ADC164 segments, and a high-speed cyclic linear scan. Each method follows the same order: end
 * commands that restore the electrochemical interface and report status, a sampler, an option
 * list, a values command setting mode, bandwidth and current range, a setpoint, cell on, a wait,
 * the scan itself, cell off, and finally ApplyGlobalSampler and ApplyGlobalOptions. All instrument
 * lookups go through the shared TheRenteria.DefaultInstance, so every sequence reflects whatever
 * hardware that instance currently reports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Commands;
using LanvaVan.Utils.Collections;
using LanvaVan.Shared.FilterAndSelect;

namespace LanvaVan.Shared
{
   public partial class DefaultSequences
   {
      /// <summary>
      /// Instead of moving the stationary working electrode with respect to the electrolyte, 
      /// thereby generating a forced convection, flow can be also be induced by rapid rotation of the electrode. 
      /// This can be accomplished with the rotating disk electrode (RDE). 
      /// The RDE method can be useful for investigating homogeneous chemical reactions mechanisms, exploring film deposition and dissolution, and avoiding the intrinsic diffusion limits present in stationary electrolyte.
      /// 
      /// Hydrodynamic electroanalytical measurements use a system controlled convection mode of mass transfer that differs from the diffusion mode of static experiments by eliminating the unreliable and nonreproducible diffusion layer. 
      /// Additionally, hydrodynamic techniques increase the mass transfer of reactants and products from analyte solutions and minimize experimental times. 
      /// Convective transfer of material to an electrode surface is achieved and measured by using a rotating disc (RDE) electrode.
      /// The advantages of the RDE include a uniform flow and a stable diffusion layer, which ensures good reproducibility. 
      /// </summary>
      public static ExtendedSequence HydrodynamicLsvRrde()
      {
         // Both lists are handed to ApplyGlobalSampler and ApplyGlobalOptions near the end of the
         // method.
         List<IExecCommand> globalOptions = new List<IExecCommand>();
         List<IExecCommand> globalSampler = new List<IExecCommand>();

         ExtendedSequence returnSequence = new ExtendedSequence();
         returnSequence.Text = "Hydrodynamic linear sweep with RRDE";
         returnSequence.Remarks = new string[] { returnSequence.Text + ": requires an RRDE and a BA module connected" };

         Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
         HEI eiModule = instrument.ElectrochemicalInterface;

         // The DAC is found through the shared instance and cast with as, so the call on the next
         // line assumes the lookup returned a descriptor.
         IGetSetValueDescriptor dac = TheRenteria.DefaultInstance.FindDac() as IGetSetValueDescriptor;

         FHGetSetValues endGetSetValues = new FHGetSetValues();
         GetSetValues gsvDac = dac.GetGetSetValueDescriptor().GetSetValues();
         endGetSetValues = CreateDefaultEndGetSetValuesEI(eiModule);
         // The value is typed as double, so the integer literal -2 is stored as -2.0; a null
         // result is skipped on the next line, so the end command carries only values that were
         // prepared.
         GetSetValue gsvSetVoltage = GetAndPrepare<double>(gsvDac, "SetVoltage", -2);
         if (gsvSetVoltage != null) endGetSetValues.GetSetValues.Add(gsvSetVoltage);
         returnSequence.EndCommands.Add(endGetSetValues);

         //EndStatusCommand
         returnSequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());

         //Sampler
         HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);

         returnSequence.Sampler = sampler;
         HRenteriaModuleBase baModule = TheRenteria.DefaultInstance.FindBa() as HRenteriaModuleBase;

         // A separate ADC164 segment, timed by the instance's line period, samples the
         // bipotentiostat array's raw current next to the multi-segment sampler's own segments.
         SampleSegmentAdc164 segment0 = new SampleSegmentAdc164(TheRenteria.DefaultInstance.LinePeriodTimeInMicroseconds(), true);
         HRawPropertyAdc164 iraw0 = TheRenteria.DefaultInstance.FindObjectWithRoleUri("BipotArray_0.RawCurrent") as HRawPropertyAdc164;

         segment0.Adc164SegmentItems.Add(iraw0);
         // Inserting at index 1 places this segment second and shifts the segment that was at
         // index 1 to index 2.
         sampler.SampleSegments.Insert(1, segment0);

         //OptionList
         HOptionList optionList = CreateDefaultGlobalOptionList(eiModule, CurrentRange.CR09_10mA, CurrentRange.CR14_100nA);

         // The BA's ranges join the option list only when the module is real, not a surrogate. Its
         // lower bound, CR15_10nA, is one range below the interface's CR14_100nA.
         if (!baModule.IsSurrogate)
         {
            AddToOptionList(optionList,
               baModule,
               CurrentRange.CR09_10mA,
               CurrentRange.CR15_10nA);
         }

         returnSequence.SetOption(optionList);

         //FHGetSetValues
         FHGetSetValues fhGetSetValues = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
         GetSetValues gsv = eiModule.GetGetSetValueDescriptor().GetSetValues();

         // The interface values are added in the order mode, bandwidth, current range, and each
         // one is added only when GetAndPrepare returned a value.
         GetSetValue gsvDepletion = GetAndPrepare<LanvaVan.Renteria.Mode>(gsv, "Mode", LanvaVan.Renteria.Mode.Potentiostatic);
         if (gsvDepletion != null) fhGetSetValues.GetSetValues.Add(gsvDepletion);
         GetSetValue gsvBandwidth = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Stability);
         if (gsvBandwidth != null) fhGetSetValues.GetSetValues.Add(gsvBandwidth);
         GetSetValue gsvCurrentRange = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR10_1mA);
         if (gsvCurrentRange != null) fhGetSetValues.GetSetValues.Add(gsvCurrentRange);

         // When the BA module does not expose a value descriptor, the values command holds only
         // the interface settings and no BA values.
         IGetSetValueDescriptor baGetSetValueDescriptor = baModule as IGetSetValueDescriptor;
         if (baGetSetValueDescriptor != null)
         {
            GetSetValues gsvBa = baGetSetValueDescriptor.GetGetSetValueDescriptor().GetSetValues();

            // The BA is linked to WE1 (its cell switched with WE1's) in Bipot mode with a 0.6 V
            // setpoint, matching the starting potential of the sweep.
            GetSetValue gsvBAEnabled = GetAndPrepare(gsvBa, "BAEnabled", BAEnable.Enable);
            if (gsvBAEnabled != null) fhGetSetValues.GetSetValues.Add(gsvBAEnabled);
            GetSetValue gsvBaMode = GetAndPrepare(gsvBa, "BaMode", BAMode.Bipot);
            if (gsvBaMode != null) fhGetSetValues.GetSetValues.Add(gsvBaMode);
            GetSetValue gsvBaSetpoint = GetAndPrepare(gsvBa, "BaSetpoint", 0.6);
            if (gsvBaSetpoint != null) fhGetSetValues.GetSetValues.Add(gsvBaSetpoint);
         }

         returnSequence.Commands.Add(fhGetSetValues);

         //FHSetSetpointPotential
         IExecCommand fhSetSetPointCommand = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
         // The 0.6 setpoint equals the sweep's start value, so the cell is switched on at the
         // potential where each sweep begins.
         fhSetSetPointCommand.CommandParameters13["Setpoint value"].Value = 0.6;
         returnSequence.Commands.Add(fhSetSetPointCommand);

         //FHSwitchCell
         IExecCommand fhSwitchCell = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.On;
         returnSequence.Commands.Add(fhSwitchCell);

         //FHWait
         IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
         fhWait.CommandParameters13["Time"].Value = 5.0;
         returnSequence.Commands.Add(fhWait);

         //ExecCommandMultiParamForeach
         ExecCommandMultiParamForeach execCommandMultiParamForeach = DefaultCommandFactory.DefaultFromFactory("ExecCommandMultiParamForeach") as ExecCommandMultiParamForeach;
         // Factory default columns are cleared first, so the table holds only the rotation-rate
         // column. Rows are written as double literals to match the column type.
         execCommandMultiParamForeach.Table.Columns.Clear();
         execCommandMultiParamForeach.Table.Columns.Add("Rotation rate (RPM)", typeof(double));
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 500.0 });
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 831.92 });
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 1247.9 });
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 1747.9 });
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 2331.9 });
         execCommandMultiParamForeach.Table.Rows.Add(new object[] { 3000.0 });
         // The parameter named after the column is looked up at the link near the end of the
         // method, so the column header and that lookup string must stay identical.
         execCommandMultiParamForeach.UpdateCommandParameters(null);

         //FHSetSetpointPotential
         IExecCommand fhSetSetPointCommand1 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
         // Each pass resets the setpoint to the sweep's start value, 0.6, because the previous
         // sweep left the potential at its stop value of -0.4.
         fhSetSetPointCommand1.CommandParameters13["Setpoint value"].Value = 0.6;
         execCommandMultiParamForeach.Commands.Add(fhSetSetPointCommand1);

         //AutolabRDE
         IExecCommand rde = DefaultCommandFactory.DefaultFromFactory("AutolabRDE") as IExecCommand;
         // 500.0 equals the first table row. The column parameter is linked to this Value after
         // all commands are built.
         rde.CommandParameters13["Value"].Value = 500.0;
         execCommandMultiParamForeach.Commands.Add(rde);
    
         //FHWait
         IExecCommand fhWait1 = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
         fhWait1.CommandParameters13["Time"].Value = 15.0;
         // The wait follows the rotation command inside the per-row commands, so every new rate is
         // followed by this pause before pre-ranging and the sweep.
         execCommandMultiParamForeach.Commands.Add(fhWait1);

         //FHPreCurrentRangingCV
         IExecCommand fhPreCurrentRangingCV = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
         // Pre-ranging measures 5 points before every sweep, so the current range is chosen again
         // for each rotation rate.
         fhPreCurrentRangingCV.CommandParameters13["Total Number of points to measure"].Value = 5;
         execCommandMultiParamForeach.Commands.Add(fhPreCurrentRangingCV);
   
         //FHLinearSweep
         IExecCommand fhLinearSweep = DefaultCommandFactory.DefaultFromFactory("FHLinearSweep") as IExecCommand;
         // The sweep spans 1.0 from 0.6 down to -0.4. With a 0.00244 step that is about 410 steps,
         // and at a scan rate of 0.01 the span takes 1.0 / 0.01 = 100 time units, which is 0.244
         // per step.
         fhLinearSweep.CommandParameters13["Start value"].Value = 0.6;
         fhLinearSweep.CommandParameters13["Stop value"].Value = -0.4;
         fhLinearSweep.CommandParameters13["Step"].Value = 0.00244;
         fhLinearSweep.CommandParameters13["Scanrate"].Value = 0.01;
         ICommand plotsCommand = DefaultCommandFactory.DefaultFromFactory("PlotsIWE2vsE");

         // The plot is nested inside the sweep, not in the sequence's command list. Its X, Y and Z
         // inputs are linked to the sweep's signals only at the end of the method.
         fhLinearSweep.Commands.Add(plotsCommand);
         execCommandMultiParamForeach.Commands.Add(fhLinearSweep);
         returnSequence.Commands.Add(execCommandMultiParamForeach);

         //AutolabRDEoff
         IExecCommand rdeoff = DefaultCommandFactory.DefaultFromFactory("AutolabRDEoff") as IExecCommand;
         // The rotation-off command runs once, after every row of the table, and before the cell
         // is switched off.
         returnSequence.Commands.Add(rdeoff);

         //FHSwitchCell
         IExecCommand fhSwitchCell1 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell1.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.Off;
         returnSequence.Commands.Add(fhSwitchCell1);

         // The link is made after both commands exist and the table's parameters have been
         // updated, tying the table's rate column to the RDE command's Value.
         execCommandMultiParamForeach.CommandParameters13["Rotation rate (RPM)"].LinkTo(rde.CommandParameters13["Value"]);

         //GlobalSampler
         ApplyGlobalSampler(returnSequence, globalSampler);

         //GlobalOptions
         ApplyGlobalOptions(returnSequence, globalOptions);

         //PlotTransformOne
         IExecCommand plotsCommand1 = DefaultCommandFactory.DefaultFromFactory("PlotsCalcLevich") as IExecCommand;
         // The Levich plot is added after ApplyGlobalSampler and ApplyGlobalOptions have run, so
         // it ends up last in Commands, after the cell is switched off.
         returnSequence.Commands.Add(plotsCommand1);
  
         // The explicit cast depends on the factory-built plot command having a
         // SignalBuilderCommand at position 1. Any other type there throws InvalidCastException.
         SignalBuilderCommand signalBuilderCommand1 = (SignalBuilderCommand)plotsCommand1.Commands[1];
         // Default selectors are cleared, so the builder reads only the two signals added below.
         signalBuilderCommand1.Filter.Selectors.Clear();
         // StartIndex equals EndIndex, so each selector takes a one-item segment. Both selectors
         // use the same index, so the WE(1) and WE(2) currents come from matching positions.
         signalBuilderCommand1.Filter.Selectors.Add(new IndexedCommandParameterSegmentSelector("WE(1).Current", "EI_0.CalcCurrent")
         {
            Segment=new IndexedCommandParameterSegment() { StartIndex=369, EndIndex=369 }
         });
         signalBuilderCommand1.Filter.Selectors.Add(new IndexedCommandParameterSegmentSelector("WE(2).Current", "BipotArray_0.CalcCurrent")
         {
            Segment=new IndexedCommandParameterSegment() { StartIndex=369, EndIndex=369 }
         });

         // The links pair X with the interface's calculated potential, Y with the bipotentiostat
         // array's calculated current and Z with time, all read from the sweep that contains the
         // plot.
         DefaultCommandFactory.SafeLinkTo(plotsCommand, "X", fhLinearSweep, "EI_0.Calc" + SystemSignal.Potential);
         DefaultCommandFactory.SafeLinkTo(plotsCommand, "Y", fhLinearSweep, "BipotArray_0.CalcCurrent");
         DefaultCommandFactory.SafeLinkTo(plotsCommand, "Z", fhLinearSweep, "CalcTime");
         return returnSequence;
      }

      public static ExtendedSequence LinearScanAdc164()
      {
         List<IExecCommand> globalOptions = new List<IExecCommand>();
         List<IExecCommand> globalSampler = new List<IExecCommand>();

         ExtendedSequence extendedSequence = new ExtendedSequence();
         extendedSequence.Text = "Cyclic voltammetry linear scan";
         // Unlike the hydrodynamic method, no DAC value is added to the end commands here. Only
         // the interface's default end values are restored.
         extendedSequence.Remarks = new string[] { extendedSequence.Text + ": requires SCAN250 or SCANGEN module" };

         Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
         HEI eiModule = instrument.ElectrochemicalInterface;

         FHGetSetValues endGetSetValues = new FHGetSetValues();
         endGetSetValues = CreateDefaultEndGetSetValuesEI(eiModule);
         extendedSequence.EndCommands.Add(endGetSetValues);

         //EndStatusCommand
         extendedSequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());

         //Sampler
         HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
         // The potential signal's sample item is looked up across all segments and removed from
         // segment 1. The null check skips the removal when the sampler has no such item.
         HSampleSegmentItem segment2efi = sampler.SampleSegments.FindSampleSegmentItem(SystemSignal.Potential.ToString());
         if (segment2efi != null)
         {
           sampler.SampleSegments[1].Items.Remove(segment2efi);
         }

         // Every ADC164 segment the sampler holds is switched to optimized sampling, not only the
         // first.
         foreach (SampleSegmentAdc164 sampleSegmentAdc164 in sampler.SampleSegments.SampleSegmentsAdc164)
         {
            sampleSegmentAdc164.SetOptimized(true);
         }

         extendedSequence.Sampler = sampler;

         //OptionList
         extendedSequence.SetOption(CreateDefaultGlobalOptionList(eiModule, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));

         //FHGetSetValues
         FHGetSetValues fhGetSetValues = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
         GetSetValues gsv = eiModule.GetGetSetValueDescriptor().GetSetValues();

         GetSetValue gsvDepletion = GetAndPrepare<LanvaVan.Renteria.Mode>(gsv, "Mode", LanvaVan.Renteria.Mode.Potentiostatic);
         if (gsvDepletion != null) fhGetSetValues.GetSetValues.Add(gsvDepletion);
         GetSetValue gsvBandwidth = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Stability);
         if (gsvBandwidth != null) fhGetSetValues.GetSetValues.Add(gsvBandwidth);
         GetSetValue gsvCurrentRange = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR10_1mA);
         if (gsvCurrentRange != null) fhGetSetValues.GetSetValues.Add(gsvCurrentRange);

         extendedSequence.Commands.Add(fhGetSetValues);

         //FHSetSetpointPotential
         IExecCommand fhSetSetPointCommand = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
         // No setpoint value is written, so this command keeps the default it was given by the
         // factory.
         extendedSequence.Commands.Add(fhSetSetPointCommand);

         //FHSwitchCell
         IExecCommand fhSwitchCell = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.On;
         extendedSequence.Commands.Add(fhSwitchCell);

         //FHWait
         IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
         fhWait.CommandParameters13["Time"].Value = 5.0;
         extendedSequence.Commands.Add(fhWait);

         //FHPreCurrentRangingCV
         IExecCommand fhPreCurrentRangingCV = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
         // As in the hydrodynamic sweep, 5 points are measured for pre-ranging before the scan
         // starts.
         fhPreCurrentRangingCV.CommandParameters13["Total Number of points to measure"].Value = 5;
         extendedSequence.Commands.Add(fhPreCurrentRangingCV);

         //CVLinearScan
         IExecCommand cvLinearScanAdc164 = DefaultCommandFactory.DefaultFromFactory("CVLinearScanAdc164") as IExecCommand;
         // Three stop crossings are requested from the linear scan. All other scan parameters keep
         // their factory defaults.
         cvLinearScanAdc164.CommandParameters13["NumberOfStopCrossings"].Value = 3;
         extendedSequence.Commands.Add(cvLinearScanAdc164);

         //FHSwitchCell
         IExecCommand fhSwitchCell1 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell1.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.Off;
         extendedSequence.Commands.Add(fhSwitchCell1);

         //GlobalSampler
         ApplyGlobalSampler(extendedSequence, globalSampler);
        
         //GlobalOptions
         ApplyGlobalOptions(extendedSequence, globalOptions);

         return extendedSequence;
      }

      public static ExtendedSequence LinearScanHighSpeed()
      {
         List<IExecCommand> globalOptions = new List<IExecCommand>();
         List<IExecCommand> globalSampler = new List<IExecCommand>();

         ExtendedSequence extendedSequence = new ExtendedSequence();
         extendedSequence.Text = "Cyclic voltammetry linear scan high speed";
         extendedSequence.Remarks = new string[] { extendedSequence.Text + ": requires SCAN250 or SCANGEN and ADC10M or ADC750 module" };

         Instrument instrument = TheRenteria.DefaultInstance.GetInstrument();
         HEI eiModule = instrument.ElectrochemicalInterface;

         FHGetSetValues endGetSetValues = new FHGetSetValues();
         endGetSetValues = CreateDefaultEndGetSetValuesEI(eiModule);
         extendedSequence.EndCommands.Add(endGetSetValues);

         //EndStatusCommand
         extendedSequence.EndCommands.Add(new LanvaVan.Renteria.Commands.EndStatusCommand());

         //Sampler
         HEISampler sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, false);
         extendedSequence.Sampler = sampler;

         //OptionList
         extendedSequence.SetOption((HOption)null);

         //FHGetSetValues
         FHGetSetValues fhGetSetValues = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
         GetSetValues gsv = eiModule.GetGetSetValueDescriptor().GetSetValues();

         GetSetValue gsvDepletion = GetAndPrepare<LanvaVan.Renteria.Mode>(gsv, "Mode", LanvaVan.Renteria.Mode.Potentiostatic);
         if (gsvDepletion != null) fhGetSetValues.GetSetValues.Add(gsvDepletion);
         GetSetValue gsvBandwidth = GetAndPrepare<Bandwidth>(gsv, "Bandwidth", Bandwidth.High_Stability);
         if (gsvBandwidth != null) fhGetSetValues.GetSetValues.Add(gsvBandwidth);
         // The fixed current range here is CR11_100uA, and no pre-ranging step follows, so the
         // range stays at this value throughout the scan.
         GetSetValue gsvCurrentRange = GetAndPrepare<CurrentRange>(gsv, "CurrentRange", CurrentRange.CR11_100uA);
         if (gsvCurrentRange != null) fhGetSetValues.GetSetValues.Add(gsvCurrentRange);
         extendedSequence.Commands.Add(fhGetSetValues);

         //FHSetSetpointPotential
         IExecCommand fhSetSetPointCommand = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
         extendedSequence.Commands.Add(fhSetSetPointCommand);

         //FHSwitchCell
         IExecCommand fhSwitchCell = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.On;
         extendedSequence.Commands.Add(fhSwitchCell);

         //FHWait
         IExecCommand fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
         fhWait.CommandParameters13["Time"].Value = 5.0;
         extendedSequence.Commands.Add(fhWait);

         //CVLinearScanAdcHs
         CVLinearScanAdcHs cvLinearScanAdcHs = DefaultCommandFactory.DefaultFromFactory("CVLinearScanAdcHs") as CVLinearScanAdcHs;
         cvLinearScanAdcHs.CommandParameters13["NumberOfStopCrossings"].Value = 3;
         // The scan rate is a command parameter, but the step is set through the StepValue
         // property instead. At 100.0 and 0.00056 each step lasts 0.00056 / 100 = 5.6e-6 time
         // units.
         cvLinearScanAdcHs.CommandParameters13["ScanRate"].Value = 100.0;
         cvLinearScanAdcHs.StepValue = 0.00056;
         extendedSequence.Commands.Add(cvLinearScanAdcHs);

         //FHSwitchCell
         IExecCommand fhSwitchCell1 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
         fhSwitchCell1.CommandParameters13["OnOff"].Value = LanvaVan.Renteria.OnOff.Off;
         // Switching the cell off right after the scan leaves the end commands to restore the
         // interface's default values.
         extendedSequence.Commands.Add(fhSwitchCell1);

         //GlobalSampler
         ApplyGlobalSampler(extendedSequence, globalSampler);

         //GlobalOptions
         ApplyGlobalOptions(extendedSequence, globalOptions);

         return extendedSequence;
      }
   }
}
