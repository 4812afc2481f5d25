/*
 * Reads and writes comma-separated text. EltatraCsvParser passes each constructor straight to
 * CommaSeparatedFileParser and only changes how a column string becomes a typed value. CsvUtility
 * builds one output line from values and quotes the fields that need it.
 */
using System;
using System.IO;
using System.Text;
using Windsor.Commons.Core;
using System.Linq;


namespace Eltatra.Utility{
	public class EltatraCsvParser : CommaSeparatedFileParser {
		public EltatraCsvParser(Stream stream)
			: base(stream)
		{
		}

		public EltatraCsvParser(TextReader reader)
			: base(reader)
		{
		}

		public EltatraCsvParser(string path)
			: base(path)
		{
		}

		public EltatraCsvParser(Stream stream, Encoding defaultEncoding)
			: base(stream, defaultEncoding)
		{
		}

		public EltatraCsvParser(string path, Encoding defaultEncoding)
			: base(path, defaultEncoding)
		{
		}

		public EltatraCsvParser(Stream stream, Encoding defaultEncoding, bool detectEncoding)
			: base(stream, defaultEncoding, detectEncoding)
		{
		}

		public EltatraCsvParser(string path, Encoding defaultEncoding, bool detectEncoding)
			: base(path, defaultEncoding, detectEncoding)
		{
		}

		public EltatraCsvParser(Stream stream, Encoding defaultEncoding, bool detectEncoding, bool leaveOpen)
			: base(stream, defaultEncoding, detectEncoding, leaveOpen)
		{
		}

		/// <summary>
		/// A null or empty column string yields default(T) without calling ChangeType, so int gives
		/// 0 and int? gives null.
		/// </summary>
		public override T GetValue<T>(string columnName) {
			string columnString = GetColumnString(columnName);    
			if (String.IsNullOrEmpty(columnString))
				return default(T);    
			else
				return ChangeType<T>(columnString);
		}
		protected override T ChangeType<T>(string strValue) {
			// Unwraps Nullable so that an enum? column is parsed as its enum; Enum.Parse takes a
			// member name or a number as text and throws on anything else.
			Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (enumType.IsEnum) {
				return (T)Enum.Parse(enumType, strValue);
			}
			else {
				return strValue.ConvertTo<T>();
			}
		}
	}

	public class CsvUtility {
		public static string CreateLine(params object[] values) {
			StringBuilder sb = new StringBuilder();

			// Because i counts from 1, only the last value, where i equals the count, gets no
			// trailing comma; CreateLine(1, null, "a,b") gives 1,,"a,b".
			int i = 1;
			foreach (var value in values) {
				if (i < values.Count()) {
					sb.AppendFormat("{0},", MakeCsvSafe(value));
				}
				else {
					sb.AppendFormat("{0}", MakeCsvSafe(value));
				}
				i++;
			}

			return sb.ToString();
		}

		private static string MakeCsvSafe(object value) {
			string valueString = value == null ? "" : value.ToString();
			StringBuilder sb = new StringBuilder(valueString);
			//handle quotation marks, commas or any other special characters (new line and return characters)

			if (
				valueString.Contains("\"") ||
				valueString.Contains(",") ||
				valueString.Contains("\n") ||
				valueString.Contains("\r") ||
				valueString.Contains(Environment.NewLine)
			) {
				// Doubling each quote before wrapping keeps it literal inside the quoted field, so
				// He said "hi" becomes "He said ""hi""".
				sb.Replace("\"", "\"\"");
				sb.Insert(0, "\"");
				sb.Append("\"");
			}
			return sb.ToString();
		}
	}
}
