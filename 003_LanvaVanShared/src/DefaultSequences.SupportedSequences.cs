/*
 * Builds ready-made ExtendedSequence objects for electrochemical procedures. It also declares the
 * SupportedSequences enum and the BatteryCommandNames string constants. All three builders here
 * follow the same path. Each gets the default instrument and its electrochemical interface, then
 * fills EndCommands with a get/set-values command built from that interface, followed by an
 * EndStatusCommand. Each then attaches a multi-segment HEISampler, adds setup and measurement
 * commands to Commands in run order, and finishes with ApplyGlobalSampler and ApplyGlobalOptions.
 * Hardware settings go through GetAndPrepare, whose null result is checked every time, so a
 * setting the descriptor does not yield is left out of the command rather than added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;


namespace LanvaVan.Shared
{
	/// <summary>Class to create some default (or test) <see cref="ExtendedSequence"/>s.</summary>
	public partial class DefaultSequences
	{
        /// <summary>
        /// Supported default sequences
        /// </summary>
        public enum SupportedSequences
        {
            /// <summary>
            /// Differential Pulse Voltammetry (DCVoltammetry)
            /// </summary>
            [Description("Differential Pulse Voltammetry")]
            DifferentialPulseVoltammetry = 0,
            /// <summary>
            /// Square Wave Voltammetry
            /// </summary>
            [Description("Square Wave Voltammetry")]
            SquareWaveVoltammetry = 1,
            /// <summary>
            /// Sampled DC Polarography
            /// </summary>
            [Description("Sampled DC Polarography")]
            SampledDCPolarography = 2,
            /// <summary>
            /// Normal Pulse Voltammetry
            /// </summary>
            [Description("Normal Pulse Voltammetry")]
            NormalPulseVoltammetry = 3,
            /// <summary>
            /// Differential Normal Pulse Voltammetry
            /// </summary>
            [Description("Differential Normal Pulse Voltammetry")]
            DifferentialNormalPulseVoltammetry = 4,
            /// <summary>
            /// Alternating Current Voltammetry
            /// </summary>
            [Description("Alternating Current Voltammetry")]
            ACVoltammetry = 5,
            /// <summary>
            /// Cyclic Voltammetry (Potentiostat mode)
            /// </summary>
            [Description("Cyclic Voltammetry (Potentiostat)")]
            CyclicVoltammetry = 6,
            /// <summary>
            /// Cyclic Voltammetry (Galvanostat mode)
            /// </summary>
            [Description("Cyclic Voltammetry (Galvanostat)")]
            CyclicVoltGalv = 7,
            /// <summary>
            /// Cyclic Voltammetry (CP mode)
            /// </summary>
            [Description("Cyclic Voltammetry (CP)")]
            CyclicVoltCP = 8,
            /// <summary>
            /// Cyclic Voltammetry (CR mode)
            /// </summary>
            [Description("Cyclic Voltammetry (CR)")]
            CyclicVoltCR = 9,
            /// <summary>
            /// Cyclic Current-Interrupt
            /// </summary>
            [Description("Cyclic Current-Interrupt")]
            CyclicCurrentInt = 10,
            /// <summary>
            /// Cyclic Voltammetry (EQCM mode)
            /// </summary>
            [Description("Cyclic Voltammetry (EQCM)")]
            CyclicVoltEQCM = 11,
            /// <summary>
            /// Cyclic Voltammetry (BA mode)
            /// </summary>
            [Description("Cyclic Voltammetry (BA)")]
            CyclicVoltBA = 12,
            /// <summary>
            /// Cyclic Voltammetry (ECD mode)
            /// </summary>
            [Description("Cyclic Voltammetry (ECD)")]
            CyclicVoltECD = 13,
            /// <summary>
            /// Linear Sweep Voltammetry
            /// </summary>
            [Description("Linear Sweep Voltammetry")]
            LinearSweep = 14,
            /// <summary>
            /// Linear Sweep Voltammetry (Galvanostat)
            /// </summary>
            [Description("Linear Sweep Voltammetry (Galvanostat)")]
            LinearSweepGalv = 15,
            /// <summary>
            /// Linear Sweep Voltammetry (CP mode)
            /// </summary>
            [Description("Linear Sweep Voltammetry (CP)")]
            LinearSweepCP = 16,
            /// <summary>
            /// Linear Sweep Voltammetry (CR mode)
            /// </summary>
            [Description("Linear Sweep Voltammetry (CR)")]
            LinearSweepCR = 17,
            /// <summary>
            /// Chronoamperometry (Potentiostat)
            /// </summary>
            [Description("Chronoamperometry (Potentiostat)")]
            ChronoAmperometry = 18,
            /// <summary>
            /// Chronocoulometry (Potentiostat)
            /// </summary>
            [Description("Chronocoulometry (Potentiostat)")]
            ChronoCoul = 19,
            /// <summary>
            /// Chronopotentiometry
            /// </summary>
            [Description("Chronopotentiometry")]
            ChronoPotentiometry = 20,
            /// <summary>
            /// Chronopotentiometry (CP)
            /// </summary>
            [Description("Chronopotentiometry (CP)")]
            ChronoCP = 21,
            /// <summary>
            /// Chronopotentiometry (CR)
            /// </summary>
            [Description("Chronopotentiometry (CR)")]
            ChronoCR = 22,
            /// <summary>
            /// Chronoamperometry-Fast
            /// </summary>
            [Description("Chronoamperometry-Fast")]
            ChronoAmpFast = 23,
            /// <summary>
            /// Chronopotentiometry-Fast
            /// </summary>
            [Description("Chronopotentiometry-Fast")]
            ChronoPotFast = 24,
            /// <summary>
            /// Chronocoulometry-Fast
            /// </summary>
            [Description("Chronocoulometry-Fast")]
            ChronoCoulFast = 25,
            /// <summary>
            /// Chronoamperometry-high speed
            /// </summary>
            [Description("Chronoamperometry-High speed")]
            ChronoAmpHighSpeed = 26,
            /// <summary>
            /// Chronopotentiometry-high speed
            /// </summary>
            [Description("Chronopotentiometry-High speed")]
            ChronoPotHighSpeed = 27,
            /// <summary>
            /// Chronopotentiometry (galvanostatic charge/discharge)
            /// </summary>
            [Description("Chronopotentiometry (Galvanostatic charge/dischrge)")]
            ChronoGalvanostaticChargeDischarge = 28,
            /// <summary>
            /// Chronoamperometric charge/discharge
            /// </summary>
            [Description("Chronoamperometry (Potentiostatic charge/discharge)")]
            ChronoPotentiostaticChargeDischarge = 29,
            /// <summary>
            /// Hydrodynamic Linear Sweep Voltammetry (RDE mode)
            /// </summary>
            [Description("Hydrodynamic Linear Sweep Voltammetry, RDE (Potentiostat)")]
            HydrodymamicLSV = 30,
            /// <summary>
            /// Hydrodynamic Linear Sweep Voltammetry-RRDE
            /// </summary>
            [Description("Hydrodynamic Linear Sweep Voltammetry, RRDE (Bipotentiostat)")]
            HydrodynamicLsvRrde = 31,
            /// <summary>
            /// Open Circuit Potential
            /// </summary>
            [Description("Open Circuit Potential")]
            LSVOCP = 32,
            /// <summary>
            /// Linear Scan via ADC164
            /// </summary>
            [Description("Linear Sweep via ADC164")]
            LinearScanAdc164 = 33,
            /// <summary>
            /// High Speed Linear Scan
            /// </summary>
            [Description("High Speed Linear Sweep")]
            LinearScanHighSpeed = 34,
            /// <summary>
            /// Electrochemical Impedance Spectroscopy-Potentiostatic
            /// </summary>
            [Description("Electrochemical Impedance Spectroscopy (Potentiostat)")]
            FRAImpedancePStat = 35,
            /// <summary>
            /// Electrochemical Impedance Spectroscopy-Galvanostatic
            /// </summary>
            [Description("Electrochemical Impedance Spectroscopy (Galvanostat)")]
            FRAImpedanceGStat = 36,
            /// <summary>
            /// Potentiostatic EIS-Faster
            /// </summary>
            [Description("Potentiostatic EIS-Faster")]
            FRAPotentialscan = 37,
            /// <summary>
            /// Galvanostatic EIS-Faster
            /// </summary>
            [Description("Galvanostatic EIS-Faster")]
            FraCurrentScan = 38,
            /// <summary>
            /// Dynamic Potentiostatic EIS
            /// </summary>
            [Description("Dynamic Potentiostatic EIS-Potential Scan (Potentiostat)")]
            FraTimeScanPotentiostatic = 39,
            /// <summary>
            /// Dynamic Galvanostatic EIS
            /// </summary>
            [Description("Dynamic Galvanostatic EIS-Current Scan (Potentiostat)")]
            FraTimeScanGalvanostatic = 40,
            /// <summary>
            /// Current Interrupt
            /// </summary>
            [Description("Current Interrupt (Galvanostat)")]
            Iinterrupt = 41,
            /// <summary>
            /// Current Interrupt-deconvolution
            /// </summary>
            [Description("Current Interrupt-Deconvolution (Potentiostat)")]
            PositiveFeedback = 42,
            /// <summary>
            /// Current Interrupt Fast (Galvanostat)
            /// </summary>
            [Description("Current Interrupt Fast (Galvanostat)")]
            IinterruptFast = 43,
            /// <summary>
            /// PotentioMetric Stripping Analysis
            /// </summary>
            [Description("Potentiometric Stripping Analysis (Galvanostat)")]
            PotentiometricStrippingAnalysis = 44,
            /// <summary>
            /// Constant Current PotentioMetric Stripping Analysis
            /// </summary>
            [Description("Constant-Current Potentiometric Stripping Analysis (Galvanostat)")]
            CCPotentiometricStrippingAnalysis = 45,
            /// <summary>
            /// Electrochemical frequency modulation
            /// </summary>
            [Description("Electrochemical Frequency Modulation (Potentiostat)")]
            EfmMeasurement = 46,
            /// <summary>
            /// Spectroelectrochemistry
            /// </summary>
            [Description("Spectroelectrochemistry(Potentiostat)")]
            SpectroElectrochemistry = 47
        }

        /// <summary>
        /// Names of the commands used in the battery BatteryRsignals sequences
        /// </summary>
        public static class BatteryCommandNames
        {
            /// <summary>
            /// SetPotential command name
            /// </summary>
            public const string SetPotential = "SetPotential";
            /// <summary>
            /// SetPointChargeCurrent command name
            /// </summary>
            public const string SetPointChargeCurrent = "SetPointChargeCurrent";
            /// <summary>
            /// CurrentRangeChargeCurrent command name
            /// </summary>
            public const string CurrentRangeChargeCurrent = "CurrentRangeChargeCurrent";
            /// <summary>
            /// SetPointChargeMaxVoltage command name
            /// </summary>
            public const string SetPointChargeMaxVoltage = "SetPointChargeMaxVoltage";
            /// <summary>
            /// SetPointDischargeCurrent command name
            /// </summary>
            public const string SetPointDischargeCurrent = "SetPointDischargeCurrent";
            /// <summary>
            /// CurrentRangeDischargeCurrent command name
            /// </summary>
            public const string CurrentRangeDischargeCurrent = "CurrentRangeDischargeCurrent";
            /// <summary>
            /// SetPointChargeMinVoltage command name
            /// </summary>
            public const string SetPointChargeMinVoltage = "SetPointChargeMinVoltage";
            /// <summary>
            /// EmergencyHigh command name
            /// </summary>
            public const string EmergencyHigh = "EmergencyHigh";
            /// <summary>
            /// EmergencyLow command name
            /// </summary>
            public const string EmergencyLow = "EmergencyLow";
            /// <summary>
            /// NextCommand command name
            /// </summary>
            public const string NextCommand = "NextCommand";
            /// <summary>
            /// PreconditionCharge command name
            /// </summary>
            public const string PreconditionCharge = "PreconditionCharge";
            /// <summary>
            /// ChargeCC command name
            /// </summary>
            public const string ChargeCc = "ChargeCC";
            /// <summary>
            /// ChargeCV command name
            /// </summary>
            public const string ChargeCv = "ChargeCV";
            /// <summary>
            /// DischargeCC command name
            /// </summary>
            public const string DischargeCc = "DischargeCC";
            /// <summary>
            /// DischargeCV command name
            /// </summary>
            public const string DischargeCv = "DischargeCV";
        }

        /// <summary>
        /// Default battery signals recording sequence
        /// </summary>
        /// <param name="sampleIntervalTime">sample interval</param>
        /// <returns></returns>
        public static ExtendedSequence BatteryRecordSignals(double sampleIntervalTime)
        {
            // Nothing is added to either list in this method, so ApplyGlobalSampler and
            // ApplyGlobalOptions below both receive empty lists.
            var allSetPreviewCommands = new List<IExecCommand>();
            var globalCommandOption = new List<IExecCommand>();

            var seq = new ExtendedSequence();
            // The label is built from Symbols.DeltaCapital plus the interval condition, and
            // Remarks reuses that same text as its only entry.
            seq.Text = "Battery Background (" + Symbols.DeltaCapital + "t > 1 ms)";
            seq.Remarks = new[] { seq.Text };

            // The sequence is built against whatever instrument is currently the default, so the
            // interface, descriptors and sampler all come from it.
            var instrument = TheRenteria.DefaultInstance.GetInstrument();

            var hei = instrument.ElectrochemicalInterface;

            var fhEnd = new FHGetSetValues();
            // The variable is reassigned here, so the end command is the one
            // CreateDefaultEndGetSetValuesEI builds for this interface. It goes into EndCommands
            // ahead of the EndStatusCommand.
            fhEnd = CreateDefaultEndGetSetValuesEI(hei);

            seq.EndCommands.Add(fhEnd as IExecCommand);
            seq.EndCommands.Add(new EndStatusCommand());

            // Unlike the other two builders, this call passes two more arguments, 5000 and 0,
            // after the three boolean flags.
            var heiSampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true, 5000, 0);
            seq.Sampler = heiSampler;

            var fh = new FHGetSetValues();
            // The descriptor's get/set values are the pool that GetAndPrepare searches by name,
            // here "Bandwidth" and then "CurrentRange".
            var hd = hei.GetGetSetValueDescriptor();
            var getSetValues = hd.GetSetValues();
            var v = GetAndPrepare(getSetValues, "Bandwidth", Bandwidth.High_Stability);
            if (v != null)
            {
                // Bandwidth is added before CurrentRange, so the command holds them in that order.
                // Either one is skipped if GetAndPrepare returns null.
                fh?.GetSetValues.Add(v);
            }
            v = GetAndPrepare(getSetValues, "CurrentRange", CurrentRange.CR08_100mA);
            if (v != null)
            {
                fh?.GetSetValues.Add(v);
            }
            // This settings command is the first entry in Commands, ahead of the level recording
            // that follows.
            seq.Commands.Add(fh);

            var fhLevel = new FHLevel(false);
            // Duration is one year in seconds: 365 × 86,400 = 31,536,000. This fits easily in an
            // int after the cast.
            fhLevel.CommandParameters13["Duration"].Value = (int)TimeSpan.FromDays(365).TotalSeconds;
            // The caller's sampleIntervalTime goes straight into the parameter named for
            // microseconds, with no conversion.
            fhLevel.CommandParameters13["Interval time in µs"].Value = sampleIntervalTime;
            fhLevel.UseFastOptions = true;
            // FastIntervalTime is set to 0.1 alongside UseFastOptions = true.
            fhLevel.CommandParameters13["FastIntervalTime"].Value = 0.1;
            // The buffer size is fixed here, and GlobalBufferSizeOverride is switched on together
            // with it.
            fhLevel.GlobalBufferSize = 2678400;
            fhLevel.GlobalBufferSizeOverride = true;
            seq.Commands.Add(fhLevel);

            // Switching the cell off comes after the level command in the list, so it follows the
            // long recording.
            seq.Commands.Add(new FHSwitchCell(OnOff.Off));

            // The battery control command is created for potentiostatic mode from the same
            // interface.
            seq.Commands.Add(CreateAutoLabControlNovaBattery(hei, Mode.Potentiostatic));

            // The setpoint of 0.0 is tagged with ViewDataID "FHSetSetpointPotential". This is the
            // same name the other builders pass to the factory for their potential setpoint.
            seq.Commands.Add(new FHSetSetpoint(0.0) { ViewDataID = "FHSetSetpointPotential" });

            // Both calls receive the lists declared at the top, which stay empty in this method.
            ApplyGlobalSampler(seq, allSetPreviewCommands);
            ApplyGlobalOptions(seq, globalCommandOption);

            return seq;
        }

		/// <summary>
		/// default electrochemical frequency modulation sequence
		/// </summary>
		/// <returns></returns>
		public static ExtendedSequence EfmMeasurement()
		{
			// Only allSetPreviewCommands is filled here, with the OCP level command.
			// globalCommandOption stays empty.
			var allSetPreviewCommands = new List<IExecCommand>();
			var globalCommandOption = new List<IExecCommand>();

            var seq = new ExtendedSequence();
			seq.Text = "Electrochemical frequency modulation";
			// Remarks holds the title plus a note about the module the measurement requires.
			seq.Remarks = new[] { seq.Text + ": requires FRA32M module" };

			var instrument = TheRenteria.DefaultInstance.GetInstrument();

			var hei = instrument.ElectrochemicalInterface;
			// The end command gets one extra setting beyond the interface defaults: E_Dsg Off.
			// This undoes the E_Dsg On set in the start-up command below.
			var fhEnd = CreateDefaultEndGetSetValuesEI(hei);
			var ge = hei.GetGetSetValueDescriptor().GetSetValues();
			var v = GetAndPrepare(ge, "E_Dsg", OnOff.Off);
			if (v != null)
			{
				fhEnd.GetSetValues.Add(v);
			}
			seq.EndCommands.Add(fhEnd as IExecCommand);
			seq.EndCommands.Add(new EndStatusCommand());

			// Called with only the three flags, unlike the battery builder, which passes two more
			// values.
			var heiSampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
			seq.Sampler = heiSampler;

			// The global option list gets two current ranges, CR09_10mA and CR11_100uA, and is
			// applied to the whole sequence through SetOption.
			var go = CreateDefaultGlobalOptionList(hei,
				CurrentRange.CR09_10mA, CurrentRange.CR11_100uA);
			seq.SetOption(go);

			// The factory builds the command by name, and the as-cast expects an FHGetSetValues
			// back. The GetSetValues.Add calls below depend on that.
			var fh = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
			// The values are fetched again from the descriptor for the start-up settings,
			// separately from the list used for the end command.
			ge = hei.GetGetSetValueDescriptor().GetSetValues();
			// Each condition assigns v and tests it in one step. Mode, Bandwidth, CurrentRange and
			// E_Dsg are added in that order, and any that come back null are skipped.
			if ((v = GetAndPrepare(ge, "Mode", Mode.Potentiostatic)) != null)
			{
				fh.GetSetValues.Add(v);
			}
			if ((v = GetAndPrepare(ge, "Bandwidth", Bandwidth.High_Stability)) != null)
			{
				fh.GetSetValues.Add(v);
			}
			// CR09_10mA matches the first range given to the global option list above.
			if ((v = GetAndPrepare(ge, "CurrentRange", CurrentRange.CR09_10mA)) != null)
			{
				fh.GetSetValues.Add(v);
			}
			if ((v = GetAndPrepare(ge, "E_Dsg", OnOff.On)) != null)
			{
				fh.GetSetValues.Add(v);
			}
			seq.Commands.Add(fh);




			// The OCP level command goes into the sequence and also into allSetPreviewCommands.
			// This makes it the one command ApplyGlobalSampler receives in this builder.
			var fhOcp = DefaultCommandFactory.DefaultFromFactory("FHLevelOcp") as IExecCommand;
			seq.Commands.Add(fhOcp);
			allSetPreviewCommands.Add(fhOcp);

			var sp = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			// The chain of as-casts and null-conditional accesses reaches the HSetpointParameter
			// behind the "Setpoint value" parameter. The assignments after it expect the chain to
			// succeed.
			var spp = (((sp as ICommand)
				?.CommandParameters13["Setpoint value"] as CommandHParameter)
				?.HParameter) as HSetpointParameter;
			spp.Value = 0.0;
			// With the value 0.0 relative to OpenCircuitPotential, the setpoint equals the open
			// circuit potential, offset by zero.
			spp.RelativeTo = SetpointReference.OpenCircuitPotential;
			seq.Commands.Add(sp);

			// The cell is switched on only after the setpoint command is in the list, so the
			// setpoint comes first in run order.
			var fhSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			(fhSwitch as ICommand).CommandParameters13["OnOff"].Value = OnOff.On;
			seq.Commands.Add(fhSwitch);

			var fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
			(fhWait as ICommand).CommandParameters13["Time"].Value = 5.0;
			seq.Commands.Add(fhWait);

			var fhEfm = DefaultCommandFactory.DefaultFromFactory("EfmMeasurement") as IExecCommand;
			// The measurement command is added through a cast to CommandBase, whereas the other
			// commands are added as IExecCommand.
			seq.Commands.Add(fhEfm as CommandBase);

			// A fresh FHSwitchCell instance is created for switching off, rather than reusing the
			// one that switched the cell on.
			fhSwitch = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			(fhSwitch as ICommand).CommandParameters13["OnOff"].Value = OnOff.Off;
			seq.Commands.Add(fhSwitch);


			// allSetPreviewCommands holds only the OCP level command at this point.
			ApplyGlobalSampler(seq, allSetPreviewCommands);
			ApplyGlobalOptions(seq, globalCommandOption);

			return seq;
		}

        /// <summary>
        /// default spectroelectrochemistry sequence
        /// </summary>
        /// <returns></returns>
		public static ExtendedSequence Spectroelectrochemistry()
		{
			// Neither list gets any entries in this builder, so both global calls below receive
			// empty lists.
			var allSetPreviewCommands = new List<IExecCommand>();
			var globalCommandOption = new List<IExecCommand>();

            var seq = new ExtendedSequence();
			seq.Text = "Spectroelectrochemical linear sweep";
			// Remarks holds the title plus a note about the spectrophotometer the measurement
			// requires.
			seq.Remarks = new[] {seq.Text + ": requires an Autolab or Welderen spectrophotometer" };

			var instrument = TheRenteria.DefaultInstance.GetInstrument();

			var hei = instrument.ElectrochemicalInterface;
			// The digital I/O device is looked up on the instrument. The end-command values for
			// its ports come from its own descriptor, not from the electrochemical interface.
			var dio = instrument.FindDio();

			var ge = dio.GetGetSetValueDescriptor().GetSetValues();
			var fhEnd = CreateDefaultEndGetSetValuesEI(hei);
			// On an HDioSystat only "P1.A:Write" is reset to 0. Any other device gets
			// "P1.A:Write", "P1.B:Write" and "P1.C:Write", each reset to 0.
			if (dio is HDioSystat)
			{
				var v = GetAndPrepare(ge, "P1.A:Write", (byte)0);
				if (v != null)
				{
					fhEnd.GetSetValues.Add(v);
				}
			}
			else
			{
				var v = GetAndPrepare(ge, "P1.A:Write", (byte)0);
				if (v != null)
				{
					fhEnd.GetSetValues.Add(v);
				}
				v = GetAndPrepare(ge, "P1.B:Write", (byte)0);
				if (v != null)
				{
					fhEnd.GetSetValues.Add(v);
				}
				v = GetAndPrepare(ge, "P1.C:Write", (byte)0);
				if (v != null)
				{
					fhEnd.GetSetValues.Add(v);
				}
			}
			seq.EndCommands.Add(fhEnd as IExecCommand);
			seq.EndCommands.Add(new EndStatusCommand());

			// Same three-flag sampler call as the EFM builder.
			var heiSampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
			seq.Sampler = heiSampler;

			// Same two current ranges as the EFM builder, applied as sequence-wide options.
			var go = CreateDefaultGlobalOptionList(hei,
				CurrentRange.CR09_10mA, CurrentRange.CR11_100uA);
			seq.SetOption(go);


			var fh = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
			// ge is reassigned from the interface descriptor here, so the start-up settings come
			// from the interface, not from the DIO values used above.
			ge = hei.GetGetSetValueDescriptor().GetSetValues();
			// Mode, Bandwidth and CurrentRange are set here. Unlike the EFM builder, there is no
			// E_Dsg setting.
			var v1 = GetAndPrepare(ge, "Mode", Mode.Potentiostatic);
			if (v1 != null)
			{
				fh.GetSetValues.Add(v1);
			}
			var v4 = GetAndPrepare(ge, "Bandwidth", Bandwidth.High_Stability);
			if (v4 != null)
			{
				fh.GetSetValues.Add(v4);
			}
			var v5 = GetAndPrepare(ge, "CurrentRange", CurrentRange.CR09_10mA);
			if (v5 != null)
			{
				fh.GetSetValues.Add(v5);
			}
			seq.Commands.Add(fh);

			// The setpoint parameter is reached through the same cast chain as in the EFM builder
			// and set to 0.0 before the cell is switched on.
			var fhSetE = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			var spp = (((fhSetE as ICommand)
				?.CommandParameters13["Setpoint value"] as CommandHParameter)
				?.HParameter) as HSetpointParameter;
			spp.Value = 0.0;
			// Unlike the EFM sequence, this setpoint uses SetpointReference.ReferencePotential, so 0.0 is taken
			// as an absolute value rather than relative to OCV.
			spp.RelativeTo = SetpointReference.ReferencePotential;
			seq.Commands.Add(fhSetE);

			// The cell is switched on after the setpoint command, followed by a wait with "Time"
			// 5.0. Only then are any spectra taken.
			var fhSwitchCell = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			(fhSwitchCell as ICommand).CommandParameters13["OnOff"].Value = OnOff.On;
			seq.Commands.Add(fhSwitchCell);

			var fhWait = DefaultCommandFactory.DefaultFromFactory("FHWait") as IExecCommand;
			(fhWait as ICommand).CommandParameters13["Time"].Value = 5.0;
			seq.Commands.Add(fhWait);


			// This first single shot runs with the shutter closed and is labelled "Dark Spectrum".
			// It scans from 200 to 800, with integration time 25 and 25 averages.
			var esss0 =
				DefaultCommandFactory.DefaultFromFactory("ExecCommandSpectroSingleShot") as
					ExecCommandSpectroSingleShot;
			esss0.CommandParameters13["StartWaveLength"].Value = 200;
			esss0.CommandParameters13["StopWaveLength"].Value = 800;
			esss0.CommandParameters13["IntegrationTime"].Value = 25;
			esss0.CommandParameters13["NrAverages"].Value = 25;
			esss0.CommandParameters13["SerialNumber"].Value = "ASM80001";
			esss0.EnableShutterControl = true;
			esss0.ShutterOpen = false;
			// A child plot command is linked to the shot's outputs: Lambda to X, Values to Y and
			// Index to Z. It shows on real-time plot 1.
			var sscc0 = DefaultCommandFactory.DefaultFromFactory("PlotsValuesVsWavelength") as SignalSetCommand;
			sscc0.RealtimePlot = 1;
			esss0.Commands.Add(sscc0);
			DefaultCommandFactory.SafeLinkTo(sscc0, "X", esss0, "Lambda");
			DefaultCommandFactory.SafeLinkTo(sscc0, "Y", esss0, "Values");
			DefaultCommandFactory.SafeLinkTo(sscc0, "Z", esss0, "Index");
			esss0.Text = "Dark Spectrum";
			seq.Commands.Add(esss0);

			// The second shot uses identical scan settings but has the shutter open. It is
			// labelled "Reference Spectrum" and plotted on real-time plot 2.
			var esss = DefaultCommandFactory.DefaultFromFactory("ExecCommandSpectroSingleShot") as
				ExecCommandSpectroSingleShot;
			esss.CommandParameters13["StartWaveLength"].Value = 200;
			esss.CommandParameters13["StopWaveLength"].Value = 800;
			esss.CommandParameters13["IntegrationTime"].Value = 25;
			esss.CommandParameters13["NrAverages"].Value = 25;
			esss.CommandParameters13["SerialNumber"].Value = "ASM80001";
			esss.EnableShutterControl = true;
			esss.ShutterOpen = true;
			var sscc = DefaultCommandFactory.DefaultFromFactory("PlotsValuesVsWavelength") as SignalSetCommand;
			sscc.RealtimePlot = 2;
			esss.Commands.Add(sscc);
			DefaultCommandFactory.SafeLinkTo(sscc, "X", esss, "Lambda");
			DefaultCommandFactory.SafeLinkTo(sscc, "Y", esss, "Values");
			DefaultCommandFactory.SafeLinkTo(sscc, "Z", esss, "Index");
			esss.Text = "Reference Spectrum";
			seq.Commands.Add(esss);

			// Current ranging with 5 measured points runs after both spectra and before the sweep.
			var polcv = DefaultCommandFactory.DefaultFromFactory("FHPreCurrentRangingCV") as IExecCommand;
			(polcv as ICommand).CommandParameters13["Total Number of points to measure"].Value = 5;
			seq.Commands.Add(polcv);

			var lsove = DefaultCommandFactory.DefaultFromFactory("FHLinearSweep") as FHLinearSweep;
			// Only the first SignalSetCommand whose ViewDataID is "PlotsIvsE" is moved to
			// real-time plot 3, because of the break. If there is no match, the sweep's plots stay
			// as the factory built them.
			foreach (var item in lsove.Commands.OfType<SignalSetCommand>())
			{
				if (item.ViewDataID == "PlotsIvsE")
				{
					item.RealtimePlot = 3;
					break;
				}
			}
			// The counter acts at StartOf, resets on each action and checks against 50. This is
			// the same number as StopCommand.Step below. Each action requests a spectrum through
			// DIO group P3.
			var hoc = new HOptionCounter();
			hoc.ActionWhen = ActionConfiguration.StartOf;
			hoc.ResetOnAction = true;
			hoc.CheckValue = 50;
			hoc.OnAction.Add(new HOptionGetSpectrum(null) { Dio48Connector = DioGroup.P3 });

			// The option list is created around the sweep and the counter is attached to it. It is
			// merged back into the sweep only in the last step before returning.
			var opl = new HOptionList(lsove);
			opl.OnAction.Add(hoc);


			// The triggered measurement's start command copies the wavelength, integration and
			// averaging settings of the two single shots.
			var esst = new ExecCommandSpectroTriggered() { SerialNumber = "ASM80001" };
			esst.StartCommand.CommandParameters13["StartWaveLength"].Value = 200;
			esst.StartCommand.CommandParameters13["StopWaveLength"].Value = 800;
			esst.StartCommand.CommandParameters13["IntegrationTime"].Value = 25;
			esst.StartCommand.CommandParameters13["NrAverages"].Value = 25;
			esst.StartCommand.CommandParameters13["SerialNumber"].Value = "ASM80001";
			// The stop command computes absorbance with Step 50. Its DarkSpectrum and
			// ReferenceSpectrum parameters are linked to the Values outputs of the dark and
			// reference shots. Those shots are added to the sequence before the sweep that
			// contains this command.
			esst.StopCommand.CalculateAbsorbance = true;
			esst.StopCommand.Step= 50;
			esst.StopCommand.CommandParameters13["DarkSpectrum"]
				.LinkTo(esss0.CommandParameters13["Values"]);
			esst.StopCommand.CommandParameters13["ReferenceSpectrum"]
				.LinkTo(esss.CommandParameters13["Values"]);
			// The raw sample spectrum goes to real-time plot 4. The absorbance and transmittance
			// signal sets added next use plots 5 and 6, so every plot in this sequence, 1 through
			// 6, has its own number.
			var sscc1 = DefaultCommandFactory.DefaultFromFactory("PlotsValuesVsWavelength") as SignalSetCommand;
			sscc1.RealtimePlot = 4;
			sscc1.Text = "Sample";
			esst.StopCommand.Commands.Add(sscc1);
			DefaultCommandFactory.SafeLinkTo(sscc1, "X", esst.StopCommand, "Lambda");
			DefaultCommandFactory.SafeLinkTo(sscc1, "Y", esst.StopCommand, "Values");
			DefaultCommandFactory.SafeLinkTo(sscc1, "Z", esst.StopCommand, "Index");
			AddDefaultSignalSets(esst.StopCommand, "Lambda", "Absorbance", "Index", "Absorbance vs λ",
				5);
			AddDefaultSignalSets(esst.StopCommand, "Lambda", "Transmittance", "Index", "Transmittance vs λ",
				6);

			// The triggered spectrum measurement is nested inside the sweep's own commands. The
			// sweep then goes into the sequence after the dark and reference shots.
			lsove.Commands.Add(esst);
			seq.Commands.Add(lsove);

			// A separate FHSwitchCell command switches the cell off after the sweep.
			var fhSwitchCellOff = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			(fhSwitchCellOff as ICommand).CommandParameters13["OnOff"].Value = OnOff.Off;
			seq.Commands.Add(fhSwitchCellOff);

			ApplyGlobalSampler(seq, allSetPreviewCommands);
			ApplyGlobalOptions(seq, globalCommandOption);

			// opl.Merge(lsove) runs after both global calls, so it is the last change to the sweep
			// before the sequence is returned.
			opl.Merge(lsove);

			return seq;
		}
	}
}
