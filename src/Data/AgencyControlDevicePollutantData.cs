using NHibernate;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.ControlDevicePollutantModel"/> in the Agency service level.
    /// </summary>
    public class AgencyControlDevicePollutantData : BaseData, IControlDevicePollutantData
    {
        /// <summary>
        /// Deletes all control device pollutant data
        /// </summary>
        /// <param name="controlDeviceId"></param>
        /// <returns>true if at least one was deleted, false otherwise</returns>
        public bool DeleteAllByControlDevice(int controlDeviceId, ISession session)
        {
            // Raw SQL on the caller's session; it commits or rolls back with the caller's
            // transaction.
            var query = session.CreateSQLQuery("DELETE from M_CTRL_DEVC_POLLUTANT where CTRL_DEVC_ID = :controlDeviceId");
            query.SetInt32("controlDeviceId", controlDeviceId);
            // Returns false when no pollutant rows existed for the device.
            return query.ExecuteUpdate() > 0;
        }
    }
}
