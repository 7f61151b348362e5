/*
 * Builds ready-made ExtendedSequence procedures for voltammetry, sampled DC polarography,
 * chronoamperometry and chronocoulometry on the default instrument's electrochemical interface.
 * Every builder starts the same way: it adds end commands that restore interface values and report
 * status, attaches a multi-segment sampler, and sets an option list. The voltammetry and
 * polarography builders then take a factory base sequence and insert one technique command before
 * its last entry. The two chrono builders instead assemble the command list step by step.
 * ApplyGlobalSampler and ApplyGlobalOptions are called only after the command list is complete,
 * and some builders then adjust level commands after those calls.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.ProcedureEditor;

namespace LanvaVan.Shared
{
	public partial class DefaultSequences
	{
		#region static

		/// <summary>
		/// Runs the shared voltammetry pattern with the "DifferentialNormalPulse" factory command.
		/// The end commands run in the order added: first the interface values from
		/// CreateDefaultEndGetSetValuesEI, then EndStatusCommand.
		/// </summary>
		public static ExtendedSequence DifferentialNormalPulseVoltammetry()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "Differential normal pulse voltammetry";
			seq.Remarks = new string[] { seq.Text + ": requires IME module" };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			seq.Sampler = heisam;



			// The two CurrentRange values go into the default global option list, here CR10_1mA
			// and CR14_100nA; ChronoAmperometry passes a different second range.
			seq.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));



			ExecCommandSequence mySequence = DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatVA") as ExecCommandSequence;
			ICommand lc_factoryCommand = DefaultCommandFactory.DefaultFromFactory("DifferentialNormalPulse");
			// Inserting at Count - 1 places the technique command directly before the base
			// sequence's final command. For example, with four base commands at indices 0–3, it
			// lands at index 3 and the old last command moves to index 4. The resulting list is
			// then copied into seq.Commands.
			mySequence.Commands.Insert(mySequence.Commands.Count - 1, lc_factoryCommand);
			seq.Commands.AddRange(mySequence.Commands);



			// The two lists are created empty at the top of the method and passed in here as they
			// stand.
			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);

			// Runs after ApplyGlobalSampler, so this assignment comes last. Every FHLevel found
			// anywhere in the sequence receives the same new sampler instance, which is separate
			// from seq.Sampler.
			HEISampler tempHeisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			foreach (FHLevel lev in CommandModel.CollectCommands<FHLevel>(seq, null, null))
				lev.SetSampler(tempHeisam);



			return seq;
		}

		/// <summary>
		/// Same construction as DifferentialNormalPulseVoltammetry, but the command inserted before
		/// the base sequence's last entry is "FHACVoltammetry".
		/// </summary>
		public static ExtendedSequence ACVoltammetry()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "AC voltammetry";
			seq.Remarks = new string[] { seq.Text + ": requires IME module" };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			seq.Sampler = heisam;



			seq.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));



			ExecCommandSequence mySequence = DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatVA") as ExecCommandSequence;
			ICommand lc_factoryCommand = DefaultCommandFactory.DefaultFromFactory("FHACVoltammetry");
			mySequence.Commands.Insert(mySequence.Commands.Count - 1, lc_factoryCommand);
			seq.Commands.AddRange(mySequence.Commands);



			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);

			HEISampler tempHeisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			foreach (FHLevel lev in CommandModel.CollectCommands<FHLevel>(seq, null, null))
				lev.SetSampler(tempHeisam);



			return seq;
		}

		/// <summary>
		/// Same construction as DifferentialNormalPulseVoltammetry, with "SquareWave" as the
		/// inserted technique command.
		/// </summary>
		public static ExtendedSequence SquareWaveVoltammetry()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "Square wave voltammetry";
			seq.Remarks = new string[] { seq.Text + ": requires IME module" };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			seq.Sampler = heisam;



			seq.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA));



			ExecCommandSequence mySequence = DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatVA") as ExecCommandSequence;
			ICommand lc_factoryCommand = DefaultCommandFactory.DefaultFromFactory("SquareWave");
			mySequence.Commands.Insert(mySequence.Commands.Count - 1, lc_factoryCommand);
			seq.Commands.AddRange(mySequence.Commands);



			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);

			HEISampler tempHeisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			foreach (FHLevel lev in CommandModel.CollectCommands<FHLevel>(seq, null, null))
				lev.SetSampler(tempHeisam);



			return seq;
		}

		/// <summary>
		/// Differs from the voltammetry builders in three ways. It uses the "HSequenceBasicPStatPA"
		/// base sequence, adds an option action that sets NewDrop, and does not override the
		/// samplers of level commands afterwards.
		/// </summary>
		public static ExtendedSequence SampledDCPolarography()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "Sampled DC polarography";
			seq.Remarks = new string[] { seq.Text + ": requires IME module" };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true);
			seq.Sampler = heisam;



			HOptionList optlist = CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR14_100nA);
			HOptionGetSetValues gsv = new HOptionGetSetValues();
			// The NewDrop value is prepared from the IME module's get/set descriptor, not from the
			// electrochemical interface. It is added to the option list's OnAction before
			// SetOption, so it travels with the options.
			GetSetValues values = TheRenteria.DefaultInstance.FindIME().GetGetSetValueDescriptor().GetSetValues();
			gsv.GetSetValues.Add(GetAndPrepare<Int32>(values, "NewDrop", 1));
			optlist.OnAction.Add(gsv);

			seq.SetOption(optlist);



			ExecCommandSequence mySequence = DefaultCommandFactory.DefaultFromFactory("HSequenceBasicPStatPA") as ExecCommandSequence;
			ICommand lc_factoryCommand = DefaultCommandFactory.DefaultFromFactory("SampledDC");
			mySequence.Commands.Insert(mySequence.Commands.Count - 1, lc_factoryCommand);
			seq.Commands.AddRange(mySequence.Commands);



			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);


			return seq;
		}

		/// <summary>
		/// Builds the command list by hand in this order: set interface values, setpoint 0.00, cell
		/// on, level 0, setpoint 0.5, level 1, setpoint -0.50, level 2, cell off. Each level
		/// therefore runs at the setpoint placed just before it.
		/// </summary>
		public static ExtendedSequence ChronoAmperometry()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "Chrono amperometry (" + Symbols.DeltaCapital + "t > 1 ms)";
			seq.Remarks = new string[] { seq.Text };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			// Uses the sampler overload with two extra arguments (5000 and 0), unlike the
			// voltammetry builders.
			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true, 5000, 0);
			seq.Sampler = heisam;

			seq.SetOption(CreateDefaultGlobalOptionList(hei, CurrentRange.CR10_1mA, CurrentRange.CR13_1uA));


		
			// Mode, bandwidth and current range are prepared from the interface's own descriptor
			// and applied as the first command. Each one is added only when GetAndPrepare returns
			// a non-null value, so a null result leaves that setting out rather than adding null.
			FHGetSetValues mySequence1 = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
			GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
			GetSetValue gsv;
			if ((gsv = GetAndPrepare<Mode>(values, "Mode", Mode.Potentiostatic)) != null)
			{
				mySequence1.GetSetValues.Add(gsv);
			}
			if ((gsv = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null)
			{
				mySequence1.GetSetValues.Add(gsv);
			}
			if ((gsv = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.CR10_1mA)) != null)
			{
				mySequence1.GetSetValues.Add(gsv);
			}

			seq.Commands.Add(mySequence1);




			// The factory returns fresh command instances, so each setpoint and cell-switch step
			// gets its own object with its own parameter values.
			IExecCommand mySequence2 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence2.CommandParameters13["Setpoint value"].Value = 0.00;

			seq.Commands.Add(mySequence2);

			



			IExecCommand mySequence3 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			mySequence3.CommandParameters13["OnOff"].Value = OnOff.On;

			seq.Commands.Add(mySequence3);




			// All three level commands are created up front so they can be interleaved with the
			// setpoint commands below. They share identical Duration and interval parameters.
			const int levelcount = 3;
			IExecCommand[] cards = new IExecCommand[levelcount];
			// The direct cast assumes the first child of each factory-made FHLevel is a
			// SignalSetCommand. Any other child type would throw InvalidCastException, whereas an
			// `as` cast would give null. That child is set to RealtimePlot 1.
			for (int i = 0; i < levelcount; i++)
			{
				cards[i] = DefaultCommandFactory.DefaultFromFactory("FHLevel") as IExecCommand;
				cards[i].CommandParameters13["Duration"].Value = 5;
				cards[i].CommandParameters13["Interval time in µs"].Value = 0.01;
				((SignalSetCommand)cards[i].Commands[0]).RealtimePlot = 1;
			}
			
			
			// Level 0 runs at the 0.00 setpoint set before the cell was switched on.
			seq.Commands.Add(cards[0]);

			IExecCommand mySequence5 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence5.CommandParameters13["Setpoint value"].Value = 0.5;

			seq.Commands.Add(mySequence5);

			seq.Commands.Add(cards[1]);


			IExecCommand mySequence7 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence7.CommandParameters13["Setpoint value"].Value = -0.50;

			seq.Commands.Add(mySequence7);

			seq.Commands.Add(cards[2]);


			// Switching the cell off is the last regular command; the end commands added at the
			// start still run after it.
			IExecCommand mySequence9 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			mySequence9.CommandParameters13["OnOff"].Value = OnOff.Off;

			seq.Commands.Add(mySequence9);



			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);


			return seq;
		}

		/// <summary>
		/// Follows ChronoAmperometry's step order, with three differences. The sampler gets an
		/// extra ADC segment that reads charge from the raw integrator, null is passed to
		/// SetOption, and the level commands' children are replaced after the global sampler and
		/// options are applied.
		/// </summary>
		public static ExtendedSequence ChronoCoul()
		{
			List<IExecCommand> samCommands = new List<IExecCommand>();
			List<IExecCommand> optCommands = new List<IExecCommand>();
			ExtendedSequence seq = new ExtendedSequence();
			seq.Text = "Chrono coulometry (" + Symbols.DeltaCapital + "t > 1 ms)";
			seq.Remarks = new string[] { seq.Text + ": requires Integrator module" };
			Instrument ai = TheRenteria.DefaultInstance.GetInstrument();
			HEI hei = ai.ElectrochemicalInterface;
			FHGetSetValues getSetValues = new FHGetSetValues();
			getSetValues = CreateDefaultEndGetSetValuesEI(hei);
			seq.EndCommands.Add(getSetValues);
			seq.EndCommands.Add(new EndStatusCommand());

			HEISampler heisam = HEISampler.CreateMultiSegmentSampler(ai, true, true, true, 5000, 0);

			TheRenteria.DefaultInstance.FindIntegrator();
			// The new segment maps the raw integrator property found under role
			// "Integrator_0.RawIntegrator" to the Charge calculation type. The segment is then
			// appended to the sampler's segment list.
			SampleSegmentAdc164 adc_16_4 = new SampleSegmentAdc164(0, true);
			HRawPropertyIntegrator raw = TheRenteria.DefaultInstance.FindObjectWithRoleUri("Integrator_0.RawIntegrator") as HRawPropertyIntegrator;
			adc_16_4.Adc164SegmentItems.Add(raw, HRawPropertyIntegrator.CalcTypes.Charge);
			heisam.SampleSegments.Add(adc_16_4);

			// Sets AmperometryAndTimeValues on every SampleSegmentAdc164 in the sampler, both the
			// one just added and any the factory sampler already held.
			foreach (ISampleSegment myseg in heisam.SampleSegments)
			{
				if (myseg is SampleSegmentAdc164)
				{
					(myseg as SampleSegmentAdc164).SampleTechnique =
					SampleTechnique.AmperometryAndTimeValues;
				}
			}

			seq.Sampler = heisam;

			// Unlike the other builders, no option list from CreateDefaultGlobalOptionList is
			// supplied here.
			seq.SetOption(null);



			FHGetSetValues mySequence11 = DefaultCommandFactory.DefaultFromFactory("FHGetSetValues") as FHGetSetValues;
			GetSetValues values = hei.GetGetSetValueDescriptor().GetSetValues();
			GetSetValue gsv;
			if ((gsv = GetAndPrepare<Mode>(values, "Mode", Mode.Potentiostatic)) != null)
			{
				mySequence11.GetSetValues.Add(gsv);
			}
			if ((gsv = GetAndPrepare<Bandwidth>(values, "Bandwidth", Bandwidth.High_Stability)) != null)
			{
				mySequence11.GetSetValues.Add(gsv);
			}
			if ((gsv = GetAndPrepare<CurrentRange>(values, "CurrentRange", CurrentRange.CR10_1mA)) != null)
			{
				mySequence11.GetSetValues.Add(gsv);
			}

			seq.Commands.Add(mySequence11);


			
			IExecCommand mySequence13 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence13.CommandParameters13["Setpoint value"].Value = 0.00;

			seq.Commands.Add(mySequence13);


			
			IExecCommand mySequence15 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			mySequence15.CommandParameters13["OnOff"].Value = OnOff.On;

			seq.Commands.Add(mySequence15);




			// Unlike ChronoAmperometry, the first child of each level is left untouched here,
			// because all children are replaced after the global calls below.
			const int levelcount = 3;
			IExecCommand[] cards = new IExecCommand[levelcount];
			for (int i = 0; i < levelcount; i++)
			{
				cards[i] = DefaultCommandFactory.DefaultFromFactory("FHLevel") as IExecCommand;
				cards[i].CommandParameters13["Duration"].Value = 5;
				cards[i].CommandParameters13["Interval time in µs"].Value = 0.01;
				
			}
			


			seq.Commands.Add(cards[0]);

			
			IExecCommand mySequence17 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence17.CommandParameters13["Setpoint value"].Value = 0.50;
			
			seq.Commands.Add(mySequence17);

			seq.Commands.Add(cards[1]);


			
			IExecCommand mySequence19 = DefaultCommandFactory.DefaultFromFactory("FHSetSetpointPotential") as IExecCommand;
			mySequence19.CommandParameters13["Setpoint value"].Value = -0.50;
			
			seq.Commands.Add(mySequence19);

			seq.Commands.Add(cards[2]);


			
			IExecCommand mySequence21 = DefaultCommandFactory.DefaultFromFactory("FHSwitchCell") as IExecCommand;
			mySequence21.CommandParameters13["OnOff"].Value = OnOff.Off;
			
			seq.Commands.Add(mySequence21);



			ApplyGlobalSampler(seq, samCommands);
			ApplyGlobalOptions(seq, optCommands);

			// Runs after ApplyGlobalSampler and ApplyGlobalOptions. Each level ends up with
			// exactly one child: a fresh "PlotsQvst" SignalSetCommand with RealtimePlot 1, whose
			// parameters are auto-linked to its parent level. Any children the factory created are
			// removed first.
			for (int i = 0; i < levelcount; i++) {
				cards[i].Commands.Clear();

				SignalSetCommand plotqvst = DefaultCommandFactory.DefaultFromFactory("PlotsQvst") as SignalSetCommand;
				plotqvst.RealtimePlot = 1;
				CommandHelper.AutoLinkParameters(plotqvst, cards[i]);

				cards[i].Commands.Add(plotqvst);
			}


			return seq;
		}

		#endregion

	}
}
