using System.Collections.Generic;

namespace Eltatra.Utility
{
	/// <summary>
	/// The deployment settings ("deploymentVars"): a dictionary of named values set from the object
	/// definitions. All of them are exposed.
	/// </summary>
	public class PropertyPlaceholder : IPropertyPlaceholder
	{
		private IDictionary<string, string> properties = new Dictionary<string, string>();

		/// <summary>
		/// The settings by name.
		/// </summary>
		public IDictionary<string, string> Properties
		{
			get { return properties; }
			set { properties = value; }
		}

		public IDictionary<string, string> ExposedProps
		{
			get { return new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(properties); }
		}

		/// <summary>
		/// The value of key, or null when it is not set.
		/// </summary>
		public string Get(string key)
		{
			string value;
			return properties.TryGetValue(key, out value) ? value : null;
		}
	}
}
