using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The power of an electrochemical interface: potential times current (W). The embedded
	/// controller calculates it from the two connected properties (EI group, CreateCalcPower); the
	/// host calculates the same from the source values.
	/// </summary>
	[Serializable]
	public class HCalcPowerProperty : HCalcEmbeddedProperty
	{
		private HCalcPowerProperty()
		{
		}

		public HCalcPowerProperty(HEIObjectBase propertyProvider, HCalcProperty potential, HCalcProperty current)
			: base(propertyProvider, null, 1.0f, 0.0f, -1, "Power", "W")
		{
			// Index 0 is the potential and index 1 the current, the order the embedded call takes.
			SourceProperties.Add(potential);
			SourceProperties.Add(current);
			Functions.Add(new TwoSourceFunction(false));
			// The function applies multiplier and offset like the polynomial type 0 does.
			_functionType = 0;
		}

		protected HCalcPowerProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			CreateSubComponents(fcl);
			EObjectBase = TwoSourceFunction.CreateEmbedded(SourceProperties, FGH.EI.FunctionId.CreateCalcPower, fcl);
			return 1;
		}
	}

	/// <summary>
	/// The resistance of an electrochemical interface: potential divided by current (Ω). The
	/// embedded controller calculates it from the two connected properties (EI group,
	/// CreateCalcResistance); the host calculates the same from the source values.
	/// </summary>
	[Serializable]
	public class HCalcResistanceProperty : HCalcEmbeddedProperty
	{
		private HCalcResistanceProperty()
		{
		}

		public HCalcResistanceProperty(HEIObjectBase propertyProvider, HCalcProperty potential, HCalcProperty current)
			: base(propertyProvider, null, 1.0f, 0.0f, -1, "Resistance", "Ω")
		{
			SourceProperties.Add(potential);
			SourceProperties.Add(current);
			Functions.Add(new TwoSourceFunction(true));
			_functionType = 0;
		}

		protected HCalcResistanceProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			CreateSubComponents(fcl);
			EObjectBase = TwoSourceFunction.CreateEmbedded(SourceProperties, FGH.EI.FunctionId.CreateCalcResistance, fcl);
			return 1;
		}
	}

	/// <summary>
	/// multiplier * (x0 * x1) + offset, or with division multiplier * (x0 / x1) + offset; the
	/// coefficients are {offset, multiplier} as in the other calculated properties.
	/// </summary>
	[Serializable]
	internal class TwoSourceFunction : Function<double, double>
	{
		private readonly bool _divide;

		public TwoSourceFunction(bool divide)
		{
			_divide = divide;
			Coefficients = new List<double> { 0.0, 1.0 };
		}

		public override double Value(double x)
		{
			return Coefficients[1] * x + Coefficients[0];
		}

		public override double Value(IList<double> x)
		{
			if (x == null || x.Count < 2)
				return double.NaN;
			return Value(_divide ? x[0] / x[1] : x[0] * x[1]);
		}

		/// <summary>
		/// Creates the embedded property from the handles of the two connected sources; the call
		/// returns the new handle in its third argument, 0 when nothing was made.
		/// </summary>
		internal static EObjectBase CreateEmbedded(IList<HProperty> sources, int functionId, FunctionCallLayer fcl)
		{
			HCalcProperty first = sources[0] as HCalcProperty;
			HCalcProperty second = sources[1] as HCalcProperty;
			if (first == null || first.EObjectBase == null || second == null || second.EObjectBase == null)
				throw new InvalidOperationException("Create embedded source properties first.");

			int handle = 0;
			object[] args = { first.Handle, second.Handle, handle };
			fcl.CallEmbeddedFunction(FGH.EI.GroupId, (short)functionId, ref args);
			handle = Convert.ToInt32(args[2]);
			if (handle == 0)
				throw new ApkException(string.Format("Embedded calculated property (function {0}) not created", functionId));
			return new ECalcProperty(handle, fcl);
		}
	}
}
