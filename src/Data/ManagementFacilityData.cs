/*
 * Uses the inherited BaseData operations for ManagmentFacilitySiteAddressModel and adds no
 * members.
 */
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Criterion;

namespace Eltatra.Data
{
    public class ManagementFacilityData : BaseData<ManagmentFacilitySiteAddressModel>
    {
    }
}
