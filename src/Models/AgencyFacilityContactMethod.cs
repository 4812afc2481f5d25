/*
 * Concrete agency contact method, inheriting the user id and contact data unchanged.
 */
using FluentNHibernate.Mapping;

namespace Eltatra.Models
{
    public class AgencyFacilityContactMethod : FacilityContactMethodModel, IContactModel
    {
    }
}
