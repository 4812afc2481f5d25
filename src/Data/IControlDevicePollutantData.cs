#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ControlDevicePollutantData
    /// </summary>
    public interface IControlDevicePollutantData : IBaseData
    {
        /// <summary>
        /// Deletes all ControlDevicePollutant by the given control device id.
        /// </summary>
        /// <param name="controlDeviceId">the primary key of the control device</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByControlDevice(int controlDeviceId, ISession session);
    }
}
