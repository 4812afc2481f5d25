#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for EntityControlDeviceData.
    /// </summary>
    public interface IEntityControlDeviceData : IBaseData
    {
        /// <summary>
        /// Deletes all EntityControlDevice instance(s) related to the ControlApproach id, 
        /// in which either the unit process data or the emission unit data 
        /// is associated with the report id.
        /// 
        /// When we delete the control approach, we need to delete the entity control device
        /// relationship linking the control approach and the emission unit/reporting period.
        /// 
        /// When Part 60 is a regulatory program for the emission unit, the user should not 
        /// be able to delete the control approach.  Part 60s associated with the emission 
        /// unit will need to be deleted first.
        /// </summary>
        /// <param name="controlApproachId">the primary key of the control approach which is 
        /// the unit process id</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllEmissionUnitRelatedByControlApproach(int controlApproachId, ISession session);

        /// <summary>
        /// Deletes all EntityControlDevice instance(s) related to the ControlApproach id, 
        /// in which the unit process data is associated with the report id.
        /// 
        /// When we delete the control approach, we need to delete the entity control device
        /// relationship linking the control approach and the demission unit/reporting period.
        /// </summary>
        /// <param name="controlApproachId">the primary key of the control approach which is 
        /// the unit process id</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllUnitProcessRelatedByControlApproach(int controlApproachId, ISession session);
    }
}
