/*
 * Maps the pollutants a device controls. ControlDevicePollutantMap supplies the pollutant code and
 * the reduction efficiency, and this class adds the table, id and device key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyControlDevicePollutantMap : ControlDevicePollutantMap<AgencyControlDevicePollutant>
    {
        public AgencyControlDevicePollutantMap()
        {
            Table("M_CTRL_DEVC_POLLUTANT");
            Id(x => x.Id).Column("CTRL_DEVC_POLLUTANT_ID");
            Map(x => x.ControlDeviceId).Column("CTRL_DEVC_ID");
        }
    }
}
