using System;

using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Levels
{
	/// <summary>
	/// The simplest possible implementation of a level, has polltime and duration
	/// </summary>
	[Serializable]
	public class LevelShort : LevelItem
	{
		/// <summary>
		/// Create a LevelShort with a given duration and oltime
		/// </summary>
		/// <param name="duration">Duration</param>
		/// <param name="polltime">Pollintime</param>
		public LevelShort(double duration, uint polltime) : base(duration, polltime)
		{
			// The base constructor runs first and may set its own name; this line overrides it
			// with the value shown.
			this.Name = this.LocalizedText = "LevelShort";
		}

		/// <summary>
		/// Create a LevelShort with a time = 1 ms and pollintime = 100 ms
		/// </summary>
		public LevelShort() : this(0.001, 100)
		{
		}

		/// <summary>
		/// Create an ELevelShort
		/// </summary>
		/// <param name="fcl">The function call layer used</param>
		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			// The embedded counterpart is created from this override. Derived classes replace it
			// to add their own state.
			return new ELevelShort(fcl);
		}

		/// <summary>
		/// The connected instance of a embedded item
		/// </summary>
		internal ELevelShort ELevelShort
		{
			get
			{
				return this.EObjectBase as ELevelShort;
			}
		}
	}
}
