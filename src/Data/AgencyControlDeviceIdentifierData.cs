using Spring.Data.Core;
using Eltatra.Models;
using NHibernate;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.ControlDeviceIdentifier"/> in the Agency service level.
    /// </summary>
    public class AgencyControlDeviceIdentifierData : BaseData, IControlDeviceIdentifierData
    {
        /// <summary>
        /// Deletes all Control Device Identifiers of a control device
        /// </summary>
        /// <param name="controlDeviceId">Device ID identifier to delete</param>
        /// <returns>true if at least one was deleted, false otherwise</returns>
        public bool DeleteAllByControlDevice(int controlDeviceId, ISession session)
        {
            // This runs as raw SQL on the caller's session, so it joins the caller's transaction
            // and skips the entity cache, and loaded identifier objects may be out of date.
            var query = session.CreateSQLQuery("DELETE FROM M_CTRL_DEVC_IDEN WHERE CTRL_DEVC_ID=:controlDeviceId");
            query.SetInt32("controlDeviceId", controlDeviceId);
            // Returns false when the device had no identifiers, so false does not mean the delete
            // failed.
            return query.ExecuteUpdate() > 0;
        }
       
    }
}
