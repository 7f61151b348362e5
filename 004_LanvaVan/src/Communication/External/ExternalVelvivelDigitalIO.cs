/*
 * Drives a digital I/O device through the ExternalVelvivelOEM base in two ways: as the named
 * special functions "SET" and "GET" registered in the base class tables, and through the Input and
 * Output properties. Outputs are passed as a 14-character string of '0' and '1' to
 * SetDigitalOutputs, and inputs are read from GetDigitalInputs into a 1024-character buffer.
 * _output holds the last pattern written, so reading Output never touches the device.
 */
using System;

using System.Text;
using System.Management;

using LanvaVan.Utils.General;

namespace LanvaVan.Communication.External
{
    [Serializable()]
    public class ExternalVelvivelDigitalIO : ExternalVelvivelOEM
    {
        /// <summary>
        /// Starts as all zeros, the same 14-character width that ValidateSet and IsValidOutput
        /// require.
        /// </summary>
        string _output = "00000000000000";
       
        public ExternalVelvivelDigitalIO ()
        {
            SpecialsFunctions.Add("SET",  Set);
            SpecialsFunctions.Add("GET",  Get);
            // Only SET gets a validator, since Get ignores its argument.
            ValidateSpecialsFunctions.Add("SET", ValidateSet);
        }

        private string Set (string input)
        {
          
            // Set writes straight to the device and records the value in _output, so Output matches
            // the hardware state.
            _output = input;
            return ExternalVelvivelOEM.SetDigitalOutputs(Device, new StringBuilder(input)).ToString ();
        
        
        }

        private string Get (string input)
        {
            StringBuilder sb = new StringBuilder(1024);
            // The returned status is not kept here, whereas the Input property stores it in
            // LastReturnState.
            GetDigitalInputs(Device, sb, sb.Capacity);
            return sb.ToString();
        }

        private string ValidateSet (string input)
        {
            if (StringParser.Scanf(input,"{0}").Count != 1)
            {
                return "No valid input found";
            }
            foreach (char c in input)
            {
                if (c != '0' && c != '1')
                {
                    return "No valid input found";                    
                }
            }
            // Length is checked after the character loop, so "012" reports the character error,
            // while "0101" passes the loop and fails here.
            if (input.Length != 14)
            {
                return "Inputs must be exactly 14 bits";
            }
            return string.Empty;
        }

        public bool IsValidOutput (string output)
        {
            if (output.Length != 14)
            {
                return false;
            }
            foreach (char c in output)
            {
                if (c != '0' && c != '1')
                {
                    return false;
                }
            }
            return true;
        }

        public string Input
        {
            get
            {
                StringBuilder sb = new StringBuilder(1024);
                LastReturnState = GetDigitalInputs(Device, sb, sb.Capacity);
                
                return sb.ToString();
            }
        }
        public string Output
        {
            get
            {
                return _output;
            }
            set
            {
                // An unchanged pattern skips the device call, and an invalid one is ignored,
                // leaving _output and LastReturnState as they were.
                if (_output != value && IsValidOutput(value))
                {
                    _output = value;
                    LastReturnState = ExternalVelvivelOEM.SetDigitalOutputs (Device, new StringBuilder(_output));
                }
            }
        }

    }
}
