/*
 * Maps contact methods to their table. Each row links to a contact through FAC_CNTCT_ID and is
 * ordered by SEQ_NUM.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class AgencyContactMethodMap : ClassMap<AgencyContactMethod>
	{
		public AgencyContactMethodMap()
		{
			// AgencyFacilityContactMethodMap maps this same table with these same columns through
			// ContactMethodMap.
			Table("M_CNTCT_MTHD");
			Id(x => x.Id).Column("CNTCT_MTHD_ID");
			Map(x => x.UserId).Column("FAC_CNTCT_ID");
			Map(x => x.Type).Column("CNTCT_MTHD_TYPE");
			Map(x => x.Value).Column("CNTCT_MTHD_VAL");
			Map(x => x.Index).Column("SEQ_NUM");
		}
    }
}
