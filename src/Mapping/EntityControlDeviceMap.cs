/*
 * Gives a generic base for control-device link maps that maps the sequence number and device id,
 * leaving the table, key and owning approach column to derived maps.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class EntityControlDeviceMap<T> : ClassMap<T>
    where T : EntityControlDevice
{
    public EntityControlDeviceMap()
    {
        this.Map(x => x.SequenceNumber).Column("SEQ_NUM");
        this.Map(x => x.ControlDeviceId).Column("CTRL_DEVC_ID");
    }
}
