using System;
using System.Windows.Forms.Design;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Commands
{
	/// <summary>
	/// Exec command which uses a value of a signal as basis for an increment.
	/// </summary>
	[Serializable]
	public class ExecCommandIncrementParameterWithSignal : ExecCommandIncrementParameter
	{
		#region Member field
		/// <summary>
		/// CE is the fallback signal; its name is used in the error text and to recover the calc
		/// property on deserialization.
		/// </summary>
		private SystemSignal _systemSignal = SystemSignal.CE;
		private HCalcProperty _calcProperty;
		private double _factor = 1;
		#endregion

		#region Construction/serialization
		/// <summary>
		/// Default ctor
		/// </summary>
		public ExecCommandIncrementParameterWithSignal()
		{
			Name = LocalizedText = "ExecCommandIncrementParameterWithSignal";
			// Looks up the property by role on the default instrument, so constructing this
			// command requires that instrument to be available.
			_calcProperty = TheRenteria.DefaultInstance.GetInstrument().Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotential");
		}
		/// <summary>
		/// Called after deserialization
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		[Obsolete("Conversion from 1.5 to 1.6")]
		void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// For backward compatibility
			if (_calcProperty == null)
			{
				// An older serialized form held only the signal enum, so the calc property is
				// rebuilt from it.
				_calcProperty = TheRenteria.DefaultInstance.GetInstrument().Signals.CalcProperties[_systemSignal];
			}
		}
		/// <summary>
		/// Called before deserialization
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			// Factor is reset to 1 before field data is read, so a stream with no factor field
			// does not leave it at 0.
			_factor = 1.0;
		}
		#endregion

		#region Signal

		/// <summary>
		/// Gets or sets the calcproperty to use as a basis for the increment. -> The
		/// CalcProperty.Value == IncrementValue.
		/// </summary>
		public HCalcProperty CalcProperty
		{
			get { return _calcProperty; }
			set
			{
				_calcProperty = value;
				try
				{
					// A property whose name is not a SystemSignal keeps the previous
					// _systemSignal, which then only affects error messages.
					_systemSignal = EcoConvert.ConvertFromString<SystemSignal>(_calcProperty.Name);
				}
				catch
				{
					// problem setting systemsignal
				}
			}
		}

		/// <summary>
		/// Gets or sets the factor (default value is 1). The defined IncrementValue will be
		/// multiplied with this factor.
		/// </summary>
		public double Factor
		{
			get { return _factor; }
			set
			{
				_factor = value;
			}
		}
		#endregion

		#region Base class overrides

		/// <summary>
		/// Gets or sets the 'IncrementValue'. The number given here specifies the
		/// amount by which the data should increase. This value can be negative.
		/// </summary>
		/// <exception cref="NotSupportedException">
		/// Always thrown by the setter: the value is read-only here.
		/// </exception>
		public override double IncrementValue
		{
			get
			{
				// A missing or surrogate property throws when the value is read, which makes the
				// run fail rather than silently adding 0.
				if (_calcProperty == null || _calcProperty.IsSurrogate)
				{
					throw new ApplicationException(String.Format("Signal '{0}' not found or supported by current hardware.", _systemSignal));
				}
				// For example, a signal value of 0.2 with Factor -2 gives an increment of -0.4.
				return _calcProperty.Value * _factor;
			}
			set
			{

				throw new NotSupportedException("Cannot set increment value of command increment with signal");
			}
		}
		#endregion
	}
}
