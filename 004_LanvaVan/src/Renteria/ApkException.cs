using System;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Error raised by the host side of the instrument (the Apk layers and the host objects) or
	/// reported back by the embedded controller as an <see cref="EmbRetVal"/>.
	/// </summary>
	[Serializable]
	public class ApkException : Exception
	{
		private readonly EmbRetVal _embRetVal = EmbRetVal.E_DEFAULT_INIT;

		public ApkException()
		{
		}

		public ApkException(string message)
			: base(message)
		{
		}

		public ApkException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public ApkException(string message, EmbRetVal embRetVal)
			: base(message)
		{
			_embRetVal = embRetVal;
			HResult = unchecked((int)embRetVal);
		}

		protected ApkException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_embRetVal = (EmbRetVal)info.GetUInt32("EmbRetVal");
		}

		/// <summary>
		/// The code returned by the embedded controller; E_DEFAULT_INIT when the error did not come
		/// from the embedded side.
		/// </summary>
		public EmbRetVal EmbRetVal
		{
			get { return _embRetVal; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("EmbRetVal", (uint)_embRetVal);
		}

		/// <summary>
		/// Creates the exception that belongs to an error code returned by the embedded controller:
		/// codes with their own meaning get their own exception type, so callers can catch them.
		/// </summary>
		public static ApkException CreateException(string message, EmbRetVal embRetVal)
		{
			switch (embRetVal)
			{
				case EmbRetVal.E_FLUSH_FUNCTIONBLOCK:
					return new FlushFunctionBlockException(message, embRetVal);
				case EmbRetVal.E_STATUS_DENIES_ACCESS:
					return new ModuleStatusDeniesAccessException(message, embRetVal);
				case EmbRetVal.E_TIMEOUT:
					return new EmbeddedTimeoutException(message, embRetVal);
				default:
					return new ApkException(message, embRetVal);
			}
		}

		/// <summary>
		/// Creates the exception for a COM error: its error code is the code of the embedded
		/// controller.
		/// </summary>
		public static ApkException CreateException(string message, System.Runtime.InteropServices.COMException comException)
		{
			return CreateException(message, (EmbRetVal)unchecked((uint)comException.ErrorCode));
		}
	}

	/// <summary>
	/// The host object is used while it has no connection with the instrument.
	/// </summary>
	[Serializable]
	public class ApkExceptionNotConnected : ApkException
	{
		public ApkExceptionNotConnected()
			: base("Not connected to the instrument.")
		{
		}

		public ApkExceptionNotConnected(string message)
			: base(message)
		{
		}

		protected ApkExceptionNotConnected(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The host object has no embedded object connected to it.
	/// </summary>
	[Serializable]
	public class ApkExceptionEObjectNotConnected : ApkException
	{
		public ApkExceptionEObjectNotConnected()
			: base("Embedded object not connected.")
		{
		}

		public ApkExceptionEObjectNotConnected(string message)
			: base(message)
		{
		}

		protected ApkExceptionEObjectNotConnected(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The electrochemical interface does not support the requested host object.
	/// </summary>
	[Serializable]
	public class ApkExceptionHEIObjectNotSupported : ApkException
	{
		public ApkExceptionHEIObjectNotSupported()
			: base("Object not supported by the electrochemical interface.")
		{
		}

		public ApkExceptionHEIObjectNotSupported(string message)
			: base(message)
		{
		}

		protected ApkExceptionHEIObjectNotSupported(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// A parameter is looked up in a dictionary that does not hold it.
	/// </summary>
	[Serializable]
	public class ApkExceptionParameterNotInDictionary : ApkException
	{
		public ApkExceptionParameterNotInDictionary(string message)
			: base(message)
		{
		}

		protected ApkExceptionParameterNotInDictionary(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The embedded controller did not take the function block in time (E_FLUSH_FUNCTIONBLOCK).
	/// </summary>
	[Serializable]
	public class FlushFunctionBlockException : ApkException
	{
		public FlushFunctionBlockException(string message, EmbRetVal embRetVal)
			: base(message, embRetVal)
		{
		}

		protected FlushFunctionBlockException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The embedded controller ran out of time carrying out a call (E_TIMEOUT).
	/// </summary>
	[Serializable]
	public class EmbeddedTimeoutException : ApkException
	{
		public EmbeddedTimeoutException(string message, EmbRetVal embRetVal)
			: base(message, embRetVal)
		{
		}

		protected EmbeddedTimeoutException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The module's hardware status refuses the access (E_STATUS_DENIES_ACCESS), e.g. an external
	/// switch is off.
	/// </summary>
	[Serializable]
	public class ModuleStatusDeniesAccessException : ApkException
	{
		public ModuleStatusDeniesAccessException(string message, EmbRetVal embRetVal)
			: base(message, embRetVal)
		{
		}

		protected ModuleStatusDeniesAccessException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// A surrogate (a stand-in for an object that could not be found on deserialization) is asked
	/// to do what only the real object can do.
	/// </summary>
	[Serializable]
	public class SurrogateException : ApkException
	{
		public SurrogateException(string message)
			: base(message)
		{
		}

		protected SurrogateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// The instrument did not answer within the time-out.
	/// </summary>
	[Serializable]
	public class USBTimeoutException : ApkException
	{
		private readonly TimeSpan _timeoutPeriod = TimeSpan.Zero;

		public USBTimeoutException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// The instrument has not answered for <paramref name="timeoutPeriod"/>.
		/// </summary>
		public USBTimeoutException(TimeSpan timeoutPeriod)
			: base(string.Format("Timeout: no answer from the device for {0:0.0} s.", timeoutPeriod.TotalSeconds))
		{
			_timeoutPeriod = timeoutPeriod;
		}

		protected USBTimeoutException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_timeoutPeriod = (TimeSpan)info.GetValue("TimeoutPeriod", typeof(TimeSpan));
		}

		/// <summary>
		/// How long the instrument has not answered (zero when not known).
		/// </summary>
		public TimeSpan TimeoutPeriod
		{
			get { return _timeoutPeriod; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("TimeoutPeriod", _timeoutPeriod);
		}
	}

	/// <summary>
	/// Result of a host-side release: OK means the embedded object was released.
	/// </summary>
	public enum ApkErrorId
	{
		OK = 0,
	}
}
