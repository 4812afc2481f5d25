/*
 * Maps the pollutant code and control efficiency shared by device pollutant records. Subclasses
 * add the table, the id and the device key.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ControlDevicePollutantMap<T> : ClassMap<T> where T : ControlDevicePollutant
    {
        public ControlDevicePollutantMap()
        {
            Map(x => x.Code).Column("E_POLLUTANT_CD");
            Map(x => x.Efficency).Column("PCT_CTRL_MEAS_REDC_EFCY");
        }
    }
}
