/*
 * Builds a scrollable editor panel for a module's external signals: one control per output, then
 * one per input, each filled from its properties object. Two dictionaries link every control back
 * to the properties it edits, so a change handler can find its target from the sender alone. When
 * a control reports a change, the handler compares all of the control's fields with the stored
 * values. If any differ, it writes all of them back, flags them as overridden and marks the mapper
 * dirty.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class ExternalPropertyMapper : PropertyMapper
    {
        /// <summary>
        /// Keyed by control instance. Every call to GetEditor on this mapper adds entries for the
        /// new controls it creates, and nothing removes them.
        /// </summary>
        private readonly Dictionary<ExternalOutputPropertiesControl, OutputProperties> _outputmap;
        private readonly Dictionary<ExternalInputPropertiesControl, InputProperties> _inputmap;

        public ExternalPropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
            _outputmap = new Dictionary<ExternalOutputPropertiesControl, OutputProperties>();
            _inputmap = new Dictionary<ExternalInputPropertiesControl, InputProperties>();
        }

        /// <summary>
        /// Each call creates a new panel and new controls, so no key is ever added twice even when
        /// the editor is rebuilt.
        /// </summary>
        public override Control GetEditor()
        {
            Panel properties = new Panel();
            properties.AutoScroll = true;

            // The outputs are copied into a List so ForEach can walk them.
            new List<OutputProperties>(RenteriaModuleProperties.OutputProperties).ForEach(properties1 =>
                {
                    ExternalOutputPropertiesControl control = new ExternalOutputPropertiesControl();
                    control.Title = properties1.ToString();
                    control.SignalName = properties1.Name.StringValue;
                    control.Unit = properties1.Unit;
                    control.Multiplier = properties1.Multiplier.DblValue;
                    control.Offset = properties1.Offset.DblValue;
                    control.Function = properties1.Function.IntValue;
                    // This entry is what lets the handler below reach the OutputProperties from
                    // the sender.
                    _outputmap.Add(control, properties1);
                    control.ExternalPropertiesChanged += (sender2, e) =>
                        {
                            if (sender2 is ExternalOutputPropertiesControl)
                            {
                                ExternalOutputPropertiesControl _control = sender2 as
                                                                          ExternalOutputPropertiesControl;
                                if (_control != null && _outputmap.ContainsKey(_control))
                                {
                                    // The write happens only when at least one of the five fields
                                    // differs, using exact equality on the doubles. A change event
                                    // carrying identical values therefore leaves the properties
                                    // and the dirty state untouched.
                                    if (
                                        !(_outputmap[_control].Offset.DblValue == _control.Offset &&
                                          _outputmap[_control].Multiplier.DblValue == _control.Multiplier &&
                                          _outputmap[_control].Unit == _control.Unit &&
                                          _outputmap[_control].Name.StringValue == _control.SignalName &&
                                          _outputmap[_control].Function.IntValue == _control.Function))
                                    {
                                        // All five fields are copied together and flagged
                                        // overridden, even the unchanged ones. For example,
                                        // editing only the offset from 0 to 0.5 still marks
                                        // multiplier, name and function as overridden.
                                        _outputmap[_control].Offset.DblValue = _control.Offset;
                                        _outputmap[_control].Offset.Override = true;
                                        _outputmap[_control].Multiplier.DblValue = _control.Multiplier;
                                        _outputmap[_control].Multiplier.Override = true;
                                        // Unit is copied as a plain value and gets no override
                                        // flag.
                                        _outputmap[_control].Unit = _control.Unit;
                                        _outputmap[_control].Name.StringValue = _control.SignalName;
                                        _outputmap[_control].Name.Override = true;
                                        // Function is compared and written here, and the control
                                        // is seeded from the stored value.
                                        _outputmap[_control].Function.IntValue = _control.Function;
                                        _outputmap[_control].Function.Override = true;
                                        SetDirty();
                                    }
                                }
                            }
                        };

                    // Add puts the control last in the collection, and BringToFront moves it to
                    // the front of the z-order. Docking is laid out starting from the back of the
                    // z-order, so each new top-docked control lands below the earlier ones and the
                    // panel lists signals in creation order. Without BringToFront the order would
                    // be reversed.
                    properties.Controls.Add(control);
                    control.Dock = DockStyle.Top;
                    control.BringToFront();
                });

            // Inputs are added after all outputs, so the same docking pattern places them below
            // every output control.
            new List<InputProperties>(RenteriaModuleProperties.InputProperties).ForEach(properties1 =>
                {
                    ExternalInputPropertiesControl control = new ExternalInputPropertiesControl();
                    control.Title = properties1.ToString();
                    control.SignalName = properties1.Name.StringValue;
                    control.Unit = properties1.Unit;
                    control.Multiplier = properties1.Multiplier.DblValue;
                    control.Offset = properties1.Offset.DblValue;
                    // Inputs also carry a limits flag, upper and lower limits and a property type,
                    // which the handler below compares and writes back.
                    control.UseLimits = properties1.UseLimits.BoolValue;
                    control.UpperLimit = properties1.UpperLimit.DblValue;
                    control.LowerLimit = properties1.LowerLimit.DblValue;
                    control.PropertyType = properties1.PropertyType.IntValue;
                    _inputmap.Add(control, properties1);
                    control.ExternalPropertiesChanged += (sender3, e) =>
                        {
                            if (sender3 is ExternalInputPropertiesControl)
                            {
                                ExternalInputPropertiesControl _control = sender3 as
                                                                          ExternalInputPropertiesControl;
                                if (_control != null && _inputmap.ContainsKey(_control))
                                {
                                    // Same rule as for outputs, applied across eight fields,
                                    // including the limits and the property type.
                                    if (
                                        !(_inputmap[_control].Offset.DblValue == _control.Offset &&
                                          _inputmap[_control].Multiplier.DblValue == _control.Multiplier &&
                                          _inputmap[_control].Unit == _control.Unit &&
                                          _inputmap[_control].Name.StringValue == _control.SignalName &&
                                          _inputmap[_control].UpperLimit.DblValue == _control.UpperLimit &&
                                          _inputmap[_control].LowerLimit.DblValue == _control.LowerLimit &&
                                          _inputmap[_control].UseLimits.BoolValue == _control.UseLimits &&
                                          _inputmap[_control].PropertyType.IntValue == _control.PropertyType))
                                    {
                                        // Every field is written as a block and flagged
                                        // overridden, except Unit, which again is copied without a
                                        // flag.
                                        _inputmap[_control].Offset.DblValue = _control.Offset;
                                        _inputmap[_control].Offset.Override = true;
                                        _inputmap[_control].Multiplier.DblValue = _control.Multiplier;
                                        _inputmap[_control].Multiplier.Override = true;
                                        _inputmap[_control].Unit = _control.Unit;
                                        _inputmap[_control].Name.StringValue = _control.SignalName;
                                        _inputmap[_control].Name.Override = true;
                                        _inputmap[_control].UpperLimit.DblValue = _control.UpperLimit;
                                        _inputmap[_control].UpperLimit.Override = true;
                                        _inputmap[_control].LowerLimit.DblValue = _control.LowerLimit;
                                        _inputmap[_control].LowerLimit.Override = true;
                                        _inputmap[_control].UseLimits.BoolValue = _control.UseLimits;
                                        _inputmap[_control].UseLimits.Override = true;
                                        _inputmap[_control].PropertyType.IntValue = _control.PropertyType;
                                        _inputmap[_control].PropertyType.Override = true;
                                        SetDirty();
                                    }
                                }
                            }
                        };

                    properties.Controls.Add(control);
                    control.Dock = DockStyle.Top;
                    control.BringToFront();
                });

            // The caller receives the panel, while the controls' handlers stay tied to this
            // mapper's dictionaries and module properties.
            return properties;
        }

    }
}
