using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// The plain value holder behind a command parameter. Command parameters that are linked share
	/// one ParameterObject, so a value set through one of them is read through all.
	/// </summary>
	[Serializable]
	public class ParameterObject : IParameter
	{
		private object _value;

		/// <summary>
		/// Handlers are not serialized; a cloned or loaded parameter starts without subscribers.
		/// </summary>
		[NonSerialized]
		private ValueChangeEventHandler _valueChanged;

		public ParameterObject()
		{
		}

		public ParameterObject(object value)
		{
			_value = value;
		}

		public virtual object Value
		{
			get { return _value; }
			set
			{
				// ValueChanged is raised only on a real change, with the old and the new value.
				if (Equals(_value, value))
					return;
				object oldValue = _value;
				_value = value;
				OnValueChanged(new ValueChangeEventArgs(oldValue, _value));
			}
		}

		public int ValueAsInt
		{
			get { return Convert.ToInt32(Value); }
			set { Value = value; }
		}

		public double ValueAsDouble
		{
			get { return Convert.ToDouble(Value); }
			set { Value = value; }
		}

		public string ValueAsString
		{
			get { return Convert.ToString(Value); }
			set { Value = value; }
		}

		public bool ValueAsBoolean
		{
			get { return Convert.ToBoolean(Value); }
			set { Value = value; }
		}

		/// <summary>
		/// Walks the given command and its children and returns every command parameter that holds
		/// this object.
		/// </summary>
		public List<ICommandParameter> FindReferencedCommandParameters(IExecCommand c)
		{
			List<ICommandParameter> result = new List<ICommandParameter>();
			if (c == null)
				return result;
			if (c.CommandParameters13 != null)
			{
				foreach (ICommandParameter cp in c.CommandParameters13)
				{
					if (cp != null && ReferenceEquals(cp.Parameter, this))
						result.Add(cp);
				}
			}
			foreach (ICommand child in c.Commands)
			{
				IExecCommand execChild = child as IExecCommand;
				if (execChild != null)
					result.AddRange(FindReferencedCommandParameters(execChild));
			}
			return result;
		}

		public event ValueChangeEventHandler ValueChanged
		{
			add { _valueChanged += value; }
			remove { _valueChanged -= value; }
		}

		protected void OnValueChanged(ValueChangeEventArgs e)
		{
			if (_valueChanged != null)
				_valueChanged(this, e);
		}

		public override string ToString()
		{
			return Convert.ToString(_value);
		}
	}

	/// <summary>
	/// A ParameterObject that keeps its value as T: a value of another type is converted to T
	/// when it is set.
	/// </summary>
	[Serializable]
	public class ParameterObject<T> : ParameterObject, IParameter<T>
	{
		public ParameterObject()
			: base(default(T))
		{
		}

		public ParameterObject(T value)
			: base(value)
		{
		}

		public override object Value
		{
			get { return base.Value; }
			set { base.Value = ConvertToT(value); }
		}

		public T ValueAsT
		{
			get
			{
				object value = base.Value;
				return value == null ? default(T) : (T)value;
			}
			set { base.Value = value; }
		}

		private static object ConvertToT(object value)
		{
			if (value == null || value is T)
				return value;
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (target.IsEnum)
			{
				if (value is string)
					return Enum.Parse(target, (string)value);
				return Enum.ToObject(target, value);
			}
			TypeConverter converter = TypeDescriptor.GetConverter(target);
			if (converter.CanConvertFrom(value.GetType()))
				return converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);
			if (value is IConvertible)
				return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
			return (T)value;
		}
	}
}
