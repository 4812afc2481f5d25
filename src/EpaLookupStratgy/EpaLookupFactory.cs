using System;

namespace Eltatra.EpaLookupStratgy
{
	/// <summary>
	/// Finds the lookup strategy of a lookup type: the class named {type}Lookup in this namespace
	/// that implements IEpaLookup. It is returned with its list loaded, or null when there is none.
	/// </summary>
	public static class EpaLookupFactory
	{
		public static IEpaLookup GetInstance(string type)
		{
			Type lookupType = typeof(EpaLookupFactory).Assembly.GetType(string.Format("{0}.{1}Lookup", typeof(EpaLookupFactory).Namespace, type), false, true);
			if (lookupType == null || !typeof(IEpaLookup).IsAssignableFrom(lookupType))
				return null;

			var lookup = (IEpaLookup)Activator.CreateInstance(lookupType);
			lookup.LoadList();
			return lookup;
		}
	}
}
