/*
 * Stores PublicFacilityContactMethod in P_CNTCT_MTHD; its columns come from the ContactMethodMap
 * base constructor, which runs before Table is called.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class FacilityContactMethodMap : ContactMethodMap<PublicFacilityContactMethod>
    {
        public FacilityContactMethodMap()
            : base()
        {
            Table("P_CNTCT_MTHD");
        }
    }
}
