/*
 * Concrete agency pollutant record that adds nothing to its control-device pollutant base.
 */
using FluentNHibernate.Mapping;


namespace Eltatra.Models
{
    public class AgencyControlDevicePollutant : ControlDevicePollutant
    {
    }
}
