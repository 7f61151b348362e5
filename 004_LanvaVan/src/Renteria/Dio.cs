using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Embedded side of the digital I/O module (DIO group 11: New 18, GetValue 20, SetValue 21,
	/// Release 22). The module has two connectors, P1 and P2, each with the 8-bit ports A and B and
	/// port C, which can also be used as two 4-bit halves. A port value is addressed by
	/// <see cref="GetValueId"/>: connector in bits 8-11, port in bits 4-7 and the function in bits
	/// 0-3 (1 direction, 2 write, 3 read, 4 initialize the connector, 5 connector initialized).
	/// </summary>
	public class Dio : EmbObjectBase
	{
		internal const int Function_Direction = 1;
		internal const int Function_Write = 2;
		internal const int Function_Read = 3;
		internal const int Function_Initialize = 4;
		internal const int Function_IsInitialized = 5;

		internal const int Index_Get_DioType = 1;
		internal const int Index_Get_FunctionPointerGetValue = 200;
		internal const int Index_Get_FunctionPointerSetValue = 201;

		private DioConnector _p1;
		private DioConnector _p2;
		private DioConnector _p3;

		public Dio(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.Dio.GroupId, (short)FGH.Dio.FunctionId.SetValue, (short)FGH.Dio.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.Dio.FunctionId.New);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			ReleaseEmbeddedObject((short)FGH.Dio.FunctionId.Release);
		}

		/// <summary>
		/// The value id of a function on a port of a connector; port 0 addresses the connector.
		/// </summary>
		public static int GetValueId(DioGroup connector, DioPorts port, int function)
		{
			return ((int)connector << 8) | ((int)port << 4) | (function & 0x0F);
		}

		internal static int GetValueId(DioGroup connector, int function)
		{
			return ((int)connector << 8) | (function & 0x0F);
		}

		/// <summary>
		/// The kind of DIO the controller found (Dio24, Dio48 or the DIO of a Systat instrument).
		/// </summary>
		public DioType DioType
		{
			get { return (DioType)GetValue(Index_Get_DioType).intVal; }
		}

		public DioConnector P1
		{
			get
			{
				if (_p1 == null)
					_p1 = new DioConnector(this, DioGroup.P1);
				return _p1;
			}
		}

		public DioConnector P2
		{
			get
			{
				if (_p2 == null)
					_p2 = new DioConnector(this, DioGroup.P2);
				return _p2;
			}
		}

		public DioConnector P3
		{
			get
			{
				if (_p3 == null)
					_p3 = new DioConnector(this, DioGroup.P3);
				return _p3;
			}
		}

		public DioConnector GetDioConnector(DioGroup group)
		{
			return group == DioGroup.P1 ? P1 : group == DioGroup.P3 ? P3 : P2;
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerSetValue).intVal; }
		}
	}

	/// <summary>
	/// One connector (P1 or P2) of a <see cref="Dio"/> with its ports.
	/// </summary>
	public class DioConnector
	{
		private readonly Dio _dio;
		private readonly DioGroup _group;
		private readonly DioPort[] _ports;

		internal DioConnector(Dio dio, DioGroup group)
		{
			_dio = dio;
			_group = group;
			_ports = new DioPort[]
			{
				new DioPort(this, DioPorts.Port_A),
				new DioPort(this, DioPorts.Port_B),
				new DioPort(this, DioPorts.Port_C),
				new DioPort(this, DioPorts.Port_C_Upper),
				new DioPort(this, DioPorts.Port_C_Lower),
			};
		}

		internal Dio Dio
		{
			get { return _dio; }
		}

		public DioGroup DioGroup
		{
			get { return _group; }
		}

		public bool IsInitialized
		{
			get { return _dio.GetValue(Dio.GetValueId(_group, Dio.Function_IsInitialized)).intVal != 0; }
		}

		/// <summary>
		/// Initializes the connector with all ports as inputs.
		/// </summary>
		public void Initialize()
		{
			_dio.SetValue(Dio.GetValueId(_group, Dio.Function_Initialize), 0);
		}

		/// <summary>
		/// Initializes the connector and sets the directions of port A, port B and the two halves
		/// of port C.
		/// </summary>
		public void Initialize(DioPortDirection portA, DioPortDirection portB, DioPortDirection portCUpper, DioPortDirection portCLower)
		{
			Initialize();
			DioPortA.PortDirection = portA;
			DioPortB.PortDirection = portB;
			DioPortC_Upper.PortDirection = portCUpper;
			DioPortC_Lower.PortDirection = portCLower;
		}

		public DioPort DioPortA
		{
			get { return GetDioPort(DioPorts.Port_A); }
		}

		public DioPort DioPortB
		{
			get { return GetDioPort(DioPorts.Port_B); }
		}

		public DioPort DioPortC
		{
			get { return GetDioPort(DioPorts.Port_C); }
		}

		public DioPort DioPortC_Upper
		{
			get { return GetDioPort(DioPorts.Port_C_Upper); }
		}

		public DioPort DioPortC_Lower
		{
			get { return GetDioPort(DioPorts.Port_C_Lower); }
		}

		public DioPort GetDioPort(DioPorts port)
		{
			return Array.Find(_ports, p => p.Port == port);
		}

		/// <summary>
		/// All ports of the connector: A, B, C, upper and lower half of C.
		/// </summary>
		public DioPort[] DioPortArray
		{
			get { return (DioPort[])_ports.Clone(); }
		}
	}

	/// <summary>
	/// One port of a <see cref="DioConnector"/>: its direction and its byte (a half of port C
	/// uses the lower 4 bits).
	/// </summary>
	public class DioPort
	{
		private readonly DioConnector _connector;
		private readonly DioPorts _port;

		internal DioPort(DioConnector connector, DioPorts port)
		{
			_connector = connector;
			_port = port;
		}

		public DioPorts Port
		{
			get { return _port; }
		}

		public DioGroup DioGroup
		{
			get { return _connector.DioGroup; }
		}

		public DioPortDirection PortDirection
		{
			get { return DioPortDirectionConvert.ToNet((DioPortDirectionConvert.DIO_PORT_DIRECTION)_connector.Dio.GetValue(ValueId(Dio.Function_Direction)).intVal); }
			set { _connector.Dio.SetValue(ValueId(Dio.Function_Direction), (int)DioPortDirectionConvert.ToAdk(value)); }
		}

		/// <summary>
		/// Reading reads the port's input lines, writing sets its output lines.
		/// </summary>
		public byte Value
		{
			get { return _connector.Dio.GetValue(ValueId(Dio.Function_Read)).byteVal; }
			set { _connector.Dio.SetValue(ValueId(Dio.Function_Write), value); }
		}

		private int ValueId(int function)
		{
			return Dio.GetValueId(_connector.DioGroup, _port, function);
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}", DioGroup, HDio.DioGetSetValueDescriptor.PortName2String(_port));
		}
	}
}
