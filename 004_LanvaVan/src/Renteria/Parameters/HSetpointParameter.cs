using System;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Parameters
{
	/// <summary>
	/// A setpoint value: a double parameter that also tells what the value is relative to, the
	/// reference potential (absolute) or the open circuit potential.
	/// </summary>
	[Serializable]
	public class HSetpointParameter : HDoubleParameter
	{
		private SetpointReference _relativeTo = SetpointReference.ReferencePotential;

		public HSetpointParameter(double value)
			: base(value)
		{
		}

		public HSetpointParameter(double value, SetpointReference relativeTo)
			: base(value)
		{
			_relativeTo = relativeTo;
		}

		public HSetpointParameter()
			: this(0.0)
		{
		}

		/// <summary>
		/// What the value is relative to.
		/// </summary>
		[System.ComponentModel.Category("Value")]
		public SetpointReference RelativeTo
		{
			get { return _relativeTo; }
			set { _relativeTo = value; }
		}

		public override object Clone()
		{
			return new HSetpointParameter(ValueAsDouble, RelativeTo);
		}

		/// <summary>
		/// Upgrades a command parameter that still holds a plain double parameter (older
		/// procedures) to a setpoint parameter relative to the reference potential. The new
		/// parameter takes over the old one's inner value, so value and links are kept.
		/// Other parameters are left alone.
		/// </summary>
		public static void ReplaceDoubleParameter(ICommandParameter commandParameter)
		{
			CommandHParameter hCommandParameter = commandParameter as CommandHParameter;
			if (hCommandParameter == null)
			{
				return;
			}
			HDoubleParameter oldParameter = hCommandParameter.HParameter as HDoubleParameter;
			if (oldParameter == null || oldParameter is HSetpointParameter)
			{
				return;
			}
			HSetpointParameter setpoint = new HSetpointParameter(oldParameter.ValueAsDouble);
			setpoint.LinkTo(oldParameter.InnerParameterObject);
			hCommandParameter.HParameter = setpoint;
		}

	}
}
