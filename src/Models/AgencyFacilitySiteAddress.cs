/*
 * Facility site address, a concrete subclass that adds no members of its own.
 */
using FluentNHibernate.Mapping;


namespace Eltatra.Models
{

    public class AgencyFacilitySiteAddress : FacilityAddressModel
    {
    }
}
