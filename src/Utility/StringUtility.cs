using System.Text;

namespace Eltatra.Utility
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class StringUtility
	{
		/// <summary>
		/// Compares two texts by their letters and digits only, ignoring case, spaces and
		/// punctuation: "My  pet's name?" equals "my pets name". Two nulls are equal.
		/// </summary>
		public static bool NoiseTolerantCompare(string a, string b)
		{
			if (a == null || b == null)
				return a == b;
			return Strip(a) == Strip(b);
		}

		private static string Strip(string s)
		{
			var sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if (char.IsLetterOrDigit(c))
					sb.Append(char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}
	}
}
