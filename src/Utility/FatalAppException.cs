using System;
using System.Runtime.Serialization;

namespace Eltatra.Utility {
	/// <summary>
	/// Exception that means something went horribly wrong in the application and
	/// a process reboot is needed.
	/// </summary>
	[Serializable]
	public class FatalAppException : ApplicationException {

		/// <summary>
		/// Basic Constructor.
		/// </summary>
		public FatalAppException() : base() { }

		/// <summary>
		/// Basic constructor with message.
		/// </summary>
		public FatalAppException(string message) : base(message) { }

		/// <summary>
		/// Basic Constructor with message and inner exception.
		/// </summary>
		public FatalAppException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		protected FatalAppException(SerializationInfo info, StreamingContext context) : base(info, context) { }

	}
}
