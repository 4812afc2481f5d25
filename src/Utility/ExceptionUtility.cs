using System;

namespace Eltatra.Utility
{
	/// <summary>
	/// Helpers for reporting exceptions.
	/// </summary>
	public static class ExceptionUtility
	{
		/// <summary>
		/// The message of the innermost exception, which tells the cause, without stack traces.
		/// </summary>
		public static string GetDeepExceptionMessageOnly(Exception ex)
		{
			if (ex == null)
				return string.Empty;
			while (ex.InnerException != null)
				ex = ex.InnerException;
			return ex.Message;
		}
	}
}
