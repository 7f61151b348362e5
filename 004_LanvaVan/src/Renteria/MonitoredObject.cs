/*
 * Holds a single value and raises a ValueChanged event only when a set actually changes it, in
 * three variants: an arbitrary object compared with Equals, a CurrentRange and an OnOff compared
 * with !=. In each, the field is updated before the handlers run, so a handler reading Value sees
 * the new value, and assigning the same value again raises nothing. The handler fields are
 * NonSerialized, so a serialized copy keeps its value but comes back with no subscribers.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class MonitorObjectValue
    {
        private object _value;
        [NonSerialized]
        private ValueChangeEventHandler m_valueChangedEvent;
        
        public MonitorObjectValue(object Value)
        {
            _value = Value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Setting an equal value is a no-op: neither the field nor the event changes.
                if (Differs(value))
                {
                    _value = value;
                    OnValueChanged(new ValueChangeEventArgs(_value));
                }
            }
        }

        public event ValueChangeEventHandler ValueChanged
        {
            add
            {
                m_valueChangedEvent += value;
            }
            remove
            {
                m_valueChangedEvent -= value;
            }
        }

        /// <summary>
        /// Handlers run synchronously with this instance as sender; with no subscribers the null
        /// check skips the call.
        /// </summary>
        protected void OnValueChanged(ValueChangeEventArgs e)
        {
            if (m_valueChangedEvent != null)
            {
                m_valueChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Two nulls count as equal and null against non-null as a change; otherwise the current
        /// value's Equals decides, so holding a boxed 5 and setting 5 raises nothing, while setting
        /// 5L does because Int32.Equals(Int64) is false.
        /// </summary>
        private bool Differs(object Value)
        {
            if (_value == null && Value == null)
            {
                return false;
            }
            if (_value == null && Value != null)
            {
                return true;
            }
            if (_value != null && Value == null)
            {
                return true;
            }
            if (!_value.Equals(Value))
            {
                return true;
            }
            return false;
        }
    }

    [Serializable]
    public class MonitorCurrentRangeValue
    {
        [NonSerialized]
        private CurrentRangeChangeEventHandler _currentRangeChangeEventHandler;
        /// <summary>
        /// The CR10_1mA initializer is always overwritten, since the class's one constructor
        /// assigns _value.
        /// </summary>
        private CurrentRange _value = CurrentRange.CR10_1mA;

        public MonitorCurrentRangeValue(CurrentRange Value)
        {
            _value = Value;
        }

        public CurrentRange Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Enum comparison by value; only a different range updates the field and fires the
                // event.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged(new CurrentRangeChangeEventArgs(_value));
                }
            }
        }

        public event CurrentRangeChangeEventHandler ValueChanged
        {
            add
            {
                _currentRangeChangeEventHandler += value;
            }
            remove
            {
                _currentRangeChangeEventHandler -= value;
            }
        }

        protected void OnValueChanged(CurrentRangeChangeEventArgs e)
        {
            if (_currentRangeChangeEventHandler != null)
            {
                _currentRangeChangeEventHandler(this, e);
            }
        }
    }

    [Serializable]
    public class MonitorOnOffvalue
    {
        private OnOff _value;
        [NonSerialized]
        private OnOffChangeEventHandler _onOffChangeEventHandler;

        public MonitorOnOffvalue(OnOff Value)
        {
            _value = Value;
        }

        public OnOff Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Only a real switch between states updates the field and raises the event.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged(new OnOffChangeEventArgs(_value));
                }
            }
        }

        public event OnOffChangeEventHandler ValueChanged
        {
            add
            {
                _onOffChangeEventHandler += value;
            }
            remove
            {
                _onOffChangeEventHandler -= value;
            }
        }

        protected void OnValueChanged(OnOffChangeEventArgs e)
        {
            if (_onOffChangeEventHandler != null)
            {
                _onOffChangeEventHandler(this, e);
            }
        }
    }
}
