/*
 * A WinForms dialog for picking a source and a gain for two ADC channels with radio buttons, which
 * pushes every change into two GainChannelSelector objects taken from a HighSpeedAdcSettings.
 * Setting HighSpeedAdcSettings shows it in the property grid and loads both selectors, whose
 * setters copy the stored source and gain onto the buttons and disable the gains that are not
 * allowed. Each CheckedChanged handler writes the button state back to its selector, calls
 * CalculateDriverSettings and refreshes the grid. The handlers dereference the selectors, so a
 * settings object must be assigned before the user changes any button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanvaVan.Renteria
{
    public partial class HighSpeedAdcSettingsEditor : Form
    {
        /// <summary>
        /// Maps each gain button of a channel to the gain it stands for; the keys are also the set
        /// of buttons that EnableGains switches and that the gain getters search.
        /// </summary>
        private Dictionary<RadioButton, GainChannelSelector.GainSelectUser> _radioGainsChannel1;
        private Dictionary<RadioButton, GainChannelSelector.GainSelectUser> _radioGainsChannel2;

        private HighSpeedAdcSettings _highSpeedAdcSettings;
        /// <summary>
        /// The selectors arrive through the public properties, and the handlers drive their
        /// UserChannel, UserGain, AllowableGains and CalculateDriverSettings members.
        /// </summary>
        private GainChannelSelector<GainChannelSelector.Channel2SelectUser> _gainChannel2Selector;
        private GainChannelSelector<GainChannelSelector.Channel1SelectUser> _gainChannel1Selector;

        public HighSpeedAdcSettingsEditor()
        {
            InitializeComponent();

            // The gain handlers are attached after InitializeComponent has set the default checked
            // buttons, so building the form does not run them while no selector exists.
            _radioGainsChannel1 = new Dictionary<RadioButton, GainChannelSelector.GainSelectUser>();
            _radioGainsChannel1.Add(radioButtonChannel1Gain1, GainChannelSelector.GainSelectUser.Gain1);
            _radioGainsChannel1.Add(radioButtonChannel1Gain25, GainChannelSelector.GainSelectUser.Gain25);
            _radioGainsChannel1.Add(radioButtonChannel1Gain5, GainChannelSelector.GainSelectUser.Gain5);
            _radioGainsChannel1.Add(radioButtonChannel1Gain10, GainChannelSelector.GainSelectUser.Gain10);
            _radioGainsChannel1.Add(radioButtonChannel1Gain20, GainChannelSelector.GainSelectUser.Gain20);
            _radioGainsChannel1.Add(radioButtonChannel1Gain100, GainChannelSelector.GainSelectUser.Gain100);
            foreach (RadioButton rb in _radioGainsChannel1.Keys)
            {
                rb.CheckedChanged += radioButtonChannel1Gain_CheckedChanged;
            }

            _radioGainsChannel2 = new Dictionary<RadioButton, GainChannelSelector.GainSelectUser>();
            _radioGainsChannel2.Add(radioButtonChannel2Gain1, GainChannelSelector.GainSelectUser.Gain1);
            _radioGainsChannel2.Add(radioButtonChannel2Gain25, GainChannelSelector.GainSelectUser.Gain25);
            _radioGainsChannel2.Add(radioButtonChannel2Gain5, GainChannelSelector.GainSelectUser.Gain5);
            _radioGainsChannel2.Add(radioButtonChannel2Gain10, GainChannelSelector.GainSelectUser.Gain10);
            _radioGainsChannel2.Add(radioButtonChannel2Gain20, GainChannelSelector.GainSelectUser.Gain20);
            _radioGainsChannel2.Add(radioButtonChannel2Gain100, GainChannelSelector.GainSelectUser.Gain100);
            foreach (RadioButton rb in _radioGainsChannel2.Keys)
            {
                rb.CheckedChanged += radioButtonChannel2Gain_CheckedChanged;
            }
        }
        public HighSpeedAdcSettings HighSpeedAdcSettings
        {
            get
            {
                return _highSpeedAdcSettings;
            }
            set
            {
                _highSpeedAdcSettings = value;

                // The grid is updated even for null, which clears it, but the selectors are
                // replaced only for a non-null value, so a null leaves the previous selectors and
                // buttons in place.
                propertyGrid1.SelectedObject = _highSpeedAdcSettings;

                if (_highSpeedAdcSettings == null)
                    return;

                // Channel 1 is loaded before channel 2, and each selector setter moves that
                // channel's buttons and so runs its handlers against the newly assigned selector.
                GainChannel1Selector = _highSpeedAdcSettings.GetGainChannel1Selector();
                GainChannel2Selector = _highSpeedAdcSettings.GetGainChannel2Selector();
            }
        }

        public GainChannelSelector<GainChannelSelector.Channel2SelectUser> GainChannel2Selector
        {
            get
            {
                return _gainChannel2Selector;
            }
            set
            {
                // The field is set before the radio buttons change because their CheckedChanged
                // handlers read GainChannel2Selector. The gain is read first because those
                // handlers overwrite it while the source changes.
                GainChannelSelector.GainSelectUser gain2 = value.UserGain;
                _gainChannel2Selector = value;
                UserChannelSelect2 = _gainChannel2Selector.UserChannel;
                // If the saved gain is not allowed for the restored source, its button is disabled
                // and stays unchecked.
                UserGainChannel2 = gain2;
            }
        }

        private GainChannelSelector.Channel2SelectUser UserChannelSelect2
        {
            get
            {
                return (radioButtonChannel2Intern.Checked) ?
                    GainChannelSelector.Channel2SelectUser.Internal :
                    GainChannelSelector.Channel2SelectUser.External;
            }
            set
            {
                // Checking a button that is already checked raises no CheckedChanged, which ends
                // the re-entry when radioButtonChannel2Selection_CheckedChanged sets this property
                // to the current state.
                if (value == GainChannelSelector.Channel2SelectUser.Internal)
                    radioButtonChannel2Intern.Checked = true;
                else
                    radioButtonChannel2Extern.Checked = true;

                // Enabling follows the selector's AllowableGains. Any button this unchecks raises
                // radioButtonChannel2Gain_CheckedChanged, which writes the gain checked at that
                // moment, possibly none, to the selector.
                EnableGains(GainChannel2Selector.AllowableGains(), _radioGainsChannel2);

            }
        }

        private GainChannelSelector.GainSelectUser UserGainChannel2
        {
            get
            {
                // Returns the gain of the checked button, or none when EnableGains has unchecked
                // the selected one and nothing else is checked yet.
                RadioButton d = FindSelectedRadioButton(_radioGainsChannel2);

                if (d != null)
                    return _radioGainsChannel2[d];

                return GainChannelSelector.GainSelectUser.none;
            }

            set
            {
                // A gain with no button, such as none, or a disabled button leaves the current
                // check unchanged.
                RadioButton d = FindRadioButton(_radioGainsChannel2, value);
                if (d != null && d.Enabled)
                    d.Checked = true;
            }
        }



        /// <summary>
        /// A change of selection raises this for the button being unchecked and for the one being
        /// checked, so it can run twice; each run copies the gain checked at that moment and
        /// recalculates.
        /// </summary>
        private void radioButtonChannel2Gain_CheckedChanged(object sender, EventArgs e)
        {
            GainChannel2Selector.UserGain = UserGainChannel2;
            GainChannel2Selector.CalculateDriverSettings();
            propertyGrid1.Refresh();
        }

        private void radioButtonChannel2Selection_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonChannel2Extern.Checked)
                UserChannelSelect2 = GainChannelSelector.Channel2SelectUser.External;
            else
                UserChannelSelect2 = GainChannelSelector.Channel2SelectUser.Internal;

            GainChannel2Selector.UserChannel = UserChannelSelect2;
            // If the selector's gain is not allowed for the new source, the selector gain is
            // cleared to 0 and the Gain1 button is checked, which through the gain handler stores
            // Gain1 in the selector if that button is enabled and was not already checked.
            if (!(GainChannel2Selector.AllowableGains().Contains(GainChannel2Selector.UserGain)))
            {
                GainChannel2Selector.UserGain = 0;
                UserGainChannel2 = GainChannelSelector.GainSelectUser.Gain1;
            }
            GainChannel2Selector.CalculateDriverSettings();
            propertyGrid1.Refresh();
        }


        public GainChannelSelector<GainChannelSelector.Channel1SelectUser> GainChannel1Selector
        {
            get
            {
                return _gainChannel1Selector;
            }
            set
            {
                // A null value throws NullReferenceException on this read; as with channel 2,
                // gain1 is reapplied only after UserChannelSelect1 has enabled the allowed
                // buttons.
                GainChannelSelector.GainSelectUser gain1 = value.UserGain;
                _gainChannel1Selector = value;
                UserChannelSelect1 = _gainChannel1Selector.UserChannel;
                UserGainChannel1 = gain1;
            }
        }

        private GainChannelSelector.Channel1SelectUser UserChannelSelect1
        {
            get
            {
                return (radioButtonChannel1Intern.Checked) ?
                    GainChannelSelector.Channel1SelectUser.Internal :
                    GainChannelSelector.Channel1SelectUser.External;
            }
            set
            {
                if (value == GainChannelSelector.Channel1SelectUser.Internal)
                    radioButtonChannel1Intern.Checked = true;
                else
                    radioButtonChannel1Extern.Checked = true;

                EnableGains(GainChannel1Selector.AllowableGains(), _radioGainsChannel1);
            }
        }


        private GainChannelSelector.GainSelectUser UserGainChannel1
        {
            get
            {
                RadioButton d = FindSelectedRadioButton(_radioGainsChannel1);

                if (d != null)
                    return _radioGainsChannel1[d];

                return GainChannelSelector.GainSelectUser.none;
            }

            set
            {
                RadioButton d = FindRadioButton(_radioGainsChannel1, value);
                if (d != null && d.Enabled)
                    d.Checked = true;
            }
        }

        private void radioButtonChannel1Selection_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonChannel1Extern.Checked)
                UserChannelSelect1 = GainChannelSelector.Channel1SelectUser.External;
            else
                UserChannelSelect1 = GainChannelSelector.Channel1SelectUser.Internal;

            GainChannel1Selector.UserChannel = UserChannelSelect1;
            // Example: if the selector holds a gain that AllowableGains no longer lists for the
            // new source, UserGain is set to 0 and Gain1 is checked, which leaves Gain1 as the
            // effective gain.
            if (!(GainChannel1Selector.AllowableGains().Contains(GainChannel1Selector.UserGain)))
            {
                GainChannel1Selector.UserGain = 0;
                UserGainChannel1 = GainChannelSelector.GainSelectUser.Gain1;
            }
            GainChannel1Selector.CalculateDriverSettings();
            propertyGrid1.Refresh();
        }


        private void radioButtonChannel1Gain_CheckedChanged(object sender, EventArgs e)
        {
            // Reading UserGainChannel1 returns none if this runs while no gain button is checked.
            GainChannel1Selector.UserGain = UserGainChannel1;
            GainChannel1Selector.CalculateDriverSettings();
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Enables each button whose gain is in allowableGains and unchecks every other button
        /// before disabling it, so no disabled gain stays selected. No replacement is checked, so
        /// afterwards the channel may have no checked gain.
        /// </summary>
        private void EnableGains(List<GainChannelSelector.GainSelectUser> allowableGains, Dictionary<RadioButton, GainChannelSelector.GainSelectUser> radioGainsChn)
        {
            foreach (RadioButton rb in radioGainsChn.Keys)
            {
                if (allowableGains.Contains(radioGainsChn[rb]))
                {
                    rb.Enabled = true;
                }
                else
                {
                    rb.Checked = false;
                    rb.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Works on a map to HighSpeedAdc.GainSelect rather than to the user gain enum. After
        /// enabling the allowed buttons and unchecking the rest, it checks the first enabled button
        /// in the dictionary's enumeration order if none is checked; if no button is enabled, none
        /// stays checked.
        /// </summary>
        private void SetupGains(List<HighSpeedAdc.GainSelect> allowableGains, Dictionary<RadioButton, HighSpeedAdc.GainSelect> radioGainsChn)
        {
            foreach (RadioButton rb in radioGainsChn.Keys)
            {
                HighSpeedAdc.GainSelect gs = radioGainsChn[rb];
                if (allowableGains.Contains(gs))
                {
                    rb.Enabled = true;
                }
                else
                {
                    rb.Checked = false;
                    rb.Enabled = false;
                }

            }
            if (FindSelectedGainSelect(radioGainsChn) == HighSpeedAdc.GainSelect.none)
            {
                // No button selected
                foreach (RadioButton rb in radioGainsChn.Keys)
                {
                    if (rb.Enabled)
                    {
                        rb.Checked = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the map; for a gain that no button carries it returns null, which the
        /// UserGain setters treat as no change.
        /// </summary>
        private RadioButton FindRadioButton(Dictionary<RadioButton, GainChannelSelector.GainSelectUser> l, GainChannelSelector.GainSelectUser gainSelect)
        {
            foreach (RadioButton rb in l.Keys)
            {
                if (l[rb] == gainSelect)
                {
                    return rb;
                }
            }
            return null;
        }

        private RadioButton FindSelectedRadioButton(Dictionary<RadioButton, GainChannelSelector.GainSelectUser> l)
        {
            foreach (RadioButton rb in l.Keys)
            {
                if (rb.Checked)
                {
                    return rb;
                }
            }
            return null;
        }


        private RadioButton FindRadioButton(Dictionary<RadioButton, HighSpeedAdc.GainSelect> l, HighSpeedAdc.GainSelect gainSelect)
        {
            foreach (RadioButton rb in l.Keys)
            {
                if (l[rb] == gainSelect)
                {
                    return rb;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the gain of the first checked button found, or GainSelect.none when nothing is
        /// checked, which SetupGains uses to decide whether to pick a default.
        /// </summary>
        private HighSpeedAdc.GainSelect FindSelectedGainSelect(Dictionary<RadioButton, HighSpeedAdc.GainSelect> l)
        {
            foreach (RadioButton rb in l.Keys)
            {
                if (rb.Checked)
                {
                    return l[rb];
                }
            }
            return HighSpeedAdc.GainSelect.none;
        }
        /// <summary>
        /// Disabling the group box also disables the controls inside it, so the channel's buttons
        /// cannot be changed while this is false.
        /// </summary>
        public bool Channel1Enable
        {
            get
            {
                return groupBoxChannel1.Enabled;
            }
            set
            {
                groupBoxChannel1.Enabled = value;
            }
        }

        public bool Channel2Enable
        {
            get
            {
                return groupBoxChannel2.Enabled;
            }
            set
            {
                groupBoxChannel2.Enabled = value;
            }
        }

        /// <summary>
        /// Base for the per-ADC converters. Each subclass maps an int channel selection to the
        /// generic source enums, reports the allowed gains per source and builds the
        /// ChannelAndGainStructure for a source and a gain, and may throw ArgumentException for
        /// combinations it rejects.
        /// </summary>
        public abstract class HighSpeedGainChannelConverter
        {
            public HighSpeedGainChannelConverter()
            {
                // Both type converters are created once per converter instance, and subclasses use
                // them to turn int selections into their ADC's channel enums.
                HighspeedChannel1TypeConverter = new HighspeedChannel1TypeConverter();
                HighspeedChannel2TypeConverter = new HighspeedChannel2TypeConverter();
            }

            public abstract HighSpeedAdc.Channel1Select ToChannel1Select(int channel1Selection);
            public abstract HighSpeedAdc.Channel2Select ToChannel2Select(int channel2Selection);
            public abstract List<HighSpeedAdc.GainSelect> AllowableGainsChannel1(HighSpeedAdc.Channel1Select channel1Select);
            public abstract List<HighSpeedAdc.GainSelect> AllowableGainsChannel2(HighSpeedAdc.Channel2Select channel2Select);
            public abstract HighSpeedAdc.ChannelAndGainStructure GetChannel1Gain(HighSpeedAdc.Channel1Select channel1Select, HighSpeedAdc.GainSelect channel1Gain);
            public abstract HighSpeedAdc.ChannelAndGainStructure GetChannel2Gain(HighSpeedAdc.Channel2Select channel2Select, HighSpeedAdc.GainSelect channel2Gain);


            internal HighspeedChannel1TypeConverter HighspeedChannel1TypeConverter { get; private set; }

            internal HighspeedChannel2TypeConverter HighspeedChannel2TypeConverter { get; private set; }
        }

    }
}
