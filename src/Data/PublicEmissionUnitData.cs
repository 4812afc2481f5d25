using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    public class PublicEmissionUnitData : BaseData<PublicEmissionUnit>, IEmissionUnitData
    {
        public List<EmissionUnit> GetEmissionUnitsByFacility(int facilityId)
        {
           // Results are materialized inside the using block, so the list stays valid after the
           // session closes.
           using(var session = GetSession())
           {
               return session.Query<PublicEmissionUnit>().Where(d => d.FacilityId == facilityId).ToList<EmissionUnit>();
           }
        }

        public bool IsIdentifierUnique(EmissionUnit emissionUnit)
        {
            using (var session = GetSession())
            {
                // Excluding the unit's own Id lets an existing unit keep its identifier; a new
                // unit with Id 0 is compared against all units of its facility.
                return session.Query<PublicEmissionUnit>().Where(eu => emissionUnit.Identifier == eu.Identifier &&
                                                                        emissionUnit.Id != eu.Id &&
                                                                        emissionUnit.FacilityId == eu.FacilityId).Count() == 0;
            }
        }
    }
}
