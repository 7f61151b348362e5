/*
 * Adapts an HOptionCutoffOnCalculatedProperty for property-grid editing. Every property reads or
 * writes the wrapped option, and CutoffOption creates that option on first access if none was
 * supplied. The "only once" mode is represented by an HOptionCounter inserted between the cut-off
 * and its real action, so ActionToTake and OnlyOnce unwrap or rewrap that counter. CutoffSignal
 * wraps a calculated property for selection lists, and the two nested converters supply display
 * names for enum values.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;


using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.FIA;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;
using static LanvaVan.Renteria.Signals;
using System.Runtime.Serialization.Formatters.Soap;
using System.Linq;
using LanvaVan.Renteria;


namespace LanvaVan.Renteria.Options
{
    public class CutOffData
    {
        /// <summary>
        /// Null until the constructor supplies it or CutoffOption creates it lazily.
        /// </summary>
        private HOptionCutoffOnCalculatedProperty _cutOffOption;

        public CutOffData()
        {

        }

        public CutOffData(HOptionCutoffOnCalculatedProperty co)
            : this()
        {
            CutoffOption = co;
        }

        public CutoffSignal Signal
        {
            // Returns a new wrapper on each read, and throws ArgumentNullException if the option
            // has no calculated property.
            get { return new CutoffSignal(CutoffOption.CalculatedProperty); }
            set { CutoffOption.CalculatedProperty = value.Property; }
        }


        public HOption ActionToTake
        {
            get
            {
                // In once mode the real action is the counter's first child, not the counter
                // itself.
                if (OnlyOnce)
                    return CutoffOption.ActionToTake.OnAction[0];

                return CutoffOption.ActionToTake;
            }
            set
            {
                // Keeps the counter and replaces its children with the single new action, so once
                // mode survives the assignment.
                if (OnlyOnce)
                {
                    CutoffOption.ActionToTake.OnAction.Clear();
                    CutoffOption.ActionToTake.OnAction.Add(value);
                }
                else
                    CutoffOption.ActionToTake = value;
            }
        }

        public bool OnlyOnce
        {
            // Once mode exists exactly when the action is a counter; no separate flag is stored.
            get { return CutoffOption.ActionToTake is HOptionCounter; }
            set
            {
                // Setting the current value does nothing, so the action is never wrapped twice.
                if (OnlyOnce == value)
                    return;

                if (value)
                {
                    // The counter is set to compare for equality with check value 1 and not to
                    // reset on action, and it takes the current action as its only child.
                    var counter = new HOptionCounter();
                    counter.ActionWhen = ActionConfiguration.ValueEqualsCheckValue;
                    counter.CheckValue = 1;
                    counter.ResetOnAction = false;
                    counter.OnAction.Add(CutoffOption.ActionToTake);
                    CutoffOption.ActionToTake = counter;
                }
                else
                    CutoffOption.ActionToTake = CutoffOption.ActionToTake.OnAction[0];
            }
        }

        [DisplayName("Additional cutoffs")]
        [Editor(typeof(CutoffTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(HOptionCollectionCutoffTypeConverter))]
        public HOptionCollection And
        {
            // Returns the live collection, so edits in the grid change the cut-off directly.
            get { return CutoffOption.OnAction; }
        }

        [DisplayName("Action when")]
        [TypeConverter(typeof(ActionConfigurationTypeConverter))]
        public ActionConfiguration Check
        {
            get { return CutoffOption.ActionWhen; }
            set
            {
                // Always is not kept; it is stored as greater-than, so the cut-off still compares
                // against Value.
                if (value == ActionConfiguration.Always)
                    value = ActionConfiguration.ValueGreaterThenCheckValue;

                CutoffOption.ActionWhen = value;
            }
        }

        public double Value
        {
            get { return CutoffOption.LimitValue; }
            set
            {
                CutoffOption.LimitValue = value;
            }
        }

        [DisplayName("Linkable as")]
        public string LinkableAs
        {
            get { return CutoffOption.LinkableAs; }
            set { CutoffOption.LinkableAs = value; }
        }

        [DisplayName("Nr. of detections")]
        public int NrOfDetections
        {
            get { return CutoffOption.ReqdNrOfDetections; }
            set { CutoffOption.ReqdNrOfDetections = value; }
        }

        [Browsable(false)]
        public HOptionCutoffOnCalculatedProperty CutoffOption
        {
            get
            {
                // Because of lazy creation, a default-constructed CutOffData edits a fresh option.
                if (_cutOffOption == null)
                    _cutOffOption = new HOptionCutoffOnCalculatedProperty();
                return _cutOffOption;
            }
            private set { _cutOffOption = value; }
        }

        public override string ToString()
        {
            return Properties.Resource.Option_CutOff;
        }


        public class CutoffSignal
        {
            public CutoffSignal(HCalcProperty property)
            {
                if (property == null)
                    throw new System.ArgumentNullException();

                Property = property;
            }

            public HCalcProperty Property { get; private set; }

            public override string ToString()
            {
                return ResourceText.GetDisplayName(Property);
            }

            public override bool Equals(object obj)
            {
                var signal = obj as CutoffSignal;
                // Equality and the hash code both follow the wrapped property, so wrappers of the
                // same property match.
                return signal != null && signal.Property.Equals(Property);
            }

            public override int GetHashCode()
            {
                return Property.GetHashCode();
            }

            public static IEnumerable<CutoffSignal> GetInstrumentSignals()
            {
                // Names in the excluded visible list, plus Time, are filtered out of the
                // instrument's calculated properties.
                var exclusions = Signals.ExcludedVisibleList();
                exclusions.Add("Time");

                var properties = new List<HCalcProperty>();

                foreach (HCalcProperty cp in TheRenteria.DefaultInstance.GetInstrument().Signals.CalcProperties) {
                    if (!exclusions.Contains(cp.Name))
                        properties.Add(cp);
                }

                properties.Sort(new HPropertyComparer<HCalcProperty>());
                // Select is lazy, so a new set of wrappers is created each time the result is
                // enumerated.
                return properties.Select(property => new CutoffSignal(property));
            }
        }

        public class CutOffActionTypeConverter : LanvaVan.Utils.EnumTypeConverter<HOptionFunctionHandler.FunctionHandlerAction>
        {
            protected override Dictionary<string, HOptionFunctionHandler.FunctionHandlerAction> GetDictionary()
            {
                // Entries are added to the base dictionary. Dictionary.Add throws if the base
                // already holds one of these keys.
                var dict = base.GetDictionary();

                dict.Add("Nothing", HOptionFunctionHandler.FunctionHandlerAction.Nothing);
                dict.Add("Stop command", HOptionFunctionHandler.FunctionHandlerAction.Stop);
                dict.Add("Stop measurement", HOptionFunctionHandler.FunctionHandlerAction.Abort);
                dict.Add("Stop complete procedure", HOptionFunctionHandler.FunctionHandlerAction.TotalAbort);

                return dict;
            }
        }

        public class ActionConfigurationTypeConverter : LanvaVan.Utils.EnumTypeConverter<ActionConfiguration>
        {
            protected override Dictionary<string, ActionConfiguration> GetDictionary()
            {
                var dict = base.GetDictionary();

                // Shows the two comparisons as > and <.
                dict.Add(">", ActionConfiguration.ValueGreaterThenCheckValue);
                dict.Add("<", ActionConfiguration.ValueSmallerThenCheckValue);

                return dict;
            }
        }



    }

}
