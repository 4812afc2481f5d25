using System;
using System.Collections.Generic;
using System.Reflection;

namespace Eltatra.Utility
{
	/// <summary>
	/// Reflection helpers for logging and debugging.
	/// </summary>
	public static class ReflectionUtility
	{
		/// <summary>
		/// The type name and every readable public instance property with its value, e.g.
		/// "UserModel { Id=3, Email=a@b.c, Roles=List`1 }". Values other than strings, primitives,
		/// enums, decimals and dates show only their type name, so object graphs are not walked.
		/// Indexers are skipped; a property that throws shows the exception's type.
		/// </summary>
		public static string GetPublicPropertiesString(object obj)
		{
			if (obj == null)
				return "null";

			var parts = new List<string>();
			foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!p.CanRead || p.GetIndexParameters().Length > 0)
					continue;
				object value;
				try
				{
					value = p.GetValue(obj, null);
				}
				catch (TargetInvocationException e)
				{
					value = "<" + e.InnerException.GetType().Name + ">";
				}
				if (value != null && !IsSimple(value.GetType()))
					value = value.GetType().Name;
				parts.Add(string.Format("{0}={1}", p.Name, value ?? "null"));
			}
			return string.Format("{0} {{ {1} }}", obj.GetType().Name, string.Join(", ", parts.ToArray()));
		}

		private static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
		}
	}
}
