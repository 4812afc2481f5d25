/*
 * Serves lists of code-and-description lookup items for entity types derived from EpaBaseObject,
 * caching each full list under the entity's simple type name. Get<T>() is the hub: the per-code,
 * per-year and substring methods start from its cached list or rerun the same NHibernate query.
 * That query orders by Description and falls back to ordering by Code when it throws a
 * QueryException. Init can warm the cache on background tasks when the lookup.cache setting parses
 * as true, and the Reload methods drop cached entries so the next read queries again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using NHibernate.Criterion;
using NHibernate.Linq;
using Eltatra.Infrastructure;
using Eltatra.Models;
using FluentNHibernate;
using NHibernate;
using System.Linq.Expressions;

namespace Eltatra.Utility {
	public static class LookupUtility {

		private static readonly ILog Log = LogManager.GetLogger(typeof(LookupUtility));

		/// <summary>
		/// How long each list added by Get&lt;T&gt;() stays cached; read once from the service
		/// provider when the class is first used.
		/// </summary>
		private static readonly TimeSpan CacheDuration = SpringServiceProvider.GetService<TimeSpan>("lokupCacheDuration");

		private static readonly IPropertyPlaceholder Properties = SpringServiceProvider.GetService<IPropertyPlaceholder>("deploymentVars");

		public static void Init() {
			// Asks the provider again when the static field came back null.
			var use = Properties ?? SpringServiceProvider.GetService<IPropertyPlaceholder>("deploymentVars");

			bool b = false;
			// TryParse leaves b false for a missing or unparsable value, so preloading then stays
			// off.
			bool.TryParse(use.Get("lookup.cache"), out b);

			if( b ) {
				// Each task only calls Get<T>() to fill that type's cache entry; the tasks are not
				// awaited, so Init returns while loading goes on.
				var something = new Task[]{

					Task.Factory.StartNew(() => Get<EpaControlDeviceStatus>()),
					Task.Factory.StartNew(() => Get<EpaEmissionUnitStatus>()),
					Task.Factory.StartNew(() => Get<EpaEmissionUnitType>()),
					Task.Factory.StartNew(() => Get<EpaFacilityCategory>()),
					Task.Factory.StartNew(() => Get<EpaFacilityCollectionMethod>()),
					Task.Factory.StartNew(() => Get<EpaFacilityGeodeticRefSystem>()),
					Task.Factory.StartNew(() => Get<EpaFacilityGeoReferencePoint>()),
					Task.Factory.StartNew(() => Get<EpaFacilityNaics>()),
					Task.Factory.StartNew(() => Get<EpaFacilityStatus>()),
					Task.Factory.StartNew(() => Get<EpaPollutant>()),
					Task.Factory.StartNew(() => Get<EpaProcessEmissionCalculationMaterialType>()),
					Task.Factory.StartNew(() => Get<EpaProcessEmissionCalculationParameterType>()),
					Task.Factory.StartNew(() => Get<EpaProcessEmissionCalculationUom>()),
					Task.Factory.StartNew(() => Get<EpaRegulationProgram>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointCategory>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointGasFlowRate>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointGasVel>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointStatus>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointType>()),
					Task.Factory.StartNew(() => Get<EpaReleasePointUom>()),
					Task.Factory.StartNew(() => Get<EpaUnitDesignUom>()),
					Task.Factory.StartNew(() => Get<EpaUnitProcessClass>()),
					Task.Factory.StartNew(() => Get<EpaEmissionCalculationMethod>())
				};
			}
		}

		public static string[] Reload () {
			return CacheUtility.Clear();
		}

		/// <summary>
		/// Invalidates cache for specified type and returns fresh data.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static List<SimpleLookupItem> Reload<T>() where T :EpaBaseObject {
			// Same key Get<T>() uses, so removing it forces the following call to query the
			// database.
			var cacheKey = typeof(T).Name;
			CacheUtility.Remove(cacheKey);
			return Get<T>();
		}

		public static List<SimpleLookupItem> Get<T>() where T : EpaBaseObject {
			var cacheKey = typeof(T).Name;
			
			List<SimpleLookupItem> lookupItems = CacheUtility.Get<List<SimpleLookupItem>>(cacheKey);

			// An empty cached list counts as a miss, so a type with no rows is queried again on
			// every call.
			if( lookupItems == null || lookupItems.Count < 1 ) {
				using( ISession s = SessionFactoryProvider.SessionFactory.OpenSession() ) {
					try {
						Log.InfoFormat("{0} was not in cache. Loading...", cacheKey);
						// If ordering by Description makes NHibernate throw QueryException, the
						// query is rerun ordered by Code; the using block closes the session
						// either way.
						lookupItems = s.Query<T>().OrderBy(d => d.Description).Select(d => new SimpleLookupItem(d)).ToList();
					} catch( NHibernate.QueryException ) {
						Log.InfoFormat("{0} does not contain descrption field. Trying query again and odering by code...", cacheKey);
						lookupItems = s.Query<T>().OrderBy(d => d.Code).Select(d => new SimpleLookupItem(d)).ToList();
					}
				}

				// Stored under the type name for CacheDuration, even when the list is empty.
				CacheUtility.Add(cacheKey, lookupItems, CacheDuration);
			}

			return lookupItems;
		}


		#region repository pattern was done wrong. hence expressions here
		/// <summary>
		/// Unlike Get&lt;T&gt;(), this always queries, and the filtered list is not cached, so the
		/// full list cached for the type is left untouched.
		/// </summary>
		public static List<SimpleLookupItem> Get<T>(Expression<Func<T, bool>> predicate) where T : EpaBaseObject, new() {

			var cacheKey = typeof(T).Name;
			var lookupItems = CacheUtility.Get<List<SimpleLookupItem>>(cacheKey);

			using( ISession s = SessionFactoryProvider.SessionFactory.OpenSession() ) {
				try {
					Log.InfoFormat("{0} was not in cache. Loading...", cacheKey);
					lookupItems = s.Query<T>().Where(predicate).OrderBy(d => d.Description).Select(x => new SimpleLookupItem(x)).ToList();
				} catch( NHibernate.QueryException ) {
					Log.InfoFormat("{0} does not contain descrption field. Trying query again and odering by code...", cacheKey);
					lookupItems = s.Query<T>().Where(predicate).OrderBy(d => d.Code).Select(x => new SimpleLookupItem(x)).ToList();
				}
			}

			return lookupItems;
		}


		/// <summary>
		/// Get a single Look up item. The cache is checked first, 
		/// if not found it is querried from the database
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="code"></param>
		/// <returns></returns>
		public static SimpleLookupItem Get<T>(string code) where T : EpaBaseObject {

			var cacheKey = typeof(T).Name;
			var result = new SimpleLookupItem();

			List<SimpleLookupItem> lookupItems = CacheUtility.Get<List<SimpleLookupItem>>(cacheKey);

			if( lookupItems != null && lookupItems.Count > 0 ) {
				// SingleOrDefault throws if two cached items share the code, and gives null when
				// none matches.
				result = (from x in lookupItems where x.Code == code select x).SingleOrDefault();
			}

			// A miss, or an item with a blank code, goes to the database, so a code absent from
			// the cached list can still be found.
			if( result == null || string.IsNullOrWhiteSpace(result.Code) ) {
				return GetNotFromCache<T>(code);
			}

			return result;
		}

		/// <summary>
		/// Get from directly from database. Results are returned even if they were not found
		/// in cache. BUT are not added to the cache for future calls.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="code"></param>
		/// <returns></returns>
		public static SimpleLookupItem GetNotFromCache<T>(string code) where T : EpaBaseObject {

			using(var session = SessionFactoryProvider.SessionFactory.OpenSession()) {
				try {
					// FirstOrDefault gives null when no row has the code; on QueryException the
					// lookup is retried ordered by Code.
					return (from d in session.Query<T>()
								where d.Code == code

								orderby d.Description

								select new SimpleLookupItem(d)).FirstOrDefault();
				} catch( NHibernate.QueryException ) {
					return (from d in session.Query<T>()
								where d.Code == code

								orderby d.Code

								select new SimpleLookupItem(d)).FirstOrDefault();
				}
			}
		}

		/// <summary>
		/// Keeps undated items (Year 0) and those whose Year is at least the given one: with year
		/// 10, items with Year 0 and 12 stay, one with Year 9 is dropped.
		/// </summary>
		public static List<SimpleLookupItem> Get<T>(int year) where T :EpaBaseObject {
			return (from x in Get<T>() where x.Year == 0 || (x.Year >= year) select x).ToList();
		}

		public static List<SimpleLookupItem> Get<T> (string code, int year) where T: EpaBaseObject {
			// Zero or negative year means the current calendar year.
			if( year <= 0 ) {
				year = DateTime.Now.Year;
			}

			var result = (from x in Get<T>() where x.Year == 0 || (x.Year >= year) select x).ToList();

			// If the requested code was filtered out by year or is absent from the list, it is
			// fetched through Get<T>(code) and appended at the end, so that code still appears in
			// the result.
			if(result.Find(x=> x.Code == code) == null) {
				var result2 = Get<T>(code);
				if( result2 != null ) {
					result.Add(result2);
				}
			}

			return result;
		}

		/// <summary>
		/// Get matches of the code, limits to specified count.
		/// </summary>
		/// <param name="type">Class/Type name like EpaFacilityNaics, NO Namespace</param>
		/// <param name="code">Code to match</param>
		/// <param name="maxMatchSize">Max number of results to return</param>
		/// <returns></returns>
		public static List<SimpleLookupItem> GetLike(string type, string code, int maxMatchSize, int year = 0) {

			// The key is the name as passed; it hits the entry Get<T>() wrote only when it matches
			// the type's simple name exactly, although the type lookup below ignores case.
			var cacheKey = type;

			var lookupItems = CacheUtility.Get<List<SimpleLookupItem>>(cacheKey);

			if( lookupItems == null || lookupItems.Count < 1 ) {
				//Populate and reapply
				var tmpType = typeof(LookupUtility);

				// Get the method to call.
				var getMethod = tmpType.GetMethod("Get", new Type[] { });

				// Figure out the element type.
				var elementType = System.Type.GetType(string.Format("Eltatra.Models.{0}", type), true, true);

				// Construct the generic method with the element type as the type parameter.
				var generic = getMethod.MakeGenericMethod(elementType);

				// Call it.
				lookupItems = (List<SimpleLookupItem>)generic.Invoke(null, null);

			}

			// Zero or negative year becomes the current year, so items dated earlier are left out.
			if( year <= 0 ) {
				year = DateTime.Now.Year;
			}

			if( lookupItems != null ) {
				IEnumerable<SimpleLookupItem> results = null;

				if( year > 0 ) {
					results = lookupItems.Where(x=> x.Contains(code) && ( x.Year == 0 || x.Year >= year));
				} else {
					results = lookupItems.Where(x=> x.Contains(code));
				}

				// At most maxMatchSize matches are kept, in list order; a count of zero or less
				// yields an empty list.
				lookupItems = results.Take(maxMatchSize).ToList();
			} else {
				Log.ErrorFormat("Lookup type not mapped: {0}", type);
				lookupItems = new List<SimpleLookupItem>();
			}

			return lookupItems;
		}

		#endregion
		/// <summary>
		/// Shortcut for the cached EpaEmissionCalculationMethod list.
		/// </summary>
		public static List<SimpleLookupItem> GetEmissionCalculationMethods () {
			return Get<EpaEmissionCalculationMethod>();
		}
	}
}
