using System.Collections.Generic;

namespace Eltatra.Export
{
	/// <summary>
	/// A named CSV export: each query becomes one file of the zip, named by its key.
	/// </summary>
	public class ExportGroup
	{
		public string Name { get; set; }

		/// <summary>
		/// SQL by file name.
		/// </summary>
		public Dictionary<string, string> Queries { get; set; }
	}
}
