using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;
using Eltatra.Models.CustomFields;

namespace Eltatra.Data
{
    /// <summary>
    /// Reads the custom field definitions that belong to each entity type.
    /// </summary>
    public class CustomFieldData : BaseData<CustomFieldModel>
    {
        /// <summary>
        /// Gets a list of custom fields given a type of entity
        /// </summary>        
        /// <param name="entity">
        /// The entity.
        /// </param>
        /// <returns>
        /// A List of custom fields
        /// </returns>
        public List<CustomFieldModel> Get(CustomFieldEntityType entity)
        {
            using (var session = GetSession())
            {
                // Fields are ordered by Index so callers get them in their display order.
                return session.Query<CustomFieldModel>().Where(d => d.Entity == entity).OrderBy(d => d.Index).ToList(); ;
            }
        }
    }
}
