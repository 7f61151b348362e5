/*
 * Exposes the integer value slots 50, 51 and 52 as read/write properties that go straight through
 * the inherited GetValue and SetValue. FHLevel writes the fast interval factor while syncing, and
 * writes list handles into the other two slots when creating sub components, setting them back to
 * 0 on release.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.FunctionHandlers
{
    internal class EFHLevel : EFunctionHandler
    {
		#region Constructors

        public EFHLevel(int functionId, FunctionCallLayer fcl)
			: base(functionId, fcl)
		{

		}

		#endregion

		#region Value indexes

        private const int ValueIndexFastIntervalFactor = 50;
        private const int ValueIndexCalcDerivatives = 51;
        private const int ValueIndexThresholds = 52;

		#endregion

		#region Value methods

		/// <summary>
		/// Determine factor how many times to sample normal intervaltime before sampling fast time
		/// </summary>
		public int FastIntervalFactor
		{
			get
			{
				return GetValue(ValueIndexFastIntervalFactor).IntValue;
			}
			set
			{
                SetValue(ValueIndexFastIntervalFactor, value);
			}
		}
        
		/// <summary>
		/// Holds a handle rather than the list itself; FHLevel sets it to a LinkedListEmb handle
		/// and writes 0 before releasing that list.
		/// </summary>
		public int CalcDerivativesHandle
        {
            get { return GetValue(ValueIndexCalcDerivatives).IntValue; }
            set { SetValue(ValueIndexCalcDerivatives, value); }
        }

        public int ThresholdsHandle
        {
            get { return GetValue(ValueIndexThresholds).IntValue; }
            set { SetValue(ValueIndexThresholds, value); }
        }

		#endregion
	}
}
