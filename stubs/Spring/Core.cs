// Replaces part of Spring.NET (Spring.Core): conversion of configured values to the type of the
// property or constructor parameter that receives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Spring.Core.IO;
using Spring.Expressions;
using Spring.Util;

namespace Spring.Core
{
    /// <summary>
    /// Converts text, lists (List&lt;object&gt;) and dictionaries (Dictionary&lt;object, object&gt;)
    /// to a target type.
    /// </summary>
    public static class TypeConversionUtils
    {
        /// <summary>
        /// Text goes through the target's TypeConverter; enums by name, IExpression by parsing, IResource
        /// as a file path, Type by name, arrays from comma separated text. Lists become arrays or List&lt;T&gt;,
        /// dictionaries become Dictionary&lt;K,V&gt;.
        /// </summary>
        public static object ConvertValueIfNecessary(Type target, object value)
        {
            if (value == null || target == typeof(object) || target.IsInstanceOfType(value)) return value;
            target = Nullable.GetUnderlyingType(target) ?? target;
            if (target.IsInstanceOfType(value)) return value;

            if (value is string text)
            {
                if (target == typeof(IExpression)) return Expression.Parse(text);
                if (target == typeof(IResource)) return new FileSystemResource(text);
                if (target == typeof(Type)) return ReflectionUtils.ResolveType(text);
                if (target.IsEnum) return Enum.Parse(target, text.Trim(), true);
                if (target.IsArray || (target.IsGenericType && ElementType(target) != null))
                {
                    return ConvertValueIfNecessary(target, text.Split(',').Select(s => (object)s.Trim()).Where(s => (string)s != "").ToList());
                }
                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
            }
            else if (value is List<object> list)
            {
                Type element = target.IsArray ? target.GetElementType() : ElementType(target);
                if (target.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    for (int i = 0; i < list.Count; i++) array.SetValue(ConvertValueIfNecessary(element, list[i]), i);
                    return array;
                }
                if (element != null)
                {
                    IList result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object item in list) result.Add(ConvertValueIfNecessary(element, item));
                    return result;
                }
                if (target.IsAssignableFrom(typeof(ArrayList))) return new ArrayList(list);
            }
            else if (value is Dictionary<object, object> dictionary)
            {
                Type[] kv = target.IsGenericType ? target.GetGenericArguments() : null;
                if (kv != null && kv.Length == 2 && target.IsAssignableFrom(typeof(Dictionary<,>).MakeGenericType(kv)))
                {
                    IDictionary result = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(kv));
                    foreach (KeyValuePair<object, object> entry in dictionary)
                        result[ConvertValueIfNecessary(kv[0], entry.Key)] = ConvertValueIfNecessary(kv[1], entry.Value);
                    return result;
                }
                if (target.IsAssignableFrom(typeof(Hashtable))) return new Hashtable(dictionary);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            // A value that cannot be converted gives an InvalidCastException in this stub, unlike
            // Spring.NET, which throws its TypeMismatchException.
            throw new InvalidCastException(string.Format("Cannot convert {0} '{1}' to {2}", value.GetType(), value, target));
        }

        /// <summary>
        /// T of IList&lt;T&gt;, List&lt;T&gt;, ICollection&lt;T&gt;, IEnumerable&lt;T&gt;; null for other types.
        /// </summary>
        private static Type ElementType(Type target)
        {
            if (!target.IsGenericType || target.GetGenericArguments().Length != 1) return null;
            Type element = target.GetGenericArguments()[0];
            return target.IsAssignableFrom(typeof(List<>).MakeGenericType(element)) ? element : null;
        }
    }
}
