using FluentNHibernate.Mapping;
using Eltatra.Core.DAO.MappingConventions;

namespace Eltatra.Models
{
    /// <summary>
    /// Agency contact method for a facility, carrying the user id from its base.
    /// </summary>
    public class AgencyFacilityContactMethod : FacilityContactMethodModel, IContactModel
    {
    }
}
