using System;

using LanvaVan.Utils;

namespace LanvaVan.Scpi
{
    /// <summary>
    /// this defines a scpi parameter like in "SYSTEM:ERROR <date>" the variable <date> is a Scpi Parameter
    /// </summary>
    [Serializable]
    public class ScpiParameter
    {


        string _type = "";
        string _name = "";
        string _value = "";

        /// <summary>
        /// Not serialized, so a deserialized parameter starts with no ValueChanged subscribers and
        /// subscriber objects are never pulled into the serialized data.
        /// </summary>
        [NonSerialized]
        private ValueChangeEventHandler _valueChanged;

        /// <summary>
        /// creates a ScpiParamter with just a single value
        /// </summary>
        /// <param name="parameterValue"></param>
        public ScpiParameter(string parameterValue)
            : this()
        {
            _value = parameterValue;
        }

        /// <summary>
        /// creates a ScpiParameter with a value and a name (name for compatibility)
        /// </summary>
        /// <param name="parameterValue"></param>
        /// <param name="parametername"></param>
        public ScpiParameter(string parameterValue, string parametername)
            : this()
        {
            _value = parameterValue;
            _name = parametername;
        }

        /// <summary>
        /// default constructor, do nothing
        /// </summary>
        public ScpiParameter()
        {

        }

        /// <summary>
        /// the type of the ScpiParameter
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }

        }
        /// <summary>
        /// the name of the scpiparameter
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// the value of the scpiparameter
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {

                // The comparison is ordinal and case-sensitive, so assigning identical text raises
                // no event.
                if (_value.Equals(value))
                    return;
                _value = value;
                // The event is raised after the field is updated, so a handler reading Value sees
                // the new text.
                OnValueChange(new ValueChangeEventArgs(_value));
            }
        }

        /// <summary>
        /// the scpi format of the parameter
        /// </summary>
        public string ScpiString
        {
            get
            {
                // The value is returned as it is, with no quoting or escaping added.
                return _value;
            }


        }


        /// <summary>
        /// a valuechanged event
        /// </summary>
        public event ValueChangeEventHandler ValueChanged
        {
            add
            {
                _valueChanged += value;
            }
            remove
            {
                _valueChanged -= value;
            }

        }


        /// <summary>
        /// protected function for valueChanged event
        /// </summary>
        /// <param name="e"></param>
        protected void OnValueChange(ValueChangeEventArgs e)
        {
            // With no subscribers the delegate is null and nothing is raised.
            if (_valueChanged != null)
            {
                _valueChanged(this, e);
            }
        }


        /// <summary>
        /// clones the parameter
        /// </summary>
        /// <returns></returns>
        public ScpiParameter Clone()
        {
            // The copy has its own empty subscriber list, so handlers on this instance never see
            // changes made to the clone.
            return new ScpiParameter
            { Type = Type, Value = Value, Name = Name };

        }


    }
}
