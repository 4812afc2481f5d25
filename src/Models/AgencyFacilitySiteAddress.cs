using FluentNHibernate.Mapping;
using Eltatra.Core.DAO.MappingConventions;


namespace Eltatra.Models
{

    /// <summary>
    /// Physical site address of a facility, as distinct from the mailing address.
    /// </summary>
    public class AgencyFacilitySiteAddress : FacilityAddressModel
    {
    }
}
