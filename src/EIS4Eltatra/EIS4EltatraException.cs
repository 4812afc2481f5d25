using System;

namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// A submission step that failed, with the zipped XML made before the failure, if any.
	/// </summary>
	public class EIS4EltatraException : Exception
	{
		public EIS4EltatraException(ExceptionType exceptionType, string message, string generatedZippedXmlFilePath = null, Exception inner = null)
			: base(message, inner)
		{
			ExceptionType = exceptionType;
			GeneratedZippedXmlFilePath = generatedZippedXmlFilePath;
		}

		public ExceptionType ExceptionType { get; set; }

		public string GeneratedZippedXmlFilePath { get; private set; }
	}
}
