using System;
using System.Collections;
using System.Linq;

namespace Eltatra
{
	/// <summary>
	/// Conversion of a value to another type it holds.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// The value as a T: a cast when it is one (null stays null); a list is copied into a new
		/// list of type T, item by item, e.g. List&lt;UnitProcess&gt; to List&lt;PublicUnitProcess&gt;.
		/// </summary>
		public static T As<T>(this object value)
		{
			if (value == null || value is T)
				return (T)value;

			if (value is IEnumerable && typeof(IList).IsAssignableFrom(typeof(T)) && !typeof(T).IsArray)
			{
				var list = (IList)Activator.CreateInstance(typeof(T));
				foreach (var item in (IEnumerable)value)
					list.Add(item);
				return (T)list;
			}

			return (T)value;
		}
	}

	/// <summary>
	/// Running an action on each result of a query.
	/// </summary>
	public static class QueryableExtensions
	{
		/// <summary>
		/// Runs the query once and the action on every item it returns.
		/// </summary>
		public static void ForEach<T>(this IQueryable<T> query, Action<T> action)
		{
			foreach (T item in query.ToList())
				action(item);
		}
	}
}
