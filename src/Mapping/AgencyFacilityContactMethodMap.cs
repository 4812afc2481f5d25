/*
 * Reuses every column from ContactMethodMap and only names the table, which AgencyContactMethodMap
 * also maps.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyFacilityContactMethodMap : ContactMethodMap<AgencyFacilityContactMethod>
    {
        public AgencyFacilityContactMethodMap()
        {
            Table("M_CNTCT_MTHD");
        }
    }
}
