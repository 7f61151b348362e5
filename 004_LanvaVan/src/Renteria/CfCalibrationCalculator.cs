using System;
using System.ComponentModel.Design;
using LanvaVan.Maths;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	#region class CfCalibrationCalculator

	/// <summary>
	/// Implements all calculations necessary for a Renteria CF calculation.
	/// </summary>
	[Serializable]
	public class CfCalibrationCalculator
	{
		#region construction

		/// <summary>
		/// Default constructor, uses default renteria instance as instrument to retrieve values from.
		/// </summary>
		public CfCalibrationCalculator()
			: this( TheRenteria.DefaultInstance.GetMainElectrochemicalInterface() )
		{
		}

		/// <summary>
		/// Constructor that takes the electrochemical interface as parameter.
		/// </summary>
		/// <param name="hei">The hei to use when performing calculations.</param>
		public CfCalibrationCalculator( HEI hei )
		{
			HEI = hei;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Does the compensation of the current follower-introduced errors, for the C1 and C2 case
		/// </summary>
		/// <param name="z">measured complex impedance</param>
		/// <param name="frequency">frequency</param>
		/// <param name="currentRange">CurrentRange</param>
		/// <returns>compensated impedance</returns>
		public Complex CalcC1C2Compensation( Complex z, double frequency, CurrentRange currentRange )
		{
			// C1 must be removed before C2; the C2 step works on the admittance of the already
			// C1-corrected impedance.
			Complex result = z;
			result = CalcC1Compensation( result, frequency, currentRange );
			result = CalcC2Compensation( result, frequency );
			return result;
		}

		private Complex CalcC1Compensation( Complex z, double frequency, CurrentRange currentRange )
		{
			// C1 is scaled by the range multiplier, so its effect depends on the selected current
			// range.
			double irMultiplier = CurrentRangeConverter.ConvertToMultiplier( currentRange );
			double c1 = HEI.FindSignalModuleCurrentRangeProperties( currentRange )
							.CurrentFollowerC1.DblValue;

			// Divides by 1 + j*2*pi*f*C1/multiplier; at zero frequency the denominator is 1 and z
			// is unchanged.
			Complex denominator = new Complex( 1.0, 2.0 * Math.PI * frequency * c1 / irMultiplier );
			return z / denominator;
		}

		private Complex CalcC2Compensation( Complex z, double frequency )
		{
			double c2 = HEI.GetSignalModuleProperties().CurrentFollowerC2.DblValue;

			Complex denominator2 = new Complex( 0.0, 2.0 * Math.PI * frequency * c2 );
			// Subtracts the parallel C2 admittance j*2*pi*f*C2; a zero z or a zero corrected
			// admittance makes the division degenerate.
			Complex conductivity_corrected = ( 1.0 / z ) - denominator2;
			return ( 1.0 / conductivity_corrected );
		}

		#endregion

		#region properties

		public HEI HEI
		{
			get
			{
				return _hei;
			}
			set
			{
				_hei = value;
			}
		}

		#endregion

		#region private

		private HEI _hei;

		#endregion
	}

	#endregion
}
