/*
 * Runs named raw SQL lookups from the settable Queries dictionary and turns their rows into
 * SimpleLookupItem objects. GetByCustomQuery uses an Oracle variant of the query when the provider
 * is Oracle and one exists, binds the search term and optional ids, and lets NHibernate map rows
 * as entities. GetByCustomQueryForScc binds optional level filters and a year, and builds items
 * with the transformer at the end of the file. Queries must be assigned before either method runs.
 */
using Eltatra.Models;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using System;

namespace Eltatra.Data
{
    public class SimpleLookupItemData : BaseData<BaseIdentityModel>
    {
        /// <summary>
        /// Maps query names to SQL text; names prefixed oracle_ hold Oracle variants.
        /// </summary>
        Dictionary<string, string> queries;

        public Dictionary<string, string> Queries
        {
            get { return queries; }
            set { queries = value; }
        }

        public List<SimpleLookupItem> GetByCustomQuery(string queryName, string searchTerm, int facilityId = 0, int reportId = 0)
        {
            try
            {
                using (var session = GetSession())
                {
                    var sql = GetQuery(queryName);

                    var query = session.CreateSQLQuery(sql);
                    // The term parameter is always bound, so every query used here must declare
                    // :term.
                    query.SetParameter<string>("term", string.Format("{0}", searchTerm));
                    // facilityId is bound only when nonzero and the SQL names :facilityId, so a
                    // facility can be passed even to queries without it.
                    if (facilityId != 0 && sql.Contains(":facilityId"))
                    {
                        query.SetParameter<int>("facilityId", facilityId);
                    }

                    // reportId has no text check: it is bound whenever nonzero.
                    if (reportId != 0)
                    {
                        query.SetParameter<int>("reportId", reportId);
                    }

                    // AddEntity has NHibernate build SimpleLookupItem objects from the columns by
                    // its mapping.
                    query.AddEntity(typeof(SimpleLookupItem));
                    return query.List<SimpleLookupItem>().ToList();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, then rethrown to the caller.
                Log.Error(ex);
                throw ex;
            }
        }

        public List<SimpleLookupItem> GetByCustomQueryForScc(string queryName, string levelOne, string levelTwo, string levelThree, int year)
        {
            try
            {
                using (var session = GetSession())
                {
                    // Reads Queries directly, so no Oracle variant is chosen here and an unknown
                    // name throws KeyNotFoundException.
                    var sql = Queries[queryName];

                    var query = session.CreateSQLQuery(sql);
                    // Null or empty levels are left unbound, while year is always bound.
                    if (!string.IsNullOrEmpty(levelOne))
                    {
                        query.SetParameter<string>("levelOne", levelOne);
                    }

                    if (!string.IsNullOrEmpty(levelTwo))
                    {
                        query.SetParameter<string>("levelTwo", levelTwo);
                    }

                    if (!string.IsNullOrEmpty(levelThree))
                    {
                        query.SetParameter<string>("levelThree", levelThree);
                    }

                    query.SetParameter<int>("year", year);
                    query.SetResultTransformer(new SimpleLookupItemNonInventoryYearTransformer());
                    return query.List<SimpleLookupItem>().ToList();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }


        private string GetQuery(string name)
        {
            // Example: on Oracle, name x first looks for oracle_x and falls back to x; other
            // providers always use x.
            if (DbProviderType == DbProviderType.Oracle)
            {
                var oracleQuery = string.Format("oracle_{0}", name);

                if (Queries.ContainsKey(oracleQuery))
                {
                    return Queries[oracleQuery];
                }
                else {
                    return Queries[name];
                }
            }
            return Queries[name];
        }
    }

    public class SimpleLookupItemNonInventoryYearTransformer : NHibernate.Transform.IResultTransformer
    {
        public System.Collections.IList TransformList(System.Collections.IList collection)
        {
            return collection;
        }

        public object TransformTuple(object[] tuple, string[] aliases)
        {
            // Rows are read by position, ignoring aliases: column 0 must be a string code and
            // column 1 a string value, or the casts throw.
            return new SimpleLookupItem { Code = (string)tuple[0], Value = (string)tuple[1] };
        }
    }

}
