/*
 * Builds a buffer of computed doubles from one or more input buffers and hands the arithmetic to
 * an HCalcProperty. GetValuesAsSequentialArray reads every input in full, converts once and caches
 * the result in _array until Reset clears the IsCalculated flag. GetValues and OnLineRead2 read
 * matching ranges from each input and shrink the count to the shortest one. For a current
 * property, the first input's raw samples go straight to that property, and ranged reads also keep
 * them in Adc164RawCrSamples. Trimming and ElementsAvailable are passed on to the inputs, and
 * writes throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CalculatedHostBuffer : IBuffer
    {
        private readonly HCalcProperty _hCalcProperty;
        private bool _isCalculated;
        [NonSerialized]
        private HBufferParameterBase _rawBuffer;
        /// <summary>
        /// Created lazily by the InputBuffers getter, so reach it through that property rather than
        /// directly.
        /// </summary>
        private List<IBuffer> _inputBuffers;
        /// <summary>
        /// Passes a null calculation property, so only the raw buffer is registered as an input.
        /// </summary>
        protected CalculatedHostBuffer(HBufferParameterBase rawBuffer)
            : this(null, rawBuffer)
        { }

        /// <summary>
        /// Holds the calculated values: GetValuesAsSequentialArray fills it whole, OnLineRead2
        /// splices ranges into it, and Reset empties it.
        /// </summary>
        protected List<double> _array = new List<double>();

        /// <summary>
        /// Because the field is NonSerialized, its initializer does not run on deserialization, so
        /// OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        private List<Adc164RawCrSample> _adc164RawCrSamples = new List<Adc164RawCrSample>();
        public CalculatedHostBuffer(HCalcProperty cp, HBufferParameterBase rawBuffer)
        {
            // Adding through InputBuffers creates the list on first use; with a null raw buffer
            // the inputs stay empty and ElementsAvailable reports 0.
            if (rawBuffer != null) InputBuffers.Add(rawBuffer);
            _hCalcProperty = cp;
        }

        public CalculatedHostBuffer(HCalcProperty cp)
            : this(cp, null)
        { }

        internal virtual string GetNameForCommandParameter()
        {
            return HCalcProperty.RoleUri;
        }

        internal virtual string GetDisplayText()
        {
            return ResourceText.GetDisplayName(HCalcProperty);
        }

        internal virtual string GetUnit()
        {
            return HCalcProperty.Unit;
        }

        [Obsolete("Don't use ToArray; it's only here for propertygrid/debug purposes", true)]
        public double[] ToArray
        {
            get { return _array.ToArray(); }
        }
		
        /// <summary>
        /// Returns _array itself, so callers see later recalculations and any changes they make
        /// alter the cache.
        /// </summary>
        public List<double> ValueAsArray
        {
            get { return _array; }
        }

        public HCalcProperty HCalcProperty
        {
            get { return _hCalcProperty; }
        }

        public bool IsCalculated
        {
            get { return _isCalculated; }
        }

        /// <summary>
        /// With the flag cleared, the next GetValuesAsSequentialArray recomputes everything from
        /// the inputs.
        /// </summary>
        public void Reset()
        {
            _array.Clear();
            _adc164RawCrSamples.Clear();
            _isCalculated = false;
        }

        public List<IBuffer> InputBuffers
        {
            get
            {
                if (_inputBuffers == null) _inputBuffers = new List<IBuffer>();
                // A pending _rawBuffer moves into the list once and is then cleared, so it is
                // never added twice.
                if (_rawBuffer != null && !_inputBuffers.Contains(_rawBuffer))
                {
                    _inputBuffers.Add(_rawBuffer);
                    _rawBuffer = null;
                }
                return _inputBuffers;
            }
        }

        public List<Adc164RawCrSample> Adc164RawCrSamples
        {
            get { return _adc164RawCrSamples; }
        }

        /// <summary>
        /// The minimum over all inputs: inputs holding 120 and 95 elements give 95. With no inputs
        /// it returns 0 instead of int.MaxValue.
        /// </summary>
        public int ElementsAvailable
        {
            get
            {
                if (InputBuffers.Count == 0) return 0;
                var retVal = int.MaxValue;
                foreach (var inputBuffer in InputBuffers)
                    retVal = Math.Min(inputBuffer.ElementsAvailable, retVal);
                return retVal;
            }
        }

        /// <summary>
        /// Only the inputs are trimmed; _array is left as it is.
        /// </summary>
        public void TrimBuffer(int elements)
        {
            foreach (var inputBuffer in InputBuffers)
            {
                inputBuffer.TrimBuffer(elements);
            }
        }
        public void TrimBuffer()
        {
            foreach (var inputBuffer in InputBuffers)
                inputBuffer.TrimBuffer();
        }

        protected virtual List<double> GetAndCalculateValues()
        {
            //This check is to allow calculated buffers as input for calculated buffers:
            TrimBuffer();
            // Keeps input order, which the conversion depends on; for current, index 0 must be the
            // raw sample buffer.
            var inputBufferValues = new List<IList>();
            foreach (var inputBuffer in InputBuffers)
            {
                inputBufferValues.Add(inputBuffer.GetValuesAsSequentialArray());
            }
            //if there is a cache, empty it
            HCalcProperty.Reset();
            return ConvertRawDataToCalculatedValues(inputBufferValues);
        }

        public IList GetValuesAsSequentialArray()
        {
            // Recomputes only when no cached result exists; otherwise returns _array unchanged.
            if (!IsCalculated)
            {
                _array.Clear();
                _array.AddRange(GetAndCalculateValues());
                _isCalculated = true;
            }
            return _array;
        }

        public void Calculate()
        {
            GetValuesAsSequentialArray();
        }


        /// <summary>
        /// One value per input at the same index, converted to double and kept in input order,
        /// which becomes the argument order for GetValue2.
        /// </summary>
        private IList<double> GetSourceValues(int index)
        {
            var values = new List<double>(InputBuffers.Count);
            foreach (var b in InputBuffers)
            {
                values.Add(Convert.ToDouble(b.GetValue(index)));
            }
            return values;
        }

        /// <summary>
        /// Computes a single element on demand and neither reads nor fills _array.
        /// </summary>
        public object GetValue(int index)
        {
            return HCalcProperty.GetValue2(GetSourceValues(index).ToArray());
        }

        /// <summary>
        /// EndIndex is exclusive: StartIndex plus the number of values actually read.
        /// </summary>
        public struct OnlineReadData
        {
            public int StartIndex;
            public int EndIndex;
            public IList<double> NewValues;
        }

        /// <summary>
        /// GetValues may lower count, so EndIndex reflects the number of values actually read. A
        /// count of 0 returns an empty list without touching the inputs.
        /// </summary>
        public OnlineReadData OnLineRead2(int startIndex, int count)
        {
            OnlineReadData retVal = new OnlineReadData();

            // Example: startIndex 10 and count 50, with inputs holding only 30 values from there,
            // make GetValues lower count to 30, so EndIndex becomes 40.
            IList<double> newValues = (count == 0) ? new List<double>() : GetValues(startIndex, ref count) as IList<double>;

            retVal.NewValues = newValues;
            retVal.StartIndex = startIndex;
            retVal.EndIndex = startIndex + count;
            // Inserts at startIndex rather than overwriting. InsertRange throws
            // ArgumentOutOfRangeException if startIndex is beyond _array.Count.
            _array.InsertRange(startIndex, retVal.NewValues);
            return retVal;
        }
        /// <summary>
        /// For current, the first input must be an Adc164RawCrSample[], otherwise the cast throws.
        /// Raw samples are kept only when store is true, which only GetValues passes.
        /// </summary>
        protected virtual List<double> ConvertRawDataToCalculatedValues(List<IList> inputBufferValues, bool store = false)
        {
            if (HCalcProperty is HCalcCurrentProperty)
            {
                var adcRawValues = ((Adc164RawCrSample[])inputBufferValues[0]);
                if (store) _adc164RawCrSamples.AddRange(adcRawValues);
                return ((HCalcCurrentProperty)HCalcProperty).GetValues2(adcRawValues);
            }
            // Other properties first combine all input lists and then map the combined values.
            var calculatedInputArray = HCalcProperty.CalculateAllHostBuffers(inputBufferValues);
            return HCalcProperty.GetValues2(calculatedInputArray);
        }
        public IList GetValues(int startIndex, ref int count)
        {
            var retVal = new List<IList>();
            var correctedCount = count;
            foreach (var hostBuffer in InputBuffers)
            {
                // Each input is asked for the smallest count seen so far. Example: a request for
                // 100 where the first input returns 80 and the second returns 60 leaves count at
                // 60.
                count = correctedCount; //if we called the previous function, then the value of 'count' will have been modified
                retVal.Add(hostBuffer.GetValues(startIndex, ref count));
                correctedCount = Math.Min(count, correctedCount);
            }
            count = correctedCount;

            return ConvertRawDataToCalculatedValues(retVal, true);
        }

        /// <summary>
        /// Values come only from the inputs, so neither write path is supported.
        /// </summary>
        public virtual int SetValues(Array srcArray, int destStartIndex, int nrElements)
        {
            throw new NotSupportedException();
        }

        public virtual void SetValue(object value, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the list rather than clearing it, so a list obtained earlier from
        /// Adc164RawCrSamples keeps its contents.
        /// </summary>
        public void ClearCrSamples()
        {
            _adc164RawCrSamples = new List<Adc164RawCrSample>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Restores the sample list that NonSerialized left null after deserialization.
            if (_adc164RawCrSamples == null) 
                _adc164RawCrSamples = new List<Adc164RawCrSample>();
        }
    }
}
