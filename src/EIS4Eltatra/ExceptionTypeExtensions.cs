using System.ComponentModel;

namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Text of an ExceptionType for the user.
	/// </summary>
	public static class ExceptionTypeExtensions
	{
		/// <summary>
		/// The value's Description, or its name when it has none.
		/// </summary>
		public static string ToDescription(this ExceptionType type)
		{
			var field = typeof(ExceptionType).GetField(type.ToString());
			var attributes = field == null ? new object[0] : field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length > 0 ? ((DescriptionAttribute)attributes[0]).Description : type.ToString();
		}
	}
}
