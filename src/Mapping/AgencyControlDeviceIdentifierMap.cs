/*
 * Maps control-device identifiers. IdentifierMap adds the program system code and the effective
 * and end dates, and this class adds the table, id, identifier text and device key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyControlDeviceIdentifierMap : IdentifierMap<AgencyControlDeviceIdentifier>
    {
        public AgencyControlDeviceIdentifierMap()
        {
            Table("M_CTRL_DEVC_IDEN");
            Id(x => x.Id).Column("CTRL_DEVC_IDEN_ID");
            Map(x => x.IdentifierText).Column("CTRL_DEVC_IDEN");
            Map(x => x.ControlDeviceId).Column("CTRL_DEVC_ID");
        }
    }
}
