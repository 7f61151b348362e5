using System;
using System.Globalization;

namespace LanvaVan.Maths.Fit
{
	/// <summary>
	/// A parameter of a fitted model: its start value, the fitted value with its estimated error,
	/// and its limits. Until a fit sets Value (or after Reset), Value is the start value.
	/// </summary>
	[Serializable]
	public class FitParameter
	{
		/// <summary>
		/// Whether the user limits LowerLimit and UpperLimit are checked in the editor.
		/// </summary>
		public enum enumUserLimitsApplied
		{
			None,
			UIUX
		}

		private double _value;
		private bool _fitted;

		/// <summary>
		/// A parameter named name with its start value and unit; absoluteLowerLimit and
		/// absoluteUpperLimit bound every value the parameter can take, lowerLimit and upperLimit
		/// are the user limits within them.
		/// </summary>
		public FitParameter(string name, double startValue, string unit,
			double absoluteLowerLimit, double absoluteUpperLimit, double lowerLimit, double upperLimit)
		{
			Name = name;
			Unit = unit;
			AbsoluteLowerLimit = absoluteLowerLimit;
			AbsoluteUpperLimit = absoluteUpperLimit;
			LowerLimit = lowerLimit;
			UpperLimit = upperLimit;
			StartValue = startValue;
			Format = "{0:G5} {1}";
			UserLimitsApplied = enumUserLimitsApplied.None;
		}

		public string Name { get; set; }

		public string Unit { get; set; }

		/// <summary>
		/// Composite format for ToString: {0} is the value, {1} the unit.
		/// </summary>
		public string Format { get; set; }

		public double StartValue { get; set; }

		/// <summary>
		/// The fitted value; the start value while the parameter is not fitted. Setting it marks
		/// the parameter fitted; the value is kept within the absolute limits.
		/// </summary>
		public double Value
		{
			get { return _fitted ? _value : StartValue; }
			set
			{
				_value = Math.Min(Math.Max(value, AbsoluteLowerLimit), AbsoluteUpperLimit);
				_fitted = true;
			}
		}

		/// <summary>
		/// True once a value has been set since construction or the last Reset.
		/// </summary>
		public bool Fitted
		{
			get { return _fitted; }
		}

		/// <summary>
		/// Estimated error of the fitted value, in percent of the value.
		/// </summary>
		public double EstimatedError { get; set; }

		/// <summary>
		/// A fixed parameter keeps its value during a fit.
		/// </summary>
		public bool Fixed { get; set; }

		public double AbsoluteLowerLimit { get; private set; }

		public double AbsoluteUpperLimit { get; private set; }

		public double LowerLimit { get; set; }

		public double UpperLimit { get; set; }

		public enumUserLimitsApplied UserLimitsApplied { get; set; }

		/// <summary>
		/// The start value is an input parameter of the fit command.
		/// </summary>
		public bool UseAsInputParameter { get; set; }

		/// <summary>
		/// The fitted value is an output parameter of the fit command.
		/// </summary>
		public bool UseAsOutputParameter { get; set; }

		/// <summary>
		/// Drops the fitted value and its error, so Value is the start value again.
		/// </summary>
		public void Reset()
		{
			_fitted = false;
			_value = StartValue;
			EstimatedError = 0.0;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, Format, Value, Unit).Trim();
		}
	}
}
