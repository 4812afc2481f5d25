/*
 * Runs SQL text supplied by the caller with one named integer parameter bound, and returns each
 * result row as a dictionary from column alias to value, built by DictionaryResultTransformer.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Transform;
using Eltatra.Models;

namespace Eltatra.Data
{
    public class DataSetData : BaseData<BaseIdentityModel>
    {

        public IList<Dictionary<string, object>> GetDataSetByAgencyReportId(string queryString, int reportId)
        {
            using (var session = GetSession())
            {
                var query = session.CreateSQLQuery(queryString);
                // The query text must use the parameter name reportId, just as the facility
                // variant must use facilityId.
                query.SetParameter<int>("reportId", reportId);
                query.SetResultTransformer(new DictionaryResultTransformer());
                var dataset = query.List<Dictionary<string, object>>();
                return dataset;
            }
        }

        public IList<Dictionary<string, object>> GetDataSetByFacilityId(string queryString, int facilityId)
        {
            using (var session = GetSession())
            {
                var query = session.CreateSQLQuery(queryString);
                query.SetParameter<int>("facilityId", facilityId);
                query.SetResultTransformer(new DictionaryResultTransformer());
                var dataset = query.List<Dictionary<string, object>>();
                return dataset;
            }
        }



    }

    public class DictionaryResultTransformer : IResultTransformer
    {
        /// <summary>
        /// Rows are already dictionaries from TransformTuple, so the list is returned unchanged.
        /// </summary>
        public System.Collections.IList TransformList(System.Collections.IList collection)
        {            
            return collection;
        }

        public object TransformTuple(object[] tuple, string[] aliases)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Pairs each alias with the value at the same position: for aliases ID and NAME and
            // tuple 5 and A, the row becomes ID→5 and NAME→A, and a repeated alias keeps the later
            // value.
            for (int i = 0; i < aliases.Length; i++)
            {
                result[aliases[i]] = tuple[i];
            }
            return result;
        }

    }
}
