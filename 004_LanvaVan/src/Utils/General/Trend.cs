using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.General
{
    #region Trend classes v2

    // This class holds all information for a graph
    [Serializable]
    internal class Trend
    {
        // all specific variables are stored in dictionary
        private Dictionary<string, TrendVariable> _trendVariables = new Dictionary<string, TrendVariable>();

        public string Name { get; set; }

        // list containing some remarks about the graph, e.g. processed by which algorithm ect.
        private List<string> _remarks;
        /// <summary>
        /// Created on first read, so it never returns null unless set to null.
        /// </summary>
        public List<string> Remarks
        {
            get
            {
                if (_remarks == null)
                {
                    _remarks = new List<string>();
                }
                return _remarks;
            }
            set { _remarks = value; }
        }

        public Dictionary<string, TrendVariable> TrendVariables
        {
            get { return _trendVariables; }
            set { _trendVariables = value; }
        }

        /// <summary>
        /// Throws InvalidCastException if the name already exists with a different T.
        /// </summary>
        public TrendVariable<T> GetorCreateTrend<T>(string name)
        {
            if (!TrendVariables.ContainsKey(name))
            {
                AddTrend<T>(name);
            }
            return (GetTrend<T>(name));
        }

        public TrendVariable<T> GetTrend<T>(string name)
        {
            return (TrendVariable<T>)TrendVariables[name];
        }

        public TrendVariable<T> AddTrend<T>(string name)
        {
            TrendVariable<T> trendvar = new TrendVariable<T>();
            _trendVariables.Add(name, trendvar);
            return trendvar;
        }
    }

    // Base class for all specific variables
    [Serializable]
    internal abstract class TrendVariable
    {
        // list containing some remarks
        private List<string> _remarks;

        // some 'name' for the specific variable
        public string Name { get; set; }
        public List<string> Remarks
        {
            get
            {
                if (_remarks == null)
                {
                    _remarks = new List<string>();
                }
                return _remarks;
            }
            set { _remarks = value; }
        }

        /// <summary>
        /// Appends one x/y pair per sample. Enumerable values expand into several pairs that share
        /// the same time stamp.
        /// </summary>
        public abstract void GetDatapoints(IList x, IList y);
    }

    // specific variable for generic types, implements functionality common for all specific variables here
    [Serializable]
    internal class TrendVariable<T> : TrendVariable
    {
        private readonly List<Variable<T>> _variables = new List<Variable<T>>();

        public void Add(T value)
        {
            _variables.Add(new Variable<T>(value));
        }

        public List<Variable<T>> Variables
        {
            get { return _variables; }
        }

        public override void GetDatapoints(IList x, IList y)
        {
            Variables.ForEach(v => v.GetDatapoints(x, y));
        }
    }

    // Each variable is bound to a point in time and can hold any generic value
    [Serializable]
    internal class Variable<T>
    {
        /// <summary>
        /// Stamps the value with local time at creation.
        /// </summary>
        public Variable(T value) : this(value, DateTime.Now)
        {
        }

        public Variable(T value, DateTime timeStamp)
        {
            Value = value;
            TimeStamp = timeStamp;
        }

        public DateTime TimeStamp { get; set; }
        public T Value { get; set; }

        public void GetDatapoints(IList x, IList y)
        {
            // A string is IEnumerable, so a string value adds one point per character.
            if (Value is IEnumerable)
            {
                foreach (var o in (Value as IEnumerable))
                {
                    x.Add(TimeStamp);
                    y.Add(o);
                }
            }
            else
            {
                x.Add(TimeStamp);
                y.Add(Value);
            }
        }

        public override string ToString()
        {
            return $"{TimeStamp}, {Value}";
        }
    }
    #endregion
}
