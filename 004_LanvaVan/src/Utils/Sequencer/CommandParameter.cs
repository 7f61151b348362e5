using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// A parameter slot of a command. The value itself lives in the IParameter behind it
	/// (Parameter); linking makes this slot use the IParameter of another command's slot, so both
	/// read and write one value.
	/// </summary>
	[Serializable]
	public class CommandParameter : ICommandParameter, IDeserializationCallback
	{
		private string _name;
		private string _propertyName;
		private string _text;
		private string _unit = string.Empty;
		private IParameterDirection _direction = IParameterDirection.In;
		private ParameterType _parameterType = ParameterType.None;
		private IExecCommand _parent;
		private IParameter _parameter;
		private bool _copyUnitWhenLinking;
		private bool _autoLinkNeeded;
		private List<string> _autoLink = new List<string>();

		/// <summary>
		/// Handlers are not serialized; OnDeserialization attaches this slot to its IParameter again.
		/// </summary>
		[NonSerialized]
		protected ValueChangeEventHandler _valueChangedEventHandler;

		[NonSerialized]
		private ValueChangeEventHandler _textChangedEventHandler;

		#region Constructors

		public CommandParameter(string name, string propertyName)
			: this(name, propertyName, new ParameterObject())
		{
		}

		public CommandParameter(string name, string propertyName, string unit)
			: this(name, propertyName, new ParameterObject())
		{
			_unit = unit;
		}

		public CommandParameter(string name, string propertyName, IParameter parameter)
			: this(name, propertyName, parameter, IParameterDirection.In)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction)
			: this(name, propertyName, parameter, direction, ParameterType.None)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, string unit)
			: this(null, name, propertyName, parameter, IParameterDirection.In, unit, ParameterType.None)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, ParameterType parameterType)
			: this(null, name, propertyName, parameter, IParameterDirection.In, string.Empty, parameterType)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction, string unit)
			: this(null, name, propertyName, parameter, direction, unit, ParameterType.None)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction, ParameterType parameterType)
			: this(null, name, propertyName, parameter, direction, string.Empty, parameterType)
		{
		}

		public CommandParameter(string name, string propertyName, IParameter parameter, IParameterDirection direction, string unit, ParameterType parameterType)
			: this(null, name, propertyName, parameter, direction, unit, parameterType)
		{
		}

		public CommandParameter(IExecCommand parent, string name, string propertyName, IParameter parameter,
								IParameterDirection direction, string unit, ParameterType parameterType)
		{
			_parent = parent;
			_name = name;
			_propertyName = propertyName;
			_direction = direction;
			_unit = unit ?? string.Empty;
			_parameterType = parameterType;
			SetNewIParameter(parameter);
		}

		#endregion

		#region Names

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// The name of the command's property this slot stands for.
		/// </summary>
		public string PropertyName
		{
			get { return _propertyName; }
			set { _propertyName = value; }
		}

		/// <summary>
		/// The text shown for this slot; until one is set, the Name is shown.
		/// </summary>
		public string Text
		{
			get { return string.IsNullOrEmpty(_text) ? _name : _text; }
			set
			{
				if (_text == value)
					return;
				string oldText = _text;
				_text = value;
				OnTextChanged(new ValueChangeEventArgs(oldText, _text));
			}
		}

		public string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}

		public IParameterDirection Direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public ParameterType ParameterType
		{
			get { return _parameterType; }
			set { _parameterType = value; }
		}

		public IExecCommand Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// For example "Sequence.Cv.Scan rate" for a slot "Scan rate" of a command with Uri
		/// "Sequence.Cv".
		/// </summary>
		public string Uri
		{
			get
			{
				if (_parent != null)
					return _parent.Uri + "." + _name;
				return _name;
			}
		}

		#endregion

		#region Value

		/// <summary>
		/// The IParameter holding the value; setting it links this slot to that object.
		/// </summary>
		public virtual IParameter Parameter
		{
			get { return _parameter; }
			set { SetNewIParameter(value); }
		}

		/// <summary>
		/// The object the value is read from and written to.
		/// </summary>
		protected virtual IParameter DatasourceParameter
		{
			get { return Parameter; }
		}

		public object Value
		{
			get
			{
				IParameter p = DatasourceParameter;
				return p == null ? null : p.Value;
			}
			set { DatasourceParameter.Value = value; }
		}

		public double ValueAsDouble
		{
			get { return DatasourceParameter.ValueAsDouble; }
			set { DatasourceParameter.ValueAsDouble = value; }
		}

		public int ValueAsInt
		{
			get { return DatasourceParameter.ValueAsInt; }
			set { DatasourceParameter.ValueAsInt = value; }
		}

		public string ValueAsString
		{
			get { return DatasourceParameter.ValueAsString; }
			set { DatasourceParameter.ValueAsString = value; }
		}

		public bool ValueAsBoolean
		{
			get { return DatasourceParameter.ValueAsBoolean; }
			set { DatasourceParameter.ValueAsBoolean = value; }
		}

		/// <summary>
		/// Moves the ValueChanged subscription to the new IParameter and raises ValueChanged when
		/// the slot now holds another object.
		/// </summary>
		protected void SetNewIParameter(IParameter newParameter)
		{
			IParameter oldParameter = _parameter;
			if (ReferenceEquals(oldParameter, newParameter))
				return;

			if (oldParameter != null)
				oldParameter.ValueChanged -= Parameter_ValueChanged;

			_parameter = newParameter;

			if (_parameter != null)
				_parameter.ValueChanged += Parameter_ValueChanged;

			object oldValue = oldParameter == null ? null : oldParameter.Value;
			object newValue = _parameter == null ? null : _parameter.Value;
			OnValueChange(new ValueChangeEventArgs(oldValue, newValue));
		}

		private void Parameter_ValueChanged(object sender, ValueChangeEventArgs e)
		{
			OnValueChange(e);
		}

		#endregion

		#region Linking

		public bool CopyUnitWhenLinking
		{
			get { return _copyUnitWhenLinking; }
			set { _copyUnitWhenLinking = value; }
		}

		public bool AutoLinkNeeded
		{
			get { return _autoLinkNeeded; }
			set { _autoLinkNeeded = value; }
		}

		public List<string> AutoLink
		{
			get
			{
				if (_autoLink == null)
					_autoLink = new List<string>();
				return _autoLink;
			}
		}

		/// <summary>
		/// A slot takes a link only when the value flows into its command (In or InOut), and never
		/// from itself.
		/// </summary>
		public virtual bool CanLink(ICommandParameter sourceParameter)
		{
			if (sourceParameter == null || ReferenceEquals(sourceParameter, this))
				return false;
			return _direction == IParameterDirection.In || _direction == IParameterDirection.InOut;
		}

		/// <summary>
		/// From now on this slot shares the value object of the source. An output linked to an input
		/// links the way the data flows: the input takes this output's value (so one output feeds
		/// each input linked to it, whichever end the caller names first).
		/// </summary>
		public virtual void LinkTo(ICommandParameter sourceParameter)
		{
			if (_direction == IParameterDirection.Out && sourceParameter.Direction == IParameterDirection.In)
			{
				sourceParameter.LinkTo(this);
				return;
			}
			if (CopyUnitWhenLinking)
				Unit = sourceParameter.Unit;
			SetNewIParameter(sourceParameter.Parameter);
		}

		/// <summary>
		/// Gives this slot its own copy of the value it shared.
		/// </summary>
		public virtual void UnLink()
		{
			SetNewIParameter(CopyOf(Parameter));
		}

		public virtual void UnLink(object newValue)
		{
			IParameter p = CopyOf(Parameter);
			p.Value = newValue;
			SetNewIParameter(p);
		}

		private static IParameter CopyOf(IParameter parameter)
		{
			if (parameter == null)
				return new ParameterObject();
			if (parameter.GetType().IsSerializable)
			{
				try
				{
					using (MemoryStream ms = new MemoryStream())
					{
						BinaryFormatter bf = new BinaryFormatter();
						bf.Serialize(ms, parameter);
						ms.Position = 0;
						IParameter copy = bf.Deserialize(ms) as IParameter;
						if (copy != null)
							return copy;
					}
				}
				catch (SerializationException)
				{
				}
			}
			return new ParameterObject(parameter.Value);
		}

		/// <summary>
		/// The command holding the data this slot is linked to, or null.
		/// </summary>
		public ICommand GetDataParent(IExecCommand command)
		{
			return CommandModel.FindDataParent(command, this);
		}

		#endregion

		#region Events

		public event ValueChangeEventHandler ValueChanged
		{
			add { _valueChangedEventHandler += value; }
			remove { _valueChangedEventHandler -= value; }
		}

		public event ValueChangeEventHandler TextChanged
		{
			add { _textChangedEventHandler += value; }
			remove { _textChangedEventHandler -= value; }
		}

		protected void OnValueChange(ValueChangeEventArgs e)
		{
			if (_valueChangedEventHandler != null)
				_valueChangedEventHandler(this, e);
		}

		protected void OnTextChanged(ValueChangeEventArgs e)
		{
			if (_textChangedEventHandler != null)
				_textChangedEventHandler(this, e);
		}

		#endregion

		/// <summary>
		/// Attaches the slot to its IParameter's ValueChanged again after loading or cloning.
		/// </summary>
		public virtual void OnDeserialization(object sender)
		{
			if (_parameter != null)
			{
				_parameter.ValueChanged -= Parameter_ValueChanged;
				_parameter.ValueChanged += Parameter_ValueChanged;
			}
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
