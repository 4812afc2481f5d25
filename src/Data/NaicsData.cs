/*
 * Base for NAICS data services tied to a facility. Subclasses supply SaveOrUpdate, and this class
 * provides the readers. The readers filter rows by FacilityId, and a "primary" code is a row with
 * IsPrimaryIndicator equal to 1. The generic TObj overloads run the same filters against another
 * FacilityNaicsModel subtype instead of T.
 */
namespace Eltatra.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Models;
    using NHibernate;
    using NHibernate.Linq;

    public abstract class NaicsData<T> : BaseData<T>, INaicsData<T> where T: FacilityNaicsModel
    {
        public abstract void SaveOrUpdate(ISession session, int facilityId, String code);

        public T GetPrimaryNaics(int facilityId)
        {
            // Returns null if the facility has no primary row, and the first one found if it has
            // several.
            return GetSession().Query<T>()
                .Where(d => d.FacilityId == facilityId && d.IsPrimaryIndicator == 1)
                .FirstOrDefault();
        }

        public TObj GetPrimaryNaics<TObj>(int facilityId) where TObj : FacilityNaicsModel
        {
            return GetSession().Query<TObj>()
                .Where(d => d.FacilityId == facilityId && d.IsPrimaryIndicator == 1)
                .FirstOrDefault();
        }

        public List<T> GetNaics(int facilityId)
        {
            // Returns every row for the facility, primary or not, and an empty list when there are
            // none.
            return GetSession().Query<T>()
                .Where(d => d.FacilityId == facilityId)
                .ToList();
        }

        public List<TObj> GetNaics<TObj>(int facilityId) where TObj : FacilityNaicsModel
        {
            return GetSession().Query<TObj>()
                .Where(d => d.FacilityId == facilityId)
                .ToList();
        }
    }
}
