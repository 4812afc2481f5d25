using System.Diagnostics;

namespace Eltatra.Utility
{
	/// <summary>
	/// Debugging aids.
	/// </summary>
	public static class DebugUtility
	{
		/// <summary>
		/// Breaks into the debugger when one is attached; does nothing otherwise.
		/// </summary>
		public static void CheckDebuggerBreak()
		{
			if (Debugger.IsAttached)
				Debugger.Break();
		}
	}
}
