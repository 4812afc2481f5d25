using System;
using System.Collections.Generic;
using Eltatra.Security;
using System.Web.Caching;
using System.Web;
using System.Collections;

namespace Eltatra.Utility
{
	/// <summary>
	/// Class encapsulates all cache operations. Also contains useful wrapper methods.
	/// </summary>
	public static class CacheUtility
	{
		/// <summary>
		/// Clears all keys from the cache, returns the keys which were deleted
		/// </summary>
		/// <returns>Array containing all the keys that were deleted</returns>
		public static string[] Clear( )
		{
			string[] keys = null;
			// Keys are collected first and removed afterwards. The lock only serializes callers
			// that lock this same Cache object.
			lock ( Cache )
			{
				IDictionaryEnumerator listOfKeys = Cache.GetEnumerator( );
				List<string> keysToDelete = new List<string>( );
				while ( listOfKeys.MoveNext( ) )
				{
					keysToDelete.Add( listOfKeys.Key.ToString( ) );
				}
				for ( int index = 0; index < keysToDelete.Count; index++ )
				{
					Cache.Remove( keysToDelete[index] );
				}
				keys = keysToDelete.ToArray( );
			}
			return keys;
		}

		/// <summary>
		/// Adding an item to the cache with given key
		/// </summary>
		/// <param name="key">item identifier</param>
		/// <param name="value">item value</param>
		/// <param name="cacheDuration">item cache duretion</param>
		public static void Add( string key, object value, TimeSpan cacheDuration )
		{
			// Defaults to sliding expiration, so every read restarts the timer.
			Add( key, value, cacheDuration, true );
		}

		/// <summary>
		/// Adding an item to the cache with given key. The items cache duration will match the life of teh passed in directory path (dependency)
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="fileOrDirectoryDependency"></param>
		public static void Add( string key, object value, string fileOrDirectoryDependency )
		{
			// The entry is dropped when the given file or directory changes. Cache.Add leaves an
			// existing entry with the same key in place instead of replacing it.
			Cache.Add( key, value, new CacheDependency( fileOrDirectoryDependency ), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.Normal, null );
		}

		/// <summary>
		/// Adding an item to the cache with given key
		/// </summary>
		/// <param name="key">item identifier</param>
		/// <param name="value">item value</param>
		/// <param name="cacheDuration">item cache duretion</param>
		/// <param name="isSlidingExpiration">true if expiration of item represent sliding window</param>
		public static void Add( string key, object value, TimeSpan cacheDuration, bool isSlidingExpiration )
		{
			// Example with 10 minutes: a sliding entry lives as long as it is read at least every
			// 10 minutes. An absolute entry expires 10 minutes after it is added, whether or not
			// it is read.
			if ( isSlidingExpiration )
			{
				Cache.Add( key, value,
					null,
					Cache.NoAbsoluteExpiration,
					cacheDuration,
					CacheItemPriority.Normal, null );
			}
			else
			{
				Cache.Add( key, value,
					null,
					DateTime.Now + cacheDuration,
					Cache.NoSlidingExpiration,
					CacheItemPriority.Normal, null );
			}
		}

		/// <summary>
		/// Get an item o type T that is in the cache
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public static T Get<T>( string key ) where T : class
		{
			// Returns null both when the key is missing and when the stored item is not a T.
			return Cache[key] as T;
		}

		/// <summary>
		/// Remove a given key from the cache. Will return the object and its type T that was removed or will return a null for that type
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public static T Remove<T>( string key ) where T : class
		{
			// Returns the removed item, or null if the key was absent or the item is not a T.
			return Cache.Remove( key ) as T;
		}

		/// <summary>
		/// Remove a given key from the cache. Will not return the object that was removed, if need to get the object use the Remove&lt;T&gt;(string key) version of the method
		/// </summary>
		/// <param name="key"></param>
		public static void Remove( string key )
		{
			Cache.Remove( key );
		}

		/// <summary>
		/// Gets the cache object for the application being executed
		/// </summary>
		private static System.Web.Caching.Cache Cache
		{
			// The cache is application-wide, so entries are shared by all users and requests.
			get { return System.Web.HttpRuntime.Cache; }
		}
	}

	/// <summary>
	/// Use wehen the key for the cache will be a string
	/// Note: It is best practice to use the PrefixedKeyObjectCache instead of this class as it prevents key collision
	/// </summary>
	/// <typeparam name="U"></typeparam>
	public class StringKeyObjCache<U> : ObjCache<string, U>
		where U : class
	{
		/// <summary>
		/// Initialize the cache with no limit on number of items
		/// </summary>
		public StringKeyObjCache( )
			: base( )
		{
		}
		/// <summary>
		/// Initialize the cache with limit on number of items in the cache
		/// </summary>
		/// <param name="maxNumerOfCachedObjects"></param>
		public StringKeyObjCache( int maxNumerOfCachedObjects )
			: base( maxNumerOfCachedObjects )
		{
		}

		/// <summary>
		/// Clears all cahce objects whose key starts with a given prefix
		/// </summary>
		/// <param name="prefix"></param>
		public void ClearIfKeyStartsWith( string prefix )
		{
			//Lock the call to the cahce because different user threads can call it to retrive an object  
			lock ( m_LockObject )
			{
				//Iterator can't remove items from the collection while iterating so we need to remove them one by one
				List<string> matches = new List<string>( );
				//Find all items that match the given prefix
				foreach ( KeyValuePair<string, U> element in m_Cache )
				{
					// An empty prefix matches every key and clears the whole cache.
					if ( element.Key.StartsWith( prefix ) )
					{
						matches.Add( element.Key );
					}
				}

				//Remove found matches
				foreach ( string matchKey in matches )
				{
					m_Cache.Remove( matchKey );
				}
			}
		}
	}

	/// <summary>
	/// Cache object that will have a string key that has a prefix, to help prevent key collision
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class PrefixedKeyObjectCache<T>
		where T : class
	{
		/// <summary>
		/// Prepended to every key. Example: prefix "Facility_" and key "12" give "Facility_12".
		/// Instances built with the same prefix share entries.
		/// </summary>
		private string _keyPrefix;

		/// <summary>
		/// Cache Constructor that requires a key prefix, to differentiate its cache values from other objects.
		/// </summary>
		/// <param name="keyPrefix"></param>
		public PrefixedKeyObjectCache( string keyPrefix )
		{
			_keyPrefix = keyPrefix;
		}

		/// <summary>
		/// Adding an item to the cache with given key
		/// </summary>
		/// <param name="key">item identifier</param>
		/// <param name="value">item value</param>
		/// <param name="cacheDuration">item cache duretion</param>
		public void Add( string key, object value, TimeSpan cacheDuration )
		{
			// Uses sliding expiration, the same default as CacheUtility.Add.
			CacheUtility.Add( _keyPrefix + key, value, cacheDuration );
		}

		/// <summary>
		/// Adding an item to the cache with given key
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="fileOrDirectoryDependency"></param>
		public void Add( string key, object value, string fileOrDirectoryDependency )
		{
			CacheUtility.Add( _keyPrefix + key, value, fileOrDirectoryDependency );
		}
		/// <summary>
		/// Adding an item to the cache with given key
		/// </summary>
		/// <param name="key">item identifier</param>
		/// <param name="value">item value</param>
		/// <param name="cacheDuration">item cache duretion</param>
		/// <param name="isSlidingExpiration">true if expiration of item represent sliding window</param>
		public void Add( string key, object value, TimeSpan cacheDuration, bool isSlidingExpiration )
		{
			CacheUtility.Add( _keyPrefix + key, value, cacheDuration, isSlidingExpiration );
		}

		/// <summary>
		/// Get an item of type T from the cache
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public T Get( string key )
		{
			return CacheUtility.Get<T>( _keyPrefix + key );
		}

		/// <summary>
		/// Remove an item at a given key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public T Remove( string key )
		{
			return CacheUtility.Remove<T>( _keyPrefix + key );
		}

		/// <summary>
		/// Operator overload to %Get a cach component with key Notatoin
		/// </summary>
		public T this[string key]
		{
			// Read-only. Items are added only through Add.
			get { return Get( key ); }
		}
	}
}
