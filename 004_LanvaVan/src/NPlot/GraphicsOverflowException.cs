/*
 * Declares a serializable exception whose three constructors pass any message and inner exception
 * to the base Exception.
 */
using System;

namespace LanvaVan.NPlot
{
	[Serializable]
	public class GraphicsOverflowException : Exception
	{
		/// <summary>
		/// Leaves the message to the base Exception's default text.
		/// </summary>
		public GraphicsOverflowException()
		{
		}

		public GraphicsOverflowException(string message) : base(message)
		{
		}

		public GraphicsOverflowException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
