using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The digital I/O module (DIO24/DIO48): two connectors P1 and P2 with ports A, B and C. Its
	/// named values are "&lt;connector&gt;.&lt;port&gt;:Direction", ":Write" and ":Read", e.g.
	/// "P1.A:Write".
	/// </summary>
	[Serializable]
	public class HDio : HRenteriaModuleBase, IGetSetValueDescriptor
	{
		public HDio(int index)
			: base(index)
		{
		}

		public HDio()
			: this(0)
		{
		}

		protected HDio(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override RenteriaModule RenteriaModule
		{
			get { return RenteriaModule.DIO48; }
		}

		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Dio;
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new Dio(fcl);
		}

		public Dio Dio
		{
			get { return EObjectBase as Dio; }
		}

		/// <summary>
		/// The connectors this module has.
		/// </summary>
		protected virtual DioGroup[] Connectors
		{
			get { return new DioGroup[] { DioGroup.P1, DioGroup.P2 }; }
		}

		/// <summary>
		/// Initializes the connectors with all ports as inputs.
		/// </summary>
		protected override void OnInitialize()
		{
			foreach (DioGroup connector in Connectors)
				Dio.GetDioConnector(connector).Initialize();
		}

		public override string ToString()
		{
			return "HDio";
		}

		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new DioGetSetValueDescriptor(this);
		}

		/// <summary>
		/// The (connector, port, function) triples of the values the module supports.
		/// </summary>
		internal virtual IEnumerable<Tuple<DioGroup, DioPorts, int>> SupportedValues()
		{
			DioPorts[] ports = { DioPorts.Port_A, DioPorts.Port_B, DioPorts.Port_C, DioPorts.Port_C_Upper, DioPorts.Port_C_Lower };
			foreach (DioGroup connector in Connectors)
			{
				foreach (DioPorts port in ports)
				{
					yield return Tuple.Create(connector, port, Dio.Function_Direction);
					yield return Tuple.Create(connector, port, Dio.Function_Write);
					yield return Tuple.Create(connector, port, Dio.Function_Read);
				}
			}
		}

		/// <summary>
		/// Values of a DIO module, named "&lt;connector&gt;.&lt;port&gt;:&lt;function&gt;".
		/// </summary>
		public class DioGetSetValueDescriptor : GetSetValueDescriptor
		{
			public DioGetSetValueDescriptor(HDio dio)
				: base(dio)
			{
			}

			private HDio HDio
			{
				get { return Target as HDio; }
			}

			public static string ConnectorName2String(DioGroup connector)
			{
				return connector.ToString();
			}

			/// <summary>
			/// "A", "B", "C", "C_Upper" or "C_Lower".
			/// </summary>
			public static string PortName2String(DioPorts port)
			{
				return port.ToString().Substring("Port_".Length);
			}

			private static string FunctionName(int function)
			{
				switch (function)
				{
					case Dio.Function_Direction: return "Direction";
					case Dio.Function_Write: return "Write";
					case Dio.Function_Read: return "Read";
					default: throw new ArgumentOutOfRangeException("function");
				}
			}

			public static string ValueName(DioGroup connector, DioPorts port, int function)
			{
				return string.Format("{0}.{1}:{2}", ConnectorName2String(connector), PortName2String(port), FunctionName(function));
			}

			public override GetSetValues GetSetValues()
			{
				GetSetValues values = new GetSetValues();
				foreach (Tuple<DioGroup, DioPorts, int> v in HDio.SupportedValues())
				{
					string name = ValueName(v.Item1, v.Item2, v.Item3);
					if (v.Item3 == Dio.Function_Direction)
						values.Add(new GetSetValueDioPortDirection(HDio, v.Item1, v.Item2, name, DioPortDirection.Input));
					else
						values.Add(new GetSetValueDioByte(HDio, v.Item1, v.Item2, v.Item3, name, 0)
						{
							ReadWriteMode = v.Item3 == Dio.Function_Read ? GetSetValue.EnumReadWriteMode.Read : GetSetValue.EnumReadWriteMode.Write
						});
				}
				return values;
			}

			public override int GetValueID(string name)
			{
				foreach (Tuple<DioGroup, DioPorts, int> v in HDio.SupportedValues())
				{
					if (ValueName(v.Item1, v.Item2, v.Item3) == name)
						return Dio.GetValueId(v.Item1, v.Item2, v.Item3);
				}
				return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				List<string> names = new List<string>();
				foreach (Tuple<DioGroup, DioPorts, int> v in HDio.SupportedValues())
					names.Add(ValueName(v.Item1, v.Item2, v.Item3));
				return names;
			}

			/// <summary>
			/// A port value is supported by its connector, port and function, whatever its name (the
			/// pulse options name their writes "WriteByte").
			/// </summary>
			public override bool SupportsValue(GetSetValue gsv)
			{
				GetSetValueDioByte dioByte = gsv as GetSetValueDioByte;
				if (dioByte == null || !Equals(gsv.Target, HDio))
					return base.SupportsValue(gsv);
				return HDio.SupportedValues().Contains(Tuple.Create(dioByte.ConnectorName, dioByte.PortName, dioByte.Function));
			}

			/// <summary>
			/// Directions are applied before the values written to the ports.
			/// </summary>
			public override int GetExecutionRanking(GetSetValue gsv)
			{
				if (gsv is GetSetValueDioPortDirection)
					return -1;
				return base.GetExecutionRanking(gsv);
			}
		}
	}

	/// <summary>
	/// The DIO of a Systat instrument: one connector (P1, which P2 shares) with port A as output
	/// and port B as input, each 4 bits wide.
	/// </summary>
	[Serializable]
	public class HDioSystat : HDio
	{
		public HDioSystat(int index)
			: base(index)
		{
		}

		public HDioSystat()
			: this(0)
		{
		}

		protected HDioSystat(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override RenteriaModule RenteriaModule
		{
			get { return RenteriaModule.DioSystat; }
		}

		protected override DioGroup[] Connectors
		{
			get { return new DioGroup[] { DioGroup.P1 }; }
		}

		internal override IEnumerable<Tuple<DioGroup, DioPorts, int>> SupportedValues()
		{
			yield return Tuple.Create(DioGroup.P1, DioPorts.Port_A, Dio.Function_Write);
			yield return Tuple.Create(DioGroup.P1, DioPorts.Port_B, Dio.Function_Read);
		}

		public override string ToString()
		{
			return "HDioSystat";
		}
	}

	/// <summary>
	/// A value of one port of a DIO connector. The value id follows from connector, port and
	/// function (<see cref="Dio.GetValueId(DioGroup, DioPorts, int)"/>), so changing the connector
	/// or port readdresses the value.
	/// </summary>
	[Serializable]
	public abstract class GetSetValueDio<T> : GetSetValue<T>
	{
		private DioGroup _connectorName;
		private DioPorts _portName;
		private readonly int _function;

		protected GetSetValueDio(HDio target, DioGroup connector, DioPorts port, int function, string name)
			: base(target, Dio.GetValueId(connector, port, function), name)
		{
			_connectorName = connector;
			_portName = port;
			_function = function & 0x0F;
		}

		internal int Function
		{
			get { return _function; }
		}

		public DioGroup ConnectorName
		{
			get { return _connectorName; }
			internal set
			{
				_connectorName = value;
				ValueId = Dio.GetValueId(_connectorName, _portName, _function);
			}
		}

		public DioPorts PortName
		{
			get { return _portName; }
			internal set
			{
				_portName = value;
				ValueId = Dio.GetValueId(_connectorName, _portName, _function);
			}
		}
	}

	/// <summary>
	/// The byte written to or read from a DIO port.
	/// </summary>
	[Serializable]
	public class GetSetValueDioByte : GetSetValueDio<byte>
	{
		public GetSetValueDioByte(HDio target, DioGroup connector, DioPorts port, int function, string name, byte value)
			: base(target, connector, port, function, name)
		{
			ValueT = value;
		}

		protected override byte ConvertTo(EmbValue e)
		{
			return e.byteVal;
		}

		protected override EmbValue ConvertFrom(byte value)
		{
			return new EmbValue(value);
		}
	}

	/// <summary>
	/// The direction of a DIO port, exchanged as the firmware's direction code.
	/// </summary>
	[Serializable]
	public class GetSetValueDioPortDirection : GetSetValueDio<DioPortDirection>
	{
		public GetSetValueDioPortDirection(HDio target, DioGroup connector, DioPorts port, string name, DioPortDirection value)
			: base(target, connector, port, Dio.Function_Direction, name)
		{
			ValueT = value;
		}

		protected override DioPortDirection ConvertTo(EmbValue e)
		{
			return DioPortDirectionConvert.ToNet((DioPortDirectionConvert.DIO_PORT_DIRECTION)e.intVal);
		}

		protected override EmbValue ConvertFrom(DioPortDirection value)
		{
			return new EmbValue((int)DioPortDirectionConvert.ToAdk(value));
		}
	}
}
