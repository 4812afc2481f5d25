/*
 * Adds the last-updated date and user columns to any authored model. The user is loaded eagerly,
 * and saving the model does not cascade to the user.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class BaseAuthoredModelMap<T> : ClassMap<T> where T : BaseAuthoredModel
	{
		public BaseAuthoredModelMap()
		{
			Map(x => x.LastUpdated).Column("LAST_UPDATED_DATE");
			References(x => x.LastUpdatedBy).Column("LAST_UPDATED_BY_USER_ID").Cascade.None().Not.LazyLoad();
		}
	}
}
