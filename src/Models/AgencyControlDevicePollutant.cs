using FluentNHibernate.Mapping;
using Eltatra.Core.DAO.MappingConventions;


namespace Eltatra.Models
{
    /// <summary>
    /// Agency-specific pollutant row for a control device; all members come from
    /// ControlDevicePollutant.
    /// </summary>
    public class AgencyControlDevicePollutant : ControlDevicePollutant
    {
    }
}
