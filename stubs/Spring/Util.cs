// Replaces part of Spring.NET (Spring.Util): the reflection helpers the object context and the
// expression evaluator share.
using System;
using System.Linq;
using System.Reflection;

namespace Spring.Util
{
    /// <summary>
    /// Type lookup by name and property lookup that ignores letter case.
    /// </summary>
    public static class ReflectionUtils
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase;

        /// <summary>
        /// Resolves "Full.Type.Name, Assembly"; when that assembly can't be loaded (e.g. "Spring.Core"),
        /// the full name is looked up in every loaded assembly.
        /// </summary>
        public static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName.Trim(), false);
            if (type != null) return type;
            string fullName = typeName.Split(',')[0].Trim();
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new TypeLoadException("Type not found: " + typeName);
            return type;
        }

        /// <summary>
        /// The property named so on the type or the nearest base type, in any letter case; null if none.
        /// </summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperties(Members).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0)
                    ?? t.GetProperties(Members).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) && x.GetIndexParameters().Length == 0);
                if (p != null) return p;
            }
            foreach (Type i in type.GetInterfaces())
            {
                PropertyInfo p = i.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                if (p != null) return p;
            }
            return null;
        }

        /// <summary>
        /// The field named so on the type or a base type, in any letter case; null if none.
        /// </summary>
        public static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null) return f;
            }
            return null;
        }
    }
}
