/*
 * Device class for one sample processor model that adds a pump speed and an inject valve position
 * to its base class, both reachable as specials. PERPUMP and INJECT set a value, PERPUMP_GET and
 * INJECT_GET return it, and the two setters have range validators. Each property setter sends a
 * changed value to the hardware through ExternalVelvivelOEM, stores that call's result in
 * LastReturnState and then raises a change event with the old and new values.
 */
using System;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalVelvivelSampleProcessor858 : ExternalVelvivelSampleProcessor
    {
        #region Fields

        private int _perPumpSpeed;
        private int _injectValve;

        /// <summary>
        /// Handlers are left out of serialization, so a deserialized device starts with no
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private LanvaVan.Utils.ValueChangeEventHandler<int> _perPumpValueChangedEvent;
        [NonSerialized]
        private LanvaVan.Utils.ValueChangeEventHandler<int> _injectValveValueChangedEvent;

        #endregion
        #region Constructor

        public ExternalVelvivelSampleProcessor858()
        {
            // These flags are stored in Settings rather than in fields.
            PerPumpActive = true;
            InjectValveActive = true;

            SpecialsFunctions.Add("PERPUMP", this.PerPump);
            SpecialsFunctions.Add("INJECT", this.Inject);

            SpecialsFunctions.Add("PERPUMP_GET", PerPump_get);
            SpecialsFunctions.Add("INJECT_GET", Inject_get);
            ValidateSpecialsFunctions.Add("PERPUMP", ValidatePerPump);
            ValidateSpecialsFunctions.Add("INJECT", ValidateInject);
        }

        #endregion

        #region Specials

        /// <summary>
        /// Convert.ToInt32 throws FormatException on non-numeric input. The returned state belongs
        /// to the last device call: when the speed is unchanged the setter skips the device, and
        /// the previous LastReturnState is returned.
        /// </summary>
        private string PerPump(string input)
        {
            int speed = Convert.ToInt32(input);

            PerPumpSpeed = speed;
            return LastReturnState.ToString();
        }

        private string ValidatePerPump(string input)
        {
            int speed = Convert.ToInt32(input);
            // The range is inclusive, e.g. -15 and 15 pass, while 16 returns "Speed 16 out of
            // range [-15..15]".
            if (speed < -15 || speed > 15)
            {
                return string.Format("Speed {0} out of range [-15..15]", speed);
            }
            return string.Empty;
        }

        /// <summary>
        /// The input is ignored; the value is the last speed set through this object, not one read
        /// from the device.
        /// </summary>
        private string PerPump_get(string input)
        {
            return PerPumpSpeed.ToString();
        }
        
        /// <summary>
        /// Same pattern as PerPump: an unchanged position sends nothing and returns the previous
        /// state.
        /// </summary>
        private string Inject(string input)
        {
            int position = Convert.ToInt32(input);
            
            InjectValve = position;
            return LastReturnState.ToString();
        }

        private string ValidateInject(string input)
        {
            int position = Convert.ToInt32(input);
            // Only 0 and 1 pass.
            if (position < 0 || position > 1)
            {
                return string.Format("Valve position {0} out of range [0 is fill position, 1 is inject]", position);
            }
            return string.Empty;
        }

        private string Inject_get(string input)
        {
            return InjectValve.ToString();
        }

        #endregion

        protected override int MaxTower
        {
            get { return 1; }
        }

        #region Properties

        public bool PerPumpActive
        {
            get { return (bool)Settings["PerPumpActive"]; }
            set { Settings["PerPumpActive"] = value; }
        }

        public bool InjectValveActive
        {
            get { return (bool)Settings["InjectValveActive"]; }
            set { Settings["InjectValveActive"] = value; }
        }

        public int PerPumpSpeed
        {
            get { return _perPumpSpeed; }
            // The device is called only on a real change; the field is updated before the call and
            // the event fires after it, e.g. going from 0 to 5 stores 5, calls PerPump(Device, 5)
            // and raises (0, 5).
            private set
            {
                if (value != _perPumpSpeed)
                {
                    int old = _perPumpSpeed;
                    _perPumpSpeed = value;
                    LastReturnState = ExternalVelvivelOEM.PerPump(Device, _perPumpSpeed);
                    OnPerPumpValueChanged(old, _perPumpSpeed);
                }
            }
        }

        public int InjectValve
        {
            get { return _injectValve; }
            private set
            {
                // Same order as PerPumpSpeed: field, device call, then the event with the old and
                // new positions.
                if (value != _injectValve)
                {
                    int old = _injectValve;
                    _injectValve = value;
                    LastReturnState = ExternalVelvivelOEM.Inject(Device, _injectValve);
                    OnInjectValveValueChanged(old, _injectValve);
                }
            }
        }

        /// <summary>
        /// Explicit add and remove route subscriptions to the non-serialized field.
        /// </summary>
        public event Utils.ValueChangeEventHandler<int> PerPumpValueChanged
        {
            add { _perPumpValueChangedEvent += value; }
            remove { _perPumpValueChangedEvent -= value; }
        }

        protected void OnPerPumpValueChanged(int old, int value)
        {
            // The null check covers the case of no subscribers, including right after
            // deserialization.
            if (_perPumpValueChangedEvent != null)
            {
                _perPumpValueChangedEvent(this, new Utils.ValueChangeEventArgs<int>(old, value));
            }
        }

        public event Utils.ValueChangeEventHandler<int> InjectValveValueChanged
        {
            add { _injectValveValueChangedEvent += value; }
            remove { _injectValveValueChangedEvent -= value; }
        }

        protected void OnInjectValveValueChanged(int old, int value)
        {
            if (_injectValveValueChangedEvent != null)
            {
                _injectValveValueChangedEvent(this, new Utils.ValueChangeEventArgs<int>(old, value));
            }
        }

        #endregion
    }
}
