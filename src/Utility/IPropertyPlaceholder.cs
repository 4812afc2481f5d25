using System.Collections;
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.Utility {
	/// <summary>
	/// This interface defines semantics of a place holder like class, the 
	/// configuration (or context data) for any of the other classes. Basically it
	/// is designed to allow defining all the configuration values in one place and
	/// have the other classes retrieve the ones that it is intersted in as named
	/// properties. In essence, this allows consolidating all configurations in one
	/// file in an abbreviated manner and the other classes only gets what it 
	/// needed.
	/// 
	/// There are some sub-classes of this class used for data retrieval only.
	/// </summary>
	public interface IPropertyPlaceholder {

		/// <summary>
		/// Returns a dictionary of properties that will be exposed by this property place holder.
		/// The exposed properties are a subset of the complete properties (as defined in the log4NET
		/// XML property file for now). This will be a read-only properties as it is being returned 
		/// with the IDictionary&lt;string, string&gt; type.
		/// </summary>
		/// <value>The exposed props as read-only dictionary (IDictionary&lt;string, string&gt;).</value>
		IDictionary<string, string> ExposedProps { get; }

		/// <summary>
		/// This function returns a property exposed by a particular implementation of this interface. 
		/// </summary>
		/// <param name="key">The key to return the property for.</param>
		/// <returns>The value as a string for the property in question, null if the property is not
		/// exposed by the particular implementation.</returns>
		string Get(string key);
	}
}
