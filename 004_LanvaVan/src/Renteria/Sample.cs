using System;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Abstract class defines a Sample.
	/// </summary>
	/// @ingroup model
	[Serializable]
	public abstract class Sample : ISample{
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public abstract double Value{ get; }

		/// <summary>
		/// Convert this instance to an Byte Array data.
		/// </summary>
		/// <returns></returns>
		public abstract byte[] ToByteArray();

	}
}
