using System;
using System.Collections;
using System.Linq;

namespace Eltatra.Utility
{
	public class ArgumentValidationUtility
	{
        /// <summary>
        /// Throws an ArgumentNullException if obj is null OR if it equals defaultValue
        /// </summary>
        public static void ThrowOnNull(object obj, string message, object defaultValue)
        {
            ThrowOnNull(obj, message);

            // Equals is called on obj, so defaultValue may be null. A boxed value of another type
            // never matches, even with the same number: a long 0 does not equal an int 0.
            if(obj.Equals(defaultValue))
                throw new ArgumentNullException(message);
        }

		public static void ThrowOnNotNull(object obj, string message)
		{
			if(obj != null)
				throw new ArgumentNullException(message);
		}

		public static void ThrowOnNull(object obj, string message)
		{
			if(obj == null)
				throw new ArgumentNullException(message);
		}

		/// <summary>
		/// NOT A PRIMITIVE VALIDATION AND WILL NOT WORK AS EXPECTED FOR THINGS LIKE ENUMS!
		/// Consider using ThrowOnNull(object obj, message, defaultValue) instead for non-primitive checking
		/// </summary>
		public static void ThrowOnDefault(int val, string message)
		{
			if (val == 0)
				throw new ArgumentNullException(message);
		}

		public static void ThrowOnEmpty(string val, string message)
		{
			if (string.IsNullOrEmpty(val))
				throw new ArgumentNullException(message);
		}

		public static void ThrowOnEmpty(IEnumerable obj, string message)
		{
			ThrowOnNull(obj, message);

			// Only ICollection inputs are counted. Other enumerables, such as a lazy LINQ query,
			// are never enumerated and pass even when they yield nothing.
			var coll = obj as ICollection;
			if(coll != null)
			{
				if(coll.Count < 1)
					throw new ArgumentNullException(message);					
			}				
		}
	}
}
