using System;

namespace Eltatra.Utility
{
	/// <summary>
	/// This utility is need because:
	/// WE ARE GOING TO LATE BIND A LOT OF PRIMITEVE TYPES (string => 1.0f => float <====VS.===> float => "1.0" => string
	/// </summary>
	public static class ConversionUtility
	{
		/// <summary>
		/// Convert the incoming object to the type T given
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static T ConvertTo<T>( this IConvertible obj )
		{
			return ConvertType<T>( obj );
		}

		/// <summary>
		/// For values not typed as IConvertible at compile time. Convert.ChangeType still throws
		/// InvalidCastException at run time unless the value is IConvertible or already the target
		/// type.
		/// </summary>
		public static T ConvertTo<T>( this object obj )
		{
			return ConvertType<T>( obj );
		}

		private static T ConvertType<T>( object obj )
		{
			//Get the type of the generic T object 1st and any nullable generic type
			Type type = typeof( T );
			// Returns null for any type that is not Nullable<>.
			Type underlyingType = Nullable.GetUnderlyingType( type );

			//If the type is a nullable get the underlyingType and convert the value or return null
			if ( underlyingType != null )
			{
				// Null becomes null for a nullable T. For a non-nullable value type, ChangeType
				// throws on null.
				if ( obj == null )
					return default( T );
				else
					return (T)Convert.ChangeType( obj, underlyingType );
			}
			else
			{
				return (T)Convert.ChangeType( obj, type );
			}
		}
	}
}
