/*
 * Measures an open-circuit potential level and, when the command stops, aborts or finishes its
 * embedded part, derives the OCP from the recorded CalcTime and EI_0.CalcPotential lists. The
 * result is stored once in the OcpValue parameter and, unless NaN, written to the instrument's
 * electrochemical interface; Reset allows it to be derived again. The handler also keeps a dE/dt
 * cutoff option, built on a named derivative property of the sampler, in step with dEdtLimit and
 * AcceptOndEdtLimit. After deserialization the two double parameters are rebuilt as parameter
 * objects holding their current values, keeping any link to another command's parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{


    [Serializable]
    public class FHLevelOcp : FHLevel
    {
        /// <summary>
        /// Names used both as parameter keys in CommandParameters13 and as their display text.
        /// </summary>
        public const string OcpValueParameter = "OcpValue";
        public const string TimeToAverageParameter = "TimeToAverage";

        public FHLevelOcp()
        {
            ViewDataID = "FHLevelOcp";
            LocalizedText = Name = "FHLevelOcp";

            // OcpValue is an output result that defaults to 0.0 V; TimeToAverage is an input that
            // defaults to 5 s.
            CommandParameters13.Add(new CommandParameter(OcpValueParameter, OcpValueParameter, new ParameterObject(0.0), IParameterDirection.Out, "V", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(TimeToAverageParameter, TimeToAverageParameter, new ParameterObject(5.0), IParameterDirection.In, "s"));
    
            CommandParameters13.SetParent(this);
        }

        public bool IsOcpSet { get { return _ocpSet; } }
        public double OcpValue { 
            get { return  CommandParameters13[OcpValueParameter].ValueAsDouble; }
            // Write-once: only the first assignment after construction or Reset is stored, and
            // later assignments are ignored silently.
            set { if (!_ocpSet) { CommandParameters13[OcpValueParameter].Value = value; _ocpSet = true; } }
        }
        public double TimeToAverage
        {
            get { return CommandParameters13[TimeToAverageParameter].ValueAsDouble; }
            set { CommandParameters13[TimeToAverageParameter].Value = value; }
        }
        public double dEdtLimit
        {
            get { return _dEdtLimit; }
            set
            {
                // The cutoff options are updated only when the limit really changes.
                if (_dEdtLimit != value)
                {
                    _dEdtLimit = value;
                    OndEdtChanged();
                }
            }
        }
        public bool UseAverageOcp
        {
            get { return _useAverageOcp; }
            set { _useAverageOcp = value; }
        }
        public bool AcceptOndEdtLimit
        {
            get { return _acceptOndEdtLimit; }
            set
            {
                if (_acceptOndEdtLimit != value)
                {
                    _acceptOndEdtLimit = value;
                    OnAcceptOndEdtLimitChanged();
                }
            }
        }

        private void OnAcceptOndEdtLimitChanged()
        {
            // Re-creating the options reuses the derivative property name stored by the last
            // successful CreateCutoffOptions call. If no such call has happened, the name is null
            // and CreateCutoffOptions throws "Derivative property was not found."
            if (_acceptOndEdtLimit)
                CreateCutoffOptions(_derivativeCalcProperty);
            else
                RemoveCutoffOptions();
        }
        private void OndEdtChanged()
        {
            // Updates the cutoff option built by CreateCutoffOptions and its nested stop option;
            // when no cutoff option is present, for example after AcceptOndEdtLimit was set to
            // false, nothing is updated and the stored limit is used when the options are created.
            HOptionCutoffOnCalculatedProperty cutoff = Options.OnAction.OfType<HOptionCutoffOnCalculatedProperty>().FirstOrDefault();
            if (cutoff == null)
                return;

            // First() relies on the nested stop option that CreateCutoffOptions always adds under
            // the cutoff. The stop limit is the negated limit, for example 0.000001 and -0.000001.
            HOptionCutoffOnCalculatedProperty stop = cutoff.OnAction.OfType<HOptionCutoffOnCalculatedProperty>().First();
            cutoff.LimitValue = dEdtLimit;
            stop.LimitValue = -dEdtLimit;
        }

        public void CreateCutoffOptions(string derivativeProperty)
        {
            // The derivative property can only be found among the sampler's calculated properties,
            // so a sampler must be set beforehand.
            if (Sampler == null)
                throw new Exception("Sampler should have been set.");
            // Find properties so it can be used in our option
            var property = (from d in Sampler.CollectCalcProperties().OfType<HCalcDerivativeProperty>() 
                            where d.Name == derivativeProperty select d).FirstOrDefault();
            if (property == null)
                throw new Exception("Derivative property was not found.");
            // The name is stored only after the lookup succeeds, so a failed call keeps the
            // previous name.
            _derivativeCalcProperty = derivativeProperty;
            // So combine option CutOff, Kelvin, Stop to this property 
            HOptionList optionlist = new HOptionList();
            HOptionCutoffOnCalculatedProperty cutoff = new HOptionCutoffOnCalculatedProperty();
            cutoff.CalculatedProperty = property;
            // With the default limit of 0.000001, the cutoff reacts to the derivative falling
            // below 0.000001 and does nothing itself. Its nested stop reacts to the derivative
            // rising above -0.000001 and stops the handler. Each of them needs 5 detections.
            cutoff.ActionWhen = ActionConfiguration.ValueSmallerThenCheckValue;
            cutoff.LimitValue = dEdtLimit;
            cutoff.ReqdNrOfDetections = 5;
            cutoff.ActionToTake = new HOptionFunctionHandler {ActionToTake = HOptionFunctionHandler.FunctionHandlerAction.Nothing };

            HOptionCutoffOnCalculatedProperty stop = new HOptionCutoffOnCalculatedProperty();
            stop.CalculatedProperty = property;
            stop.ActionWhen = ActionConfiguration.ValueGreaterThenCheckValue;
            stop.LimitValue = -dEdtLimit;
            stop.ReqdNrOfDetections = 5;
            stop.ActionToTake = new HOptionFunctionHandler {ActionToTake = HOptionFunctionHandler.FunctionHandlerAction.Stop};

            cutoff.OnAction.Add(stop);
            optionlist.OnAction.Add(cutoff);
            SetOption(optionlist);
        }

        private void RemoveCutoffOptions()
        {
            // First() throws InvalidOperationException when Options holds no cutoff option; when
            // it holds several, only the first is removed.
            HOptionCutoffOnCalculatedProperty cutoff = (from HOption o in Options.OnAction
                                                        where o is HOptionCutoffOnCalculatedProperty
                                                        select o as HOptionCutoffOnCalculatedProperty).First();

            Options.OnAction.Remove(cutoff);
        }

        public override void Reset()
        {
            base.Reset();
            // Clearing the flag reopens OcpValue, so the next stop computes and stores a new OCP.
            _ocpSet = false;
        }

        // When this handler is stopped, the ocp is determined if not ocp was set
		protected override void OnCommandStateChange(CommandStateEventArgs e)
		{
			base.OnCommandStateChange(e);

			CommandState s = CommandState;
			// Runs only until an OCP has been stored. Assigning OcpValue sets _ocpSet, so later
			// state changes skip this block even when the stored value is NaN; in that case the
			// instrument is not updated.
			if( !_ocpSet )
                if (s == CommandState.EmbeddedDone || s == CommandState.Aborted || s == CommandState.Stopped)
                {
                    OcpValue = CalcOcp();
                    if( !Double.IsNaN( OcpValue ))
                        TheRenteria.FindInstance(Sampler.HTimeProperty).GetInstrument().ElectrochemicalInterface.OpenCircuitPotential = OcpValue;
                }
		}

        private double CalcOcp()
        {
            double ocp = double.NaN;

            IList potential = CommandParameters13["EI_0.CalcPotential"].Value as IList;
            IList timeList = CommandParameters13["CalcTime"].Value as IList;
            // NaN is returned when either list is missing or empty, or when the two lists differ
            // in length.
            if (potential == null || timeList == null || potential.Count <= 0 || potential.Count != timeList.Count)
                return ocp;
            
            // The trapezoidal time-weighted mean is taken backwards from the last sample until the
            // accumulated time reaches TimeToAverage. For example, with times 0, 2, 4 and 6 s,
            // potentials 0.10, 0.12, 0.14 and 0.16 V, and a period of 5 s, the sum is 0.30, then
            // 0.56, then 0.78 over t = 6. The result is 0.13 V, and the last interval may
            // overshoot the period.
            if (UseAverageOcp && timeList.Count > 1)
            {
                List<double> pot = (from item in potential.OfType<object>() select (double)Convert.ChangeType(item, typeof(double))).ToList();
                List<double> tim = (from item in timeList.OfType<object>() select (double)Convert.ChangeType(item, typeof(double))).ToList();

                // take average from the end
                double t = 0.0;
                double sum = 0.0;
                for (int i = tim.Count - 1; i >= 1; --i)
                {
                    double deltaT = tim[i] - tim[i - 1];
                    // average value
                    t += deltaT;
                    sum += 0.5 * (pot[i] + pot[i - 1]) * deltaT;
                    // determine average until we meet average period
                    if (t >= TimeToAverage)
                        break;
                }
                // t stays at 0 when all sample times are equal. In that case the whole run is
                // aborted and NaN is returned.
                if (t > 0.0)
                    ocp = sum / t;
                else
                    AbortTotal();
            }
            else
                ocp = (double)potential[potential.Count - 1];
            
            return ocp;
        }

        // For some reason the serializer does not take the value in parameter OcpValue, it gives values 0.0
        // When letting the parameter do the serialization it should be automatically take the right value.
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ReplaceParameter(OcpValueParameter);
            ReplaceParameter(TimeToAverageParameter);
        }

        private void ReplaceParameter(string parameterName)
        {
            ICommandParameter cp = CommandParameters13[parameterName];
            // Only HDoubleParameter-backed parameters are replaced. The value is read first; any
            // other command parameter that references the same parameter is unlinked, the
            // parameter is swapped for a ParameterObject holding that value, and the link is then
            // restored.
            if (cp.Parameter is HDoubleParameter)
            {
                ICommandParameter parameterThatIsUsedElsewhere = (from p in CommandModel.FindAllReferencingCommandParameters(this, cp.Parameter)
                                                                  where !ReferenceEquals(p, cp)
                                                                  select p).FirstOrDefault();
                object o = CommandParameters13[parameterName].Value;
                if (parameterThatIsUsedElsewhere != null)
                    cp.UnLink();
                cp.Parameter = new ParameterObject(o);
                if (parameterThatIsUsedElsewhere != null) // Reset the link
                    cp.LinkTo(parameterThatIsUsedElsewhere);
            }
        }

        // Implementation of Sequencer.ISimulator
        public override SimulatorBase GetSimulator()
        {
            return new LanvaVan.Renteria.Simulation.SimFHLevelOcp(this);
        }

        

        private bool _ocpSet;
        /// <summary>
        /// By default the OCP is averaged and the dE/dt cutoff is accepted, with a limit of
        /// 0.000001. The derivative property name stays null until CreateCutoffOptions succeeds.
        /// </summary>
        private bool _useAverageOcp = true;
        private bool _acceptOndEdtLimit = true;
        private double _dEdtLimit = 0.000001;
        private string _derivativeCalcProperty;
    }

}    // namespace LanvaVan.Autolab.FunctionHandlers
