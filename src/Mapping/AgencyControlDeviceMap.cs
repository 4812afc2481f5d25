/*
 * Gives the agency control device its table; the base map supplies the key and all columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyControlDeviceMap : ControlDeviceMap<AgencyControlDevice>
{
    public AgencyControlDeviceMap()
    {
        Table("M_CTRL_DEVC");
    }
}
