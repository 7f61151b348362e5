/*
 * Converts raw 16-bit words from the instrument into real setpoint values for post-processing.
 * Each raw word is written into a Setpoint found through the setpoint calculator that the function
 * handler supplies, and the converted value is then read back from that calculator. Both the live
 * path (GetAndCalculateValues, which reads the attached HWordBufferParameter) and the batch path
 * (ConvertRawDataToCalculatedValues) convert their values through CalculateResultingSetpoint.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// SetpointHostBuffer: is for now only to calculate the setpoints according to the raw data (post processing)
    /// 
    /// </summary>
    [Serializable]
    public class CalculatedSetpointBuffer : CalculatedHostBuffer {
        #region Construction
        internal CalculatedSetpointBuffer(FunctionHandlers.FunctionHandler fh, HEISetpoint sp, HWordBufferParameter rawBuffer)
            : base(rawBuffer) {
            // The function handler and the setpoint are required and checked here, but rawBuffer
            // goes to the base constructor without a check.
            if (fh == null || sp == null)
                throw new NullReferenceException();
            FunctionHandler = fh;
            HEISetpoint = sp;
        }

        /// <summary>
        /// These fields are only assigned by the six-argument constructor. An instance built with
        /// the three-argument constructor returns null from the three overrides below.
        /// </summary>
        private readonly string _cpName;
        private readonly string _displayText;
        private readonly string _unit;

        internal CalculatedSetpointBuffer(FunctionHandlers.FunctionHandler fh, HEISetpoint sp, 
            HWordBufferParameter rawBuffer, string cpName, string displayText, string unit)
            : this(fh, sp, rawBuffer) {
            _cpName = cpName;
            _displayText = displayText;
            _unit = unit;
        }
        #endregion Construction

        internal override string GetNameForCommandParameter() { return _cpName; }
        internal override string GetDisplayText() { return _displayText; }
        internal override string GetUnit() { return _unit; }
        /// <summary>
        /// Gets the buffer associated with this buffer.
        /// </summary>
        public HWordBufferParameter HWordBufferParameter { get { return InputBuffers[0] as HWordBufferParameter; } }

        private HEISetpoint _eiSetpoint;
        /// <summary>
        /// Für nicht akkurate this.HEISetpoint.Unit kann man unrealistische Ergebnisse bekommen
        /// Der Setpoint wird aber bei jedem neuen measurement sowieso immer aktualisiert und hat keinen ValueConverter mit einer Unit-Property
        /// </summary>
        public HEISetpoint HEISetpoint {
            get { return _eiSetpoint; }
            internal set { _eiSetpoint = value; }
        }


        /// <summary>
        /// Because this field is not serialized, it is null after deserialization and is looked up
        /// again on first use.
        /// </summary>
        [NonSerialized]
        private Setpoint _setpoint;

        private Setpoint Setpoint {
            // The setpoint is found lazily and then cached. If the lookup returns null, it is
            // tried again on every access.
            get { if (_setpoint == null)
                    _setpoint = SetpointSimulator.FindHEISetpoint(HEISetpoint); 
                return _setpoint; }
        }

        /// <summary>
        /// Calculated the true setpoint value based on the raw data from the instrument.
        /// </summary>
        /// <param name="rawdata"></param>
        /// <returns></returns>
        double CalculateResultingSetpoint(short rawdata) {
            // The order matters here: the converted value is read from the calculator, not
            // returned by SetRawDataValue, so the raw word must be written first.
            Setpoint.SetRawDataValue(rawdata);
            return SetpointSimulator.Setpoint;
        }

        protected override List<double> GetAndCalculateValues() {
            // The buffer is trimmed before it is read.
            TrimBuffer();
            
            HWordBufferParameter wordBuffer = HWordBufferParameter;
            short[] data = (short[])wordBuffer.GetValuesAsSequentialArray();
            // Only as many values as are both available and present are converted. For example,
            // 100 available elements but an 80-element array gives 80 values.
            int i_toCopy = Math.Min(wordBuffer.ElementsAvailable, data.Length);
            double[] values = new double[i_toCopy];
            for (int i = 0; i < i_toCopy; i++) {
                values[i] = CalculateResultingSetpoint(data[i]);
            }

            return new List<double>(values);
        }

        protected override List<double> ConvertRawDataToCalculatedValues(List<IList> rawDataBufferArrays, bool store = false) {
            // Only the first input array is used, and it must be a short array.
            short[] data = rawDataBufferArrays[0] as short[];
            var result = new List<double>(data.Length);
            for (int i = 0; i < data.Length; i++) {
                result.Add(CalculateResultingSetpoint(data[i]));
            }
            return result;
        }

        private SetpointCalculator SetpointSimulator {
            get {
                // Any exception from the handler is caught here: a blank console line is written
                // and null is returned.
                try {
                    return FunctionHandler.GetSetpointSimulator();
                } catch {
                    Console.WriteLine("");
                    return null;
                }
            }
        }

        FunctionHandlers.FunctionHandler _fh;

        private FunctionHandlers.FunctionHandler FunctionHandler {
            get { return _fh; }
            set { _fh = value; }
        }
    }


}
