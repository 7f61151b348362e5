/*
 * Wraps a Function<Tin, double> together with an input range and a sample count, and forwards all
 * evaluation to that function. The range comes either from the caller or, in the one-argument
 * constructor, from the function's own domain.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths
{
    /// <summary>
    /// Serialization includes the wrapped function, so its runtime type must be serializable too.
    /// </summary>
    [Serializable]
	public class ResultFunction<Tin> where Tin : IComparable
	{
		private Function<Tin, double>	_function;
		private Tin						_startX;
        private Tin						_endX;
		private int						_inputCount;

		public ResultFunction(Function<Tin, double> function)
		{
			Function = function;
			CheckDomain();
		}

		public ResultFunction(Function<Tin, double> function, Tin inputStart, Tin inputEnd, int inputCount)
		{
			Function = function;
            InputStart = inputStart;
            InputEnd = inputEnd;
            InputCount = inputCount;
		}

        /// <summary>
        /// Only a function implementing IDomainSupport&lt;Tin&gt; whose Domain is a
        /// DomainRange&lt;Tin&gt; sets the range. Otherwise InputStart and InputEnd stay
        /// default(Tin) and InputCount stays 0.
        /// </summary>
        private void CheckDomain()
        {
            var domainSupport = Function as IDomainSupport<Tin>;

            if (domainSupport == null)
                return;

            var domain = domainSupport.Domain;

            if (domain is DomainRange<Tin>)
            {
                var domainRange = domain as DomainRange<Tin>;
                InputStart = domainRange.Start;
                InputEnd = domainRange.End;
            }
        }

        public Function<Tin, double> Function
        {
            set { _function = value; }
            get { return _function; }
        }

        public Tin InputStart
        {
            get { return _startX; }
            set { _startX = value; }
        }

        public Tin InputEnd
        {
            get { return _endX; }
            set { _endX = value; }
        }

        public int InputCount
        {
            get { return _inputCount; }
            set { _inputCount = value; }
        }

	    public double Value(Tin input)
	    {
	        return Function.Value(input);
	    }

        /// <summary>
        /// Both inputs go to the function's array overload as one two-element input.
        /// </summary>
        public double Value(Tin input1, Tin input2)
        {
            return Function.Value(new[] {input1, input2});
        }

		public List<double> Values(List<Tin> inputList)
		{
			return Function.Values(inputList);
		}
	}
}
