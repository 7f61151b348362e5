/*
 * Adds stirrer control to the OEM device as special commands: STIRRER sets a speed, STIRRER_GET
 * returns the cached one, and a validator checks STIRRER input. The Speed property clamps to
 * -15..15 and sends only changed values through the inherited locked Stirrer wrapper. It raises
 * SpeedValueChanged once the device accepts the value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Management;
using System.IO.Ports;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using LanvaVan.Utils;

namespace LanvaVan.Communication.External
{
    [Serializable]
    public class ExternalVelvivelStirrer : ExternalVelvivelOEM
    {
        #region Initialization

        public ExternalVelvivelStirrer():base()
        {
            SpecialsFunctions.Add("STIRRER", new DoSpecial(Stirrer));
            SpecialsFunctions.Add("STIRRER_GET", new DoSpecial(Stirrer_get));
            ValidateSpecialsFunctions.Add("STIRRER", new DoValidateSpecial(ValidateStirrer));
        }

        #endregion

        #region Special methods and validation

        string Stirrer_get(string input)
        {
            return Speed.ToString();
        }

        /// <summary>
        /// Convert.ToInt32 throws on text that is not a number, which ValidateStirrer reports as
        /// invalid. Values out of range are clamped here rather than rejected, so "20" sets 15.
        /// </summary>
        string Stirrer(string input)
        {
            Speed = Convert.ToInt32(input);
            return LastReturnState.ToString();
        }

        /// <summary>
        /// An empty string means valid, and any other return is the message. "7" passes, while
        /// "abc" and "16" each return a message.
        /// </summary>
        string ValidateStirrer(string input)
        {
            int speed = 0;

            if (!int.TryParse(input, out speed)) return string.Format("Input: {0} is not a valid integer", input);
            if ((speed < -15) || (speed > 15)) return string.Format("Stirrer speed {0} out of range [-15..15]", speed);

            return string.Empty;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are left out when the serializable instance is serialized, so the field is null
        /// after deserialization until someone subscribes.
        /// </summary>
        [NonSerialized]
        private ValueChangeEventHandler<int> _speedValueChangedEvent;

        public event ValueChangeEventHandler<int> SpeedValueChanged
        {
            add
            {
                _speedValueChangedEvent += value;
            }
            remove
            {
                _speedValueChangedEvent -= value;
            }
        }

        protected void OnSpeedValueChanged(int old, int value)
        {
            if (_speedValueChangedEvent != null)
                _speedValueChangedEvent(this, new ValueChangeEventArgs<int>(old, value));
        }

        #endregion

        #region Stirrer command implementation

        /// <summary>
        /// Cached value only; it is never read back from the device, so Stirrer_get returns the
        /// last speed set here that the device took.
        /// </summary>
        private int _speed = 0;
        public int Speed
        {
            get { return _speed; }
            // Stirrer(Device, clamped) below binds to the inherited static int wrapper, not to the
            // string special of the same name.
            set
            {
                int old = _speed;
                // Clamps before comparing: -20 gives Math.Min(-20,15) = -20, then
                // Math.Max(-20,-15) = -15. If that equals the cached speed, no call is made and
                // LastReturnState keeps its previous value.
                int clamped = Math.Max(Math.Min(value, 15), -15);
                if (old != clamped)
                {
                    // The return code is kept in LastReturnState; _speed and the change event
                    // move on only when the device took the speed.
                    LastReturnState = Stirrer(Device, clamped);
                    if (LastReturnState == eReturnstate.RET_STAT_OK)
                    {
                        _speed = clamped;
                        OnSpeedValueChanged(old, clamped);
                    }
                }
            }
        }

        #endregion
    }
}
