using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// A signal of the instrument: raw (<see cref="HRawProperty"/>, read from a module channel) or
	/// calculated (<see cref="HCalcProperty"/>, computed from source properties). The value is the
	/// source values passed through <see cref="Functions"/> in order: while there are several, a
	/// polynomial maps each of them and any other function takes them all; a single value each
	/// function maps. Without functions the value is the first source value.
	/// </summary>
	[Serializable]
	public abstract class HProperty : HEIObjectBase
	{
		private string _name = string.Empty;
		private HEIObjectBase _propertyProvider;
		private List<HProperty> _sourceProperties = new List<HProperty>();
		private List<IFunction<double, double>> _functions = new List<IFunction<double, double>>();

		[NonSerialized]
		private ValueChangeEventHandler _valueChanged;

		protected HProperty()
		{
		}

		protected HProperty(string name, HEIObjectBase propertyProvider)
		{
			_name = name;
			_propertyProvider = propertyProvider;
		}

		protected HProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[Category("Configuration")]
		[Description("Name of the property.")]
		public string Name
		{
			get { return _name; }
			protected set { _name = value; }
		}

		/// <summary>
		/// The name in a renamed copy, e.g. "Current" with "dnpvpulse1.{0}" gives
		/// "dnpvpulse1.Current".
		/// </summary>
		public static string Rename(string name, string formatRename)
		{
			return string.Format(formatRename, name);
		}

		/// <summary>
		/// Renames every property of the list with <see cref="Rename(string, string)"/>.
		/// </summary>
		public static void RenameProperties(IEnumerable<HProperty> properties, string formatRename)
		{
			foreach (HProperty property in properties)
				property._name = Rename(property._name, formatRename);
		}

		/// <summary>
		/// True when the property is being sampled in the running measurement.
		/// </summary>
		[Browsable(false)]
		public bool IsBeingSampled { get; set; }

		/// <summary>
		/// Whether the property can exist beside the given properties (a property that depends on
		/// the cell set-up says no where it does not apply); true unless a property overrides it.
		/// </summary>
		public virtual bool CanExist(IList<HProperty> existingProperties)
		{
			return true;
		}

		/// <summary>
		/// Checks a measured value: 0 when it passes, otherwise a code above 0 that
		/// <see cref="CheckValueMessage"/> explains; every value passes unless a property overrides
		/// it.
		/// </summary>
		public virtual int CheckValue(object value)
		{
			return 0;
		}

		/// <summary>
		/// <see cref="CheckValue"/> of every value of the list, in order.
		/// </summary>
		public int[] CheckValues(IList values)
		{
			int[] results = new int[values.Count];
			for (int i = 0; i < values.Count; i++)
				results[i] = CheckValue(values[i]);
			return results;
		}

		public virtual string CheckValueMessage(int checkResult, object value)
		{
			return string.Format("{0}: value {1} failed check {2}.", Name, value, checkResult);
		}

		/// <summary>
		/// The object (module, electrochemical interface, ...) that provides the property; its role
		/// uri prefixes the property's role uri.
		/// </summary>
		[Category("Configuration")]
		[Browsable(false)]
		public HEIObjectBase PropertyProvider
		{
			get { return _propertyProvider; }
			set { _propertyProvider = value; }
		}

		/// <summary>
		/// The properties the value is calculated from, in the order the functions take them.
		/// </summary>
		[Browsable(false)]
		public List<HProperty> SourceProperties
		{
			get { return _sourceProperties; }
		}

		/// <summary>
		/// The functions applied to the source values, in order.
		/// </summary>
		[Browsable(false)]
		public List<IFunction<double, double>> Functions
		{
			get { return _functions; }
			set { _functions = value ?? new List<IFunction<double, double>>(); }
		}

		[Browsable(false)]
		public IEnumerable<IFunction<double, double>> FunctionCalculations
		{
			get { return _functions; }
		}

		#region values
		/// <summary>
		/// The current value, see <see cref="GetValue2()"/>.
		/// </summary>
		[Category("Data/values")]
		[Description("The current value of the property.")]
		public double Value
		{
			get { return GetValue2(); }
		}

		/// <summary>
		/// The value calculated from the current source values.
		/// </summary>
		public virtual double GetValue2()
		{
			IList<double> sourceValues = GetSourceValues2();
			double[] values = new double[sourceValues.Count];
			sourceValues.CopyTo(values, 0);
			return GetValue2(values);
		}

		/// <summary>
		/// The value calculated from the given source values.
		/// </summary>
		public double GetValue2(params double[] sourceValues)
		{
			if (_functions.Count == 0)
			{
				if (sourceValues == null || sourceValues.Length == 0)
					return double.NaN;
				return sourceValues[0];
			}
			// A polynomial (the multiplier and offset a calculated property starts with) maps every
			// value on its own; another function takes them all (e.g. the difference of two
			// sources, the phase of a real and an imaginary part), and the functions after it map
			// its result (e.g. the phase times -1).
			double[] values = (double[])sourceValues.Clone();
			foreach (IFunction<double, double> function in _functions)
			{
				if (values.Length == 1)
					values[0] = function.Value(values[0]);
				else if (function is Polynomial<double>)
					for (int v = 0; v < values.Length; v++)
						values[v] = function.Value(values[v]);
				else
					values = new[] { function.Value(values) };
			}
			return values[0];
		}

		/// <summary>
		/// Point by point values of source buffers: element i of the result is calculated from
		/// element i of every buffer; the shortest buffer sets the length.
		/// </summary>
		public List<double> GetValues2(IList<IList<double>> sourceBuffers)
		{
			List<double> results = new List<double>();
			if (sourceBuffers != null && sourceBuffers.Count > 0)
			{
				int count = int.MaxValue;
				foreach (IList<double> buffer in sourceBuffers)
					count = Math.Min(count, buffer.Count);
				double[] values = new double[sourceBuffers.Count];
				for (int i = 0; i < count; i++)
				{
					for (int b = 0; b < sourceBuffers.Count; b++)
						values[b] = sourceBuffers[b][i];
					results.Add(GetValue2(values));
				}
			}
			HandleStuffForEventsWhenUsingIsUpdateByRealtimeBuffer(results);
			return results;
		}

		/// <summary>
		/// The current values of the source properties.
		/// </summary>
		protected virtual IList<double> GetSourceValues2()
		{
			List<double> values = new List<double>();
			foreach (HProperty source in _sourceProperties)
				values.Add(source.GetValue2());
			return values;
		}

		/// <summary>
		/// Called with the values calculated from buffers, for properties whose value follows the
		/// realtime buffer.
		/// </summary>
		protected virtual void HandleStuffForEventsWhenUsingIsUpdateByRealtimeBuffer(List<double> result)
		{
		}

		/// <summary>
		/// Puts functions that keep state between points (e.g. moving averages) back into their
		/// starting state.
		/// </summary>
		public void Reset()
		{
			foreach (IFunction<double, double> function in _functions)
			{
				IReset reset = function as IReset;
				if (reset != null)
					reset.Reset();
			}
		}
		#endregion

		#region events
		public event ValueChangeEventHandler ValueChanged
		{
			add { _valueChanged += value; }
			remove { _valueChanged -= value; }
		}

		/// <summary>
		/// Raises <see cref="ValueChanged"/> for a value set from outside (e.g. a value read by a
		/// device).
		/// </summary>
		public void FireValueChangedEvent(ValueChangeEventArgs e)
		{
			OnValueChanged(e);
		}

		protected virtual void OnValueChanged(ValueChangeEventArgs e)
		{
			ValueChangeEventHandler handler = _valueChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		public override string ToString()
		{
			return RoleUri;
		}
	}
}
