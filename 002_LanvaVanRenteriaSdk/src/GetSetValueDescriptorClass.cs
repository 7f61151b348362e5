/*
 * Serves as a base for wrappers around a GetSetValueDescriptor. It caches the descriptor's value
 * collection and gives boolean access to On/Off values by name.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    internal class GetSetValueDescriptorClass
    {

        /// <summary>
        /// Leaves the descriptor and GetSetValues null, so the OnOff helpers fail until
        /// GetSetValues is assigned through its public setter.
        /// </summary>
        protected GetSetValueDescriptorClass()
        {
            
        }

        protected GetSetValueDescriptorClass(GetSetValueDescriptor getSetValueDescriptor)
        {
            this.GetSetValueDescriptor = getSetValueDescriptor;
        }

        private GetSetValueDescriptor _getSetValueDescriptor;
        public GetSetValueDescriptor GetSetValueDescriptor 
        {
            get
            {
                return _getSetValueDescriptor;
            }
            // Setting the descriptor also refreshes GetSetValues, keeping the two paired; a null
            // descriptor throws here.
            private set
            {
                _getSetValueDescriptor = value;
                GetSetValues = GetSetValueDescriptor.GetSetValues();
            }
        }

        private GetSetValues _getSetValues;
        public GetSetValues GetSetValues
        {
            get { return _getSetValues; }
            set { _getSetValues = value; }
        }

        /// <summary>
        /// Any value other than Off counts as true. An entry that is not a GetSetValue&lt;OnOff&gt;
        /// makes v null and throws NullReferenceException.
        /// </summary>
        public Boolean GetSetValueOnOff(String name)
        {
                GetSetValue<OnOff> v = GetSetValues[name] as GetSetValue<OnOff>;
                if (v.ValueT == OnOff.Off)
                {
                    return false;
                }
                return true;
            }

        /// <summary>
        /// Calls Execute after assigning the value on every call, even when the value is unchanged.
        /// </summary>
        public void GetSetValueOnOff(String name, Boolean value)
        {
            GetSetValue<OnOff> v = GetSetValues[name] as GetSetValue<OnOff>;
            if (value)
            {
                v.Value = OnOff.On;
            }
            else
            {
                v.Value = OnOff.Off;
            }
            v.Execute();
        }

    }
}
