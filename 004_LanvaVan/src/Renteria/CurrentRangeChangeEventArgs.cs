using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	#region class CurrentRangeChangeEventArgs

	/// <summary>
	/// Event arguments passed to a <see cref="PreCurrentRangeChangeFunctionality.CurrentRangeChanged">event</see> that is raised
	/// prior to changing the current range, or a <see cref="PostCurrentRangeChangeFunctionality.CurrentRangeChanged">event</see> that
	/// is raised after changing the current range.
	/// </summary>
	public class CurrentRangeChangeEventArgs : EventArgs
	{
		/// <summary>
		/// This default is always overwritten by the constructor, since it is the only one.
		/// </summary>
		private LanvaVan.Utils.CurrentRange _value = LanvaVan.Utils.CurrentRange.CR10_1mA;

		/// <summary>
		/// Constructor that set the passed value.
		/// </summary>
		/// <param name="value">The value of the CurrentRange</param>
		public CurrentRangeChangeEventArgs( LanvaVan.Utils.CurrentRange value )
		{
			_value = value;
		}

		/// <summary>
		/// Gets and sets the CurrentRange
		/// </summary>
		public LanvaVan.Utils.CurrentRange CurrentRange
		{
			get
			{
				return _value;
			}
			// Settable so a handler may replace the range passed on to later handlers or the
			// raiser.
			set
			{
				_value = value;
			}
		}
	}
	#endregion
}
