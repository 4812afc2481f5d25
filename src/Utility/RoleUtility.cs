using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Utility;
using Eltatra.Models;
using System.ComponentModel;
using System.Reflection;

namespace Eltatra.Utility
{
    /// <summary>
    /// T is meant to be an enum. C# here cannot constrain a type parameter to Enum, so
    /// ToDescription checks it at run time.
    /// </summary>
    public static class RoleUtility<T>
    {
        /// <summary>
        /// Converts a list of enumerated values (roles) into a 
        /// string of HTML description items joined by a comma and space.
        /// </summary>
        public static string ToDescriptionString(List<T> Roles)
        {
            List<string> strings = new List<string>();
            // Output keeps the order of Roles. An empty list gives "", and descriptions "A" and
            // "B" give "A, B".
            foreach (T role in Roles)
            {
                string td = RoleUtility<T>.ToDescription(role);
                strings.Add(td);
            }
            return string.Join(", ", strings.ToArray());
        }

        /// <summary>
        /// Converts an enumerated value to a string description based off a 
        /// DescriptionAttribute or returns the string representation of type T.
        /// </summary> 
        public static string ToDescription(T enumValue)
        {
            if (!enumValue.GetType().IsEnum)
                throw new ArgumentException("enumValue must be an enum");
            if (!typeof(T).IsEnum)
                throw new InvalidOperationException("T must be an enum");
            // The lookup is by member name. An undefined or combined flags value turns into a
            // number or a list of names, GetField returns null, and this line throws.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])typeof(T).GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Only the first DescriptionAttribute is used. Without one, the member name is
            // returned.
            return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
        }
    }

}
